/*
 * Exercises the file and folder helpers in a new random folder under the system temp path,
 * checking each result and the status each helper keeps for its latest call. The finally block
 * removes the whole folder even when an assertion fails.
 */
namespace AmuletTests;

using System.IO;
using System.Linq;
using Amulet.IO;
using Xunit;

public class IOTests
{
	[Fact]
	public void FileAndFolderCallsWorkAndRecordTheirStatus()
	{
		var root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		var save = Path.Combine(root, "slots", "a.json");
		var copy = Path.Combine(root, "slots", "b.json");
		try
		{
			FileRing.Write(save, "{}");
			Assert.Equal(IOOperationStatus.OK, FileRing.GetLatestStatus());
			Assert.Equal("{}", FileRing.Read(save));

			FileRing.Copy(save, copy);
			// The second copy targets the file the first one made, and the test expects a non-OK
			// status to be recorded rather than an exception.
			FileRing.Copy(save, copy);
			Assert.NotEqual(IOOperationStatus.OK, FileRing.GetLatestStatus());
			FileRing.Move(copy, save, isOverwrite: true);
			Assert.Equal(new[] { "a.json" }, DirRing.GetFiles(Path.Combine(root, "slots")).Select(file => file.Name));

			FileRing.Delete(save);
			Assert.Equal("", FileRing.Read(save));
			Assert.Equal(IOOperationStatus.ERROR_FILE_NOT_FOUND, FileRing.GetLatestStatus());
			Assert.Empty(DirRing.GetFiles(Path.Combine(root, "none")));
			Assert.Equal(IOOperationStatus.OK, DirRing.GetLatestStatus());
		}
		finally
		{
			Directory.Delete(root, true);
		}
	}
}
