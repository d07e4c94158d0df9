// Stand-in for the Unity engine's Resources and TextAsset: files read from the Resources folder of the build output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }

		public string text => Encoding.UTF8.GetString(_bytes);
		public byte[] bytes => _bytes;
		public override string ToString() => text;
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> Cache = new Dictionary<(string, Type), Object>();

		static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		// A TextAsset is the first file "path.<ext>" (not .asset); any other asset is the JSON file "path.asset". Loaded once.
		public static Object Load(string path, Type systemTypeInstance)
		{
			// Unlike Unity, a load typed Object looks only for a .asset file, so it never returns
			// a TextAsset.
			var type = systemTypeInstance == typeof(Object) ? typeof(ScriptableObject) : systemTypeInstance;
			var key = (path, type == typeof(TextAsset) ? type : typeof(Object));
			if (Cache.TryGetValue(key, out var cached) && cached)
				return type.IsInstanceOfType(cached) ? cached : null;
			var full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
			Object asset = null;
			if (type == typeof(TextAsset))
			{
				var dir = Path.GetDirectoryName(full);
				if (Directory.Exists(dir))
					foreach (var file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
						if (Path.GetExtension(file) != ".asset" && Path.GetExtension(file) != ".meta" && Path.GetFileNameWithoutExtension(file) == Path.GetFileName(full))
						{
							asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(full) };
							break;
						}
			}
			else if (File.Exists(full + ".asset"))
				asset = AssetJson.Load(full + ".asset", type, Path.GetFileName(full), loaded => Cache[key] = loaded);
			if (asset == null)
				return null;
			Cache[key] = asset;
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		internal static void Reset() => Cache.Clear();
	}
}
