/*
 * Read-only properties an entity exposes: tile coordinates with double offsets, body, hat and
 * decal textures, body and hat HDR tints, water state and water color, and an optional scale.
 */
using System.Diagnostics.CodeAnalysis;
using Brivizo;

namespace LD32.Entities
{
	[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords")]
	public interface IEntity
	{
		bool IsFloorEntity { get; }
		int TileX { get; }
		int TileY { get; }
		double OffsetX { get; }
		double OffsetY { get; }

		SubTexture Texture { get; }
		SubTexture HatTexture { get; }
		SubTexture DecalTexture { get; }
		HdrColor Color { get; }
		HdrColor HatColor { get; }
		bool InWater { get; }
		bool CanScale { get; }
		Vector2 Scale { get; }
		Color WaterColor { get; }
	}
}
