// Stand-in for the Unity engine's tilemaps: tiles kept by cell, cell bounds as the engine keeps them,
// cell <-> world through the tilemap's transform (cells of one unit); nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
	public class TileBase : ScriptableObject
	{
	}

	public class Tilemap : Behaviour
	{
		// Serialized as lists so a clone keeps its tiles; the index by cell is rebuilt on demand.
		[SerializeField] private List<Vector3Int> m_Cells = new List<Vector3Int>();
		[SerializeField] private List<TileBase> m_Tiles = new List<TileBase>();
		[SerializeField] private Vector3Int m_Origin;
		[SerializeField] private Vector3Int m_Size;
		[NonSerialized] private Dictionary<Vector3Int, int> _index;

		// Grows as tiles are set and shrinks only on CompressBounds, as in the engine.
		public BoundsInt cellBounds => new BoundsInt(m_Origin, m_Size);

		private Dictionary<Vector3Int, int> Index
		{
			get
			{
				if (_index == null)
				{
					_index = new Dictionary<Vector3Int, int>();
					for (var i = 0; i < m_Cells.Count; i++)
					{
						_index[m_Cells[i]] = i;
					}
				}

				return _index;
			}
		}

		private TileBase GetTile(Vector3Int position) => Index.TryGetValue(position, out var i) ? m_Tiles[i] : null;
		public bool HasTile(Vector3Int position) => Index.ContainsKey(position);

		private void SetTile(Vector3Int position, TileBase tile)
		{
			if (Index.TryGetValue(position, out var i))
			{
				if (tile != null)
				{
					m_Tiles[i] = tile;
					return;
				}

				// The last entry fills the gap left by the removed one.
				var last = m_Cells.Count - 1;
				m_Cells[i] = m_Cells[last];
				m_Tiles[i] = m_Tiles[last];
				Index[m_Cells[i]] = i;
				m_Cells.RemoveAt(last);
				m_Tiles.RemoveAt(last);
				Index.Remove(position);
			}
			else if (tile != null)
			{
				Index[position] = m_Cells.Count;
				m_Cells.Add(position);
				m_Tiles.Add(tile);
				Encapsulate(position);
			}
		}

		// Tiles in x-major order within each row, then each layer, as the engine lays out a block.
		public TileBase[] GetTilesBlock(BoundsInt bounds)
		{
			var tiles = new TileBase[bounds.size.x * bounds.size.y * bounds.size.z];
			var i = 0;
			foreach (var position in bounds.allPositionsWithin)
			{
				tiles[i++] = GetTile(position);
			}

			return tiles;
		}

		public void SetTilesBlock(BoundsInt position, TileBase[] tileArray)
		{
			var i = 0;
			foreach (var cell in position.allPositionsWithin)
			{
				SetTile(cell, tileArray[i++]);
			}
		}

		public Vector3 CellToWorld(Vector3Int cellPosition) => transform.TransformPoint(cellPosition);

		private void Encapsulate(Vector3Int position)
		{
			if (m_Size.x == 0 || m_Size.y == 0 || m_Size.z == 0)
			{
				m_Origin = position;
				m_Size = Vector3Int.one;
				return;
			}

			var min = Vector3Int.Min(m_Origin, position);
			var max = Vector3Int.Max(m_Origin + m_Size, position + Vector3Int.one);
			m_Origin = min;
			m_Size = max - min;
		}
	}

	public class TilemapRenderer : Renderer
	{
	}
}
