// Stand-in for the Unity engine's renderers and sorting layers: no drawing, only the values the game sets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] private Material[] m_Materials = new Material[0];
		[SerializeField] private int m_SortingLayerID;
		[SerializeField] private int m_SortingOrder;
		[NonSerialized] private bool _isInstanced;

		public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
		public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
		public string sortingLayerName { get => SortingLayer.IDToName(sortingLayerID); set => sortingLayerID = SortingLayer.NameToID(value); }

		// As in the engine, reading material or materials gives this renderer its own copies.
		public Material material
		{
			get => Instanced()[0];
			set
			{
				m_Materials = new[] { value };
				_isInstanced = true;
			}
		}

		public Material[] materials => (Material[])Instanced().Clone();

		private Material[] Instanced()
		{
			if (!_isInstanced)
			{
				m_Materials = m_Materials.Length == 0 ? new[] { new Material() } : m_Materials.Select(m => m == null ? new Material() : new Material(m)).ToArray();
				_isInstanced = true;
			}

			return m_Materials;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private Vector2 m_Size = Vector2.one;
		[SerializeField] private bool m_FlipX;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public Color color { get => m_Color; set => m_Color = value; }
		public Vector2 size { get => m_Size; set => m_Size = value; }
		public bool flipX { get => m_FlipX; set => m_FlipX = value; }
	}

	public static class SortingLayer
	{
		private static readonly List<string> _names = new List<string> { "Default" };

		// Layers are listed on first use, as the project settings would list them.
		public static int NameToID(string name)
		{
			var id = _names.IndexOf(name);
			if (id < 0)
			{
				_names.Add(name);
				id = _names.Count - 1;
			}

			return id;
		}

		public static string IDToName(int id) => id >= 0 && id < _names.Count ? _names[id] : "";
	}
}
