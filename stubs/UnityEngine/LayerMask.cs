// Stand-in for the Unity engine's LayerMask: the project's named layers.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// The engine's built-in layers and the project's own ("Weather" for weather triggers).
		static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Weather" };

		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);
		public static string LayerToName(int layer) => layer >= 0 && layer < Names.Length ? Names[layer] : "";
	}
}
