/*
 * Result codes for file operations, with OK as zero.
 */
namespace Amulet.IO
{
    public enum IOOperationStatus
    {
	    OK = 0,
	    ERROR_FILE_NOT_FOUND = 0x2,
	    ERROR_PATH_NOT_FOUND = 0x3,
	    ERROR_TOO_MANY_OPEN_FILES = 0x4,
	    ERROR_ACCESS_DENIED =0x5
    }
}
