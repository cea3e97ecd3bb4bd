/*
 * Defines a projectile that draws the "bullet" animation from the "projectiles" atlas and inherits
 * every other behavior from Projectile.
 */
using Brivizo;
using LoreFinder.Graphics;
using LoreFinder.Tiles;
using LoreFinder.Liquids;
using LoreFinder.Drops;
using LoreFinder.Maps;

namespace LoreFinder.Entities
{
    public class Bullet : Projectile
    {
        public Bullet(Vector2 position, bool mirrored)
            : base(position, mirrored, "projectiles", "bullet")
        {

        }
    }
}
