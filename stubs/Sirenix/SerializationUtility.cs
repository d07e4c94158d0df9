// Stand-in for Sirenix (Odin) serialization: SerializeValue/DeserializeValue round-trip a value through Json.NET.
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Sirenix.Serialization
{
	public enum DataFormat
	{
		Binary,
	}

	/// <summary>
	/// Whatever the format asked for, the bytes are UTF-8 JSON of the value's public members.
	/// </summary>
	public static class SerializationUtility
	{
		public static byte[] SerializeValue<T>(T value, DataFormat format)
		{
			return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
		}

		public static T DeserializeValue<T>(Stream stream, DataFormat format)
		{
			using var reader = new StreamReader(stream, Encoding.UTF8);
			return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
		}
	}
}
