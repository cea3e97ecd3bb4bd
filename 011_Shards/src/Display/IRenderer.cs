/*
 * Drawing contract for the plugin renderer: tiles by integer coordinates and entities, each placed
 * at a position, at a scaled position or into a destination rectangle. Tiles take HdrColor,
 * entities Color.
 */
using Brivizo;
using Shards.Entities;

namespace Shards.Display
{
	public interface IRenderer
	{
		void DrawTile(SpriteBatch batch, int x, int y, Vector2 position, HdrColor color);
		void DrawTile(SpriteBatch batch, int x, int y, Vector2 position, double scale, HdrColor color);
		void DrawTile(SpriteBatch batch, int x, int y, RectangleF destination, HdrColor color);

		void DrawEntity(SpriteBatch batch, Entity entity, Vector2 position, Color color);
		void DrawEntity(SpriteBatch batch, Entity entity, Vector2 position, double scale, Color color);
		void DrawEntity(SpriteBatch batch, Entity entity, RectangleF destination, Color color);
	}
}
