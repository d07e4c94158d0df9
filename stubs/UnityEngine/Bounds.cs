// Stand-in for the Unity engine's Bounds and BoundsInt: axis-aligned boxes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Bounds, this stub has no Contains, Encapsulate, ClosestPoint or IntersectRay;
	/// only the members below exist.
	/// </summary>
	[Serializable]
	public struct Bounds : IEquatable<Bounds>
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

		public Vector3 center { get => m_Center; set => m_Center = value; }
		public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
		public Vector3 extents { get => m_Extents; set => m_Extents = value; }
		public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
		public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }

		public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }
		public void Expand(Vector3 amount) => m_Extents += amount * 0.5f;
		public bool Intersects(Bounds other) => min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y && min.z <= other.max.z && max.z >= other.min.z;

		public static bool operator ==(Bounds a, Bounds b) => a.center == b.center && a.extents == b.extents;
		public static bool operator !=(Bounds a, Bounds b) => !(a == b);
		public bool Equals(Bounds other) => m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
		public override bool Equals(object obj) => obj is Bounds b && Equals(b);
		public override int GetHashCode() => HashCode.Combine(m_Center, m_Extents);
		public override string ToString() => $"Center: {m_Center}, Extents: {m_Extents}";
	}

	/// <summary>
	/// Unity's BoundsInt also offers Contains and ClampToBounds, which this stub lacks.
	/// </summary>
	[Serializable]
	public struct BoundsInt : IEquatable<BoundsInt>
	{
		[SerializeField] Vector3Int m_Position;
		[SerializeField] Vector3Int m_Size;

		public BoundsInt(Vector3Int position, Vector3Int size) { m_Position = position; m_Size = size; }
		public BoundsInt(int xMin, int yMin, int zMin, int sizeX, int sizeY, int sizeZ) : this(new Vector3Int(xMin, yMin, zMin), new Vector3Int(sizeX, sizeY, sizeZ)) { }

		public Vector3Int position { get => m_Position; set => m_Position = value; }
		public Vector3Int size { get => m_Size; set => m_Size = value; }
		public int x { get => m_Position.x; set => m_Position.x = value; }
		public int y { get => m_Position.y; set => m_Position.y = value; }
		public int z { get => m_Position.z; set => m_Position.z = value; }
		public Vector3Int min
		{
			get => new Vector3Int(xMin, yMin, zMin);
			set
			{
				var oldMax = max;
				m_Position = value;
				m_Size = oldMax - value;
			}
		}

		public Vector3Int max
		{
			get => new Vector3Int(xMax, yMax, zMax);
			set => m_Size = value - m_Position;
		}
		public int xMin => Math.Min(m_Position.x, m_Position.x + m_Size.x);
		public int yMin => Math.Min(m_Position.y, m_Position.y + m_Size.y);
		public int zMin => Math.Min(m_Position.z, m_Position.z + m_Size.z);
		public int xMax => Math.Max(m_Position.x, m_Position.x + m_Size.x);
		public int yMax => Math.Max(m_Position.y, m_Position.y + m_Size.y);
		public int zMax => Math.Max(m_Position.z, m_Position.z + m_Size.z);

		public Vector3 center => new Vector3(x + m_Size.x / 2f, y + m_Size.y / 2f, z + m_Size.z / 2f);

		public void SetMinMax(Vector3Int minPosition, Vector3Int maxPosition)
		{
			m_Position = minPosition;
			m_Size = maxPosition - minPosition;
		}

		public PositionEnumerator allPositionsWithin => new PositionEnumerator(min, max);

		public struct PositionEnumerator : IEnumerator<Vector3Int>
		{
			readonly Vector3Int _min;
			readonly Vector3Int _max;
			Vector3Int _current;

			public PositionEnumerator(Vector3Int min, Vector3Int max)
			{
				_min = min;
				_max = max;
				_current = new Vector3Int(min.x - 1, min.y, min.z);
			}

			public Vector3Int Current => _current;
			object IEnumerator.Current => _current;
			public PositionEnumerator GetEnumerator() => this;

			public bool MoveNext()
			{
				if (_min.x >= _max.x || _min.y >= _max.y || _min.z >= _max.z)
					return false;
				_current.x++;
				if (_current.x >= _max.x) { _current.x = _min.x; _current.y++; }
				if (_current.y >= _max.y) { _current.y = _min.y; _current.z++; }
				return _current.z < _max.z;
			}

			public void Reset() => _current = new Vector3Int(_min.x - 1, _min.y, _min.z);
			public void Dispose() { }
		}

		public static bool operator ==(BoundsInt a, BoundsInt b) => a.m_Position == b.m_Position && a.m_Size == b.m_Size;
		public static bool operator !=(BoundsInt a, BoundsInt b) => !(a == b);
		public bool Equals(BoundsInt other) => this == other;
		public override bool Equals(object obj) => obj is BoundsInt b && Equals(b);
		public override int GetHashCode() => HashCode.Combine(m_Position, m_Size);
		public override string ToString() => $"Position: {m_Position}, Size: {m_Size}";
	}
}
