// Stand-in for the Unity engine's art assets (sprites, materials, shaders): blank placeholders that keep their values.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// This Sprite carries no texture, rect or bounds, unlike Unity's, so it holds nothing beyond
	/// what Object gives it.
	/// </summary>
	public class Sprite : Object
	{
	}

	public class Material : Object
	{
		private readonly Dictionary<int, object> _values = new Dictionary<int, object>();

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			_values = new Dictionary<int, object>(source._values);
		}

		public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
		public void SetFloat(int nameID, float value) => _values[nameID] = value;
		public void SetInt(string name, int value) => _values[Shader.PropertyToID(name)] = value;
		public void SetColor(string name, Color value) => _values[Shader.PropertyToID(name)] = value;
		public Color GetColor(string name) => _values.TryGetValue(Shader.PropertyToID(name), out var value) ? (Color)value : default;
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
		private static readonly Dictionary<int, float> _globalFloats = new Dictionary<int, float>();

		public static int PropertyToID(string name)
		{
			if (!_ids.TryGetValue(name, out var id))
			{
				id = _ids[name] = _ids.Count + 1;
			}

			return id;
		}

		/// <summary>
		/// Global floats are only stored here and nothing reads them back, while Unity also offers
		/// Shader.GetGlobalFloat.
		/// </summary>
		public static void SetGlobalFloat(int nameID, float value) => _globalFloats[nameID] = value;
	}
}
