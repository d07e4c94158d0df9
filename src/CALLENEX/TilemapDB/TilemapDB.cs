/*
 * Holds a layered tile map over one rectangular union bounds as a single flat byte array. Each
 * layer is a row-major block of size-X × size-Y bytes, and each byte is a bitmask of tile types.
 * Tile reads and edits first check the cell against the bounds and the layer against the array,
 * answering 0, false or doing nothing when outside. Load or LoadClassic must run before any tile
 * call, because _map is only set there. The whole map is saved and loaded with Odin binary
 * serialization plus Deflate, and single layers can be moved as compressed blocks.
 */
using CALLENEX.Data;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace CALLENEX.TilemapDB
{
	[Serializable]
	public class TilemapDBLocationBounds
	{
		public LocationData Location;
		public BoundsInt Bounds;
	}

	[CreateAssetMenu(menuName = "CALLENEX/Runtime/TilemapDB", fileName = "TilemapDB", order = 2)]
	public class TilemapDB : ScriptableObject
	{
		private bool IsInsideUnionBounds(int x, int y)
		{
			// The range is half-open: min is inclusive and min + size is exclusive on each axis.
			return x >= _unionBoundsMinX && x < _unionBoundsMinX + _unionBoundsSizeX && y >= _unionBoundsMinY && y < _unionBoundsMinY + _unionBoundsSizeY;
		}
		private bool HasRzIDx(int rzIDx)
		{
			// A layer exists when the array extends past its start offset. With 10×10 layers and
			// 300 bytes, layers 0–2 exist and layer 3 does not, because 300 > 300 is false.
			return _map.Tiles.Length > rzIDx * _unionBoundsSizeX * _unionBoundsSizeY;
		}

		public int GetIDx(int rzIDx, int x, int y)
		{
			var newX = x - _unionBoundsMinX;
			var newY = y - _unionBoundsMinY;

			// For example, with min (-5,-5) and size 10×10, layer 1 and cell (-3,2) give newX 2
			// and newY 7, so the index is 100 + 70 + 2 = 172.
			return rzIDx * _unionBoundsSizeX * _unionBoundsSizeY + newY * _unionBoundsSizeX + newX;
		}
		public (int x, int y) GetPositionByIDx(int rzIDx, int idx)
		{
			var offset = rzIDx * _unionBoundsSizeX * _unionBoundsSizeY;
			idx -= offset;

			// This is the inverse of GetIDx: index 172 on layer 1 drops to 72, which is row 7 and
			// column 2, giving (-3, 2).
			var row = idx / _unionBoundsSizeX;
			var nextX = idx % _unionBoundsSizeX + _unionBoundsMinX;
			var nextY = row + _unionBoundsMinY;

			return (nextX, nextY);
		}
		public (int x, int y) GetPositionByIDx(BoundsInt unionBounds, int rzIDx, int idx)
		{
			var offset = rzIDx * unionBounds.size.x * unionBounds.size.y;
			idx -= offset;

			var row = idx / unionBounds.size.x;
			var nextX = idx % unionBounds.size.x + unionBounds.xMin;
			var nextY = row + unionBounds.yMin;

			return (nextX, nextY);
		}

		public byte GetTile(int rzIDx, int x, int y)
		{
			if (IsInsideUnionBounds(x, y) == false || HasRzIDx(rzIDx) == false) {

				// Cells outside the bounds or on a missing layer read as 0, meaning no tile bits.
				return 0;
			}

			var resultIDx = GetIDx(rzIDx, x, y);

			return _map.Tiles[resultIDx];
		}
		public bool HasTile(int rzIDx, int x, int y, TilemapDBTileType tileType = TilemapDBTileType.MAIN)
		{
			return (GetTile(rzIDx, x, y) & (byte)tileType) != 0;
		}
		public bool HasTile(int x, int y, TilemapDBTileType tileType = TilemapDBTileType.MAIN)
		{
			// Scans layers from 0 until the first missing one and stops at the first layer with
			// the bit set.
			for (int i = 0; HasRzIDx(i); i++) {

				if ((GetTile(i, x, y) & (byte)tileType) != 0) {

					return true;
				}
			}

			return false;
		}
		public bool HasTiles(BoundsInt bounds)
		{
			// A region not fully inside the union bounds counts as occupied.
			if (OverlapHelper.FullyOverlapBoundsInt(UnionBounds, bounds) == false) {

				return true;
			}

			var minY = bounds.yMin;
			var maxY = bounds.yMax;
			var minX = bounds.xMin;
			var maxX = bounds.xMax;

			for (int i = 0; HasRzIDx(i); i++) {

				for (int j = minY; j < maxY; j++) {

					for (int k = minX; k < maxX; k++) {

						// Check only with main tag.
						if (HasTile(i, k, j) == true) {

							return true;
						}
					}
				}
			}

			return false;
		}
		public bool HasTiles(int rzIDx, BoundsInt bounds)
		{			
			// A missing layer also counts as occupied.
			if (OverlapHelper.FullyOverlapBoundsInt(UnionBounds, bounds) == false || HasRzIDx(rzIDx) == false) {

				return true;
			}

			var minY = bounds.yMin;
			var maxY = bounds.yMax;
			var minX = bounds.xMin;
			var maxX = bounds.xMax;

			for (int i = minY; i < maxY; i++) {

				for (int j = minX; j < maxX; j++) {

					// Check only with main tag.
					if (HasTile(rzIDx, j, i) == true) {

						return true;
					}
				}
			}

			return false;
		}

		public void SetTile(int rzIDx, int x, int y, bool isSet, TilemapDBTileType tileType = TilemapDBTileType.MAIN)
		{
			if (IsInsideUnionBounds(x, y) == false || HasRzIDx(rzIDx) == false) {

				return;
			}

			var resultIDx = GetIDx(rzIDx, x, y);

			if (isSet) {

				// Sets or clears only this type's bit and leaves the other bits in the byte
				// unchanged.
				_map.Tiles[resultIDx] |= (byte)tileType;
			}
			else {

				_map.Tiles[resultIDx] &= (byte)~(byte)tileType;
			}
		}
		public void OverwriteTile(int rzIDx, int x, int y, TilemapDBTileType tileType = TilemapDBTileType.MAIN)
		{
			if (IsInsideUnionBounds(x, y) == false || HasRzIDx(rzIDx) == false) {

				return;
			}

			// Sets the bit on the target layer and clears it on every other layer, so the tile
			// type ends up on one layer only.
			for (int i = 0; HasRzIDx(i); i++) {

				SetTile(i, x, y, i == rzIDx, tileType);
			}
		}

		public void FillRowTiles(int rzIDx, int fromIDx, int count, TilemapDBTileType tileType = TilemapDBTileType.MAIN)
		{
			// Checks raw indices only; Array.Fill writes the whole byte, replacing any other bits
			// instead of OR-ing them in.
			if (_map.Tiles.Length < fromIDx || _map.Tiles.Length < (fromIDx + count) || HasRzIDx(rzIDx) == false) {

				return;
			}

			Array.Fill(_map.Tiles, (byte)tileType, fromIDx, count);
		}

		public List<Vector3Int> GetTiles(BoundsInt bounds, int rzIDx)
		{
			var result = new List<Vector3Int>();

			var minY = bounds.yMin;
			var maxY = bounds.yMax;
			var minX = bounds.xMin;
			var maxX = bounds.xMax;

			var offsetPos = Vector3Int.zero;

			for (int i = minY; i < maxY; i++) {

				for (int j = minX; j < maxX; j++) {

					offsetPos.x = j;
					offsetPos.y = i;

					// Check only with main tag.
					if (HasTile(rzIDx, j, i)) {

						// Vector3Int is a struct, so Add stores a copy and reusing offsetPos is
						// fine.
						result.Add(offsetPos);
					}
				}
			}

			return result;
		}
		public List<Vector3Int> GetTiles(Bounds bounds, int rzIDx)
		{
			var cacheBounds = new BoundsInt();
			// Rounds outward so every touched cell is included; min (0.5, 1.2) and max (2.1, 3.0)
			// become cells x 0–2 and y 1–2, because the max is exclusive.
			cacheBounds.SetMinMax(new Vector3Int((int)Mathf.Floor(bounds.min.x), (int)Mathf.Floor(bounds.min.y), 0), new Vector3Int((int)Mathf.Ceil(bounds.max.x), (int)Mathf.Ceil(bounds.max.y), 0));

			return GetTiles(cacheBounds, rzIDx);
		}
		public byte[] GetTilesBlock(BoundsInt bounds, int rzIDx)
		{
			// Allocated before the layer check, so a missing layer returns a correctly sized block
			// of zeros.
			var result = new byte[bounds.size.x * bounds.size.y];
			if (HasRzIDx(rzIDx) == false) {

				return result;
			}

			var minY = bounds.yMin;
			var maxY = bounds.yMax;
			var minX = bounds.xMin;
			var maxX = bounds.xMax;
			var sizeX = bounds.size.x;

			for (int i = minY; i < maxY; i++) {

				for (int j = minX; j < maxX; j++) {

					// The local index is row-major; for bounds min (2,3) with size x 4, cell (3,4)
					// maps to index 1 × 4 + 1 = 5.
					var idx = (i - minY) * sizeX + (j - minX);
					// Check only with main tag.
					result[idx] = HasTile(rzIDx, j, i) ? (byte)1 : (byte)0;
				}
			}

			return result;
		}

		public byte[] GetCompressedTiles(int rzIDx)
		{
			var fullMapSize = _unionBoundsSizeX * _unionBoundsSizeY;
			// A read-only view over one layer's slice of the array, so only that layer is
			// compressed.
			var memoryStream = new MemoryStream(_map.Tiles, rzIDx * fullMapSize, fullMapSize, false);

			return Compress(memoryStream);
		}
		public void SetCompressedTiles(int rzIDx, byte[] bytes)
		{
			var fullMapSize = _unionBoundsSizeX * _unionBoundsSizeY;
			// Copies exactly one layer's worth of bytes, so the decompressed data must be at least
			// that long.
			Array.Copy(Decompress(bytes).ToArray(), 0, _map.Tiles, rzIDx * fullMapSize, fullMapSize);
		}

		#region Save / Load
		[SerializeField] public DataStorage _dataStorage;
		/// <summary>
		/// Every index calculation relies on these values; they must match the layout of the loaded
		/// map's Tiles.
		/// </summary>
		[HideInInspector, SerializeField] private int _unionBoundsSizeX;
		[HideInInspector, SerializeField] private int _unionBoundsSizeY;
		[HideInInspector, SerializeField] private int _unionBoundsMinX;
		[HideInInspector, SerializeField] private int _unionBoundsMinY;

		[field: SerializeField] public BoundsInt UnionBounds { get; private set; }
		[field: SerializeField] public BoundsInt UnionBounds130 { get; private set; }

		public bool HasLoaded { get; private set; } = false;

		/// <summary>
		/// Null until one of the load methods succeeds.
		/// </summary>
		private TilemapDBMap _map;

		public void SaveClassic(TilemapDBMap map)
		{
			byte[] serializedMap = SerializationUtility.SerializeValue(map, DataFormat.Binary);

			var compressedSerializedMap = Compress(serializedMap);

			File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "Maps/classic.map"), compressedSerializedMap);
		}
		public void SaveCurrent(string mapID)
		{
			byte[] serializedMap = SerializationUtility.SerializeValue(_map, DataFormat.Binary);

			var compressedSerializedMap = Compress(serializedMap);

			var mapsDirectoryPath = Path.Combine(Application.persistentDataPath, "Maps");
			if (Directory.Exists(mapsDirectoryPath) == false) {

				Directory.CreateDirectory(mapsDirectoryPath);
			}

			// The directory is created first because WriteAllBytes does not create missing
			// folders.
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "Maps/" + mapID + ".map"), compressedSerializedMap);
		}

		public void LoadClassic()
		{
			var filePath = Path.Combine(Application.streamingAssetsPath, "Maps/classic.map");

			var bytes = File.ReadAllBytes(filePath);

			var decompressedMap = Decompress(bytes);

			// No try block here, so read or format errors propagate to the caller, whereas Load
			// logs them and keeps the previous map and HasLoaded.
			_map = SerializationUtility.DeserializeValue<TilemapDBMap>(decompressedMap, DataFormat.Binary);
			HasLoaded = true;
		}
		public void Load(string mapID)
		{
			var filePath = Path.Combine(Application.persistentDataPath, "Maps/" + mapID + ".map");
			try {

				var bytes = File.ReadAllBytes(filePath);

				var decompressedMap = Decompress(bytes);

				_map = SerializationUtility.DeserializeValue<TilemapDBMap>(decompressedMap, DataFormat.Binary);
				HasLoaded = true;
			} catch (Exception e) {

				Debug.LogError($"Failed to load map: {filePath} with exception {e}");
			}
		}
		#endregion

		#region Compression
		private byte[] Compress(byte[] data)
		{
			var output = new MemoryStream();
			// Disposing the DeflateStream flushes its final block into output; ToArray still works
			// on the closed MemoryStream.
			using (var dstream = new DeflateStream(output, System.IO.Compression.CompressionLevel.Fastest)) {

				dstream.Write(data, 0, data.Length);
			}

			return output.ToArray();
		}
		private byte[] Compress(MemoryStream stream)
		{
			var output = new MemoryStream();
			using (var dstream = new DeflateStream(output, System.IO.Compression.CompressionLevel.Fastest)) {

				stream.CopyTo(dstream);
			}

			return output.ToArray();
		}

		private MemoryStream Decompress(byte[] data)
		{
			var input = new MemoryStream(data);
			var output = new MemoryStream();
			using (var dstream = new DeflateStream(input, CompressionMode.Decompress)) {

				dstream.CopyTo(output);
			}

			// Rewound so the deserializer reads from the start.
			output.Position = 0;

			return output;
		}
		#endregion

		public void CleanMap()
		{
			// Zeroes every layer at once.
			Array.Clear(_map.Tiles, 0, _map.Tiles.Length);
		}
	}
}
