using System;

namespace SuperBernieWorld.Maps {
	/// <summary>
	/// A cell of a tile layer: the index of its tileset in MapInstance.Tilesets and the tile's id
	/// in that tileset. The default value (tileset 0, which holds no tileset) is an empty cell.
	/// </summary>
	public struct TileID : IEquatable<TileID> {
		public readonly int Tileset;
		public readonly int Tile;

		public TileID(int tileset, int tile) {
			Tileset = tileset;
			Tile = tile;
		}

		public bool Equals(TileID other) {
			return Tileset == other.Tileset && Tile == other.Tile;
		}

		public override bool Equals(object obj) {
			return obj is TileID && Equals((TileID)obj);
		}

		public override int GetHashCode() {
			return Tileset * 65536 ^ Tile;
		}

		public static bool operator ==(TileID a, TileID b) {
			return a.Equals(b);
		}

		public static bool operator !=(TileID a, TileID b) {
			return !a.Equals(b);
		}
	}
}
