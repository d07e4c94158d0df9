// Stand-in for the Unity engine's PlayerPrefs: ints, floats and strings kept in a JSON file under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "playerprefs.json";
		static Dictionary<string, object> _values;
		static string _loadedFrom;

		// Read lazily, and again when persistentDataPath has changed, so each test folder has its own prefs.
		static Dictionary<string, object> Values
		{
			get
			{
				var path = Path.Combine(Application.persistentDataPath, FileName);
				if (_values != null && _loadedFrom == path)
					return _values;
				_loadedFrom = path;
				_values = new Dictionary<string, object>();
				if (File.Exists(path))
					foreach (var p in JObject.Parse(File.ReadAllText(path)).Properties())
						_values[p.Name] = p.Value.Type switch
						{
							JTokenType.Integer => (int)p.Value,
							JTokenType.Float => (float)p.Value,
							_ => (object)(string)p.Value,
						};
				return _values;
			}
		}

		public static void SetInt(string key, int value) => Values[key] = value;
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static void SetFloat(string key, float value) => Values[key] = value;
		public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static void SetString(string key, string value) => Values[key] = value;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) => Values.Remove(key);

		/// <summary>
		/// Writes to disk only when Save is called; Unity also saves preferences during
		/// OnApplicationQuit, which this stub never does.
		/// </summary>
		public static void Save()
		{
			var values = Values;
			Directory.CreateDirectory(Path.GetDirectoryName(_loadedFrom));
			var json = new JObject();
			foreach (var pair in values)
				json[pair.Key] = pair.Value is float f ? new JValue((double)f) : JToken.FromObject(pair.Value);
			File.WriteAllText(_loadedFrom, json.ToString(Formatting.Indented));
		}

		internal static void Reset()
		{
			_values = null;
			_loadedFrom = null;
		}
	}
}
