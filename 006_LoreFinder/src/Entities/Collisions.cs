/*
 * Pushes an entity out of blocking tiles in two passes, with tiles treated as unit squares at
 * integer coordinates. The horizontal pass tests each tile against the entity's CollisionH box and
 * ignores platforms. The tile range is then recomputed, because the entity may have moved. The
 * vertical pass tests CollisionV and decides between a head bump and a landing. After every
 * correction the entity is told through CollidedWithTerrain, and its boxes are refreshed so that
 * later tiles in the same loop are tested against the new position.
 */
using System;
using System.Linq;
using Brivizo;
using LoreFinder.Graphics;
using LoreFinder.Tiles;
using LoreFinder.Liquids;
using LoreFinder.Drops;
using LoreFinder.Maps;

namespace LoreFinder.Entities
{
    public static class Collisions
    {
        public static void Solve(Entity entity, Maps.Map map)
        {
            RectangleF collisionBounds; Rectangle tileIntersectBounds;
            // The tile range covers the union of both collision boxes, so a tile touching either
            // box is visited.
            CalculateCollisionAndTileBounds(entity, out collisionBounds, out tileIntersectBounds);

            foreach (var pos in tileIntersectBounds)
            {
                /*
                 * Horizontal collisions
                 */
                bool isPlatform;
                var box = GetTileBoundingBox(map, pos, out isPlatform);

                // Platforms don't collide on X axis
                if (box == RectangleF.Empty || isPlatform)
                    continue;

                if (box.Intersects(entity.CollisionH))
                {
                    SolveX(entity, box);
                    entity.CollidedWithTerrain(map, true);
                    // The boxes are refreshed so that the remaining tiles in this loop are tested
                    // against the pushed-out position.
                    entity.UpdateCollisionBoxes();
                }

            }

            // This is recomputed because the horizontal pass may have moved the entity; without
            // it, the vertical pass would check a stale range of tiles.
            CalculateCollisionAndTileBounds(entity, out collisionBounds, out tileIntersectBounds);
            foreach (var pos in tileIntersectBounds)
            {
                /*
                 * Vertical collision
                 */
                bool isPlatform;
                var box = GetTileBoundingBox(map, pos, out isPlatform);
                if (box == RectangleF.Empty)
                    continue;

                if (box.Intersects(entity.CollisionV))
                {
                    // Passing through platform from below
                    if (isPlatform && (entity.PreviousPosition.Y > box.Top || entity.IgnorePlatforms))
                        continue;

                    // Jumping
                    if (entity.CombinedDirection.Y < 0 && entity.CollisionH.Bottom > box.Top)
                    {
                        // Position minus (Bottom minus Height) puts the box's top on the tile's
                        // bottom: with offset Top -1, Height 1 and Bottom 0, the position becomes
                        // box.Bottom + 1, so the collision top equals box.Bottom.
                        entity.Position = new Vector2(entity.Position.X, box.Bottom + entity.CollisionOffsetV.Height - entity.CollisionOffsetV.Bottom);
                        entity.ExtDirection = new Vector2(entity.ExtDirection.X, 0);
                        entity.Jumping = false;
                    }
                    // Falling
                    else if (box.Intersects(RectangleF.FromLTRB(entity.CollisionV.Left, entity.CollisionV.Top + entity.CollisionV.Height / 2.0,
                        entity.CollisionV.Right, entity.CollisionV.Bottom)))
                    {
                        // This puts the bottom of the vertical collision box exactly on the tile's
                        // top edge.
                        entity.Position = new Vector2(entity.Position.X, box.Top - entity.CollisionOffsetV.Bottom);
                        entity.ExtDirection = new Vector2(entity.ExtDirection.X, 0);
                        // While Jumping is set, touching ground leaves the jump counters and
                        // timers alone.
                        if (!entity.Jumping)
                        {
                            // An entity that cannot be on ground never becomes grounded here, even
                            // when it rests on a tile.
                            entity.OnGround = entity.CanBeOnGround;
                            entity.Jumps = 0;
                            entity.JumpStartTime = TimeSpan.Zero;
                            entity.JumpElapsed = TimeSpan.Zero;
                        }
                    }


                    // This runs for every vertical overlap that was not skipped, even if neither
                    // branch moved the entity.
                    entity.CollidedWithTerrain(map, false);
                    entity.UpdateCollisionBoxes();
                }
            }
        }

        public static void SolveX(Entity entity, RectangleF box)
        {
            // The side is chosen by comparing the entity's position with the tile's centre. For a
            // tile at x 3 the centre is 3.5, so an entity at 3.6 is pushed right, putting its
            // horizontal box's left edge at 4.
            if (entity.Position.X > box.Left + box.Width / 2.0)
            {
                // Colliding with the chunk's right
                entity.Position = new Vector2(box.Right - entity.CollisionOffsetH.Left, entity.Position.Y);
            }
            else
            {
                // Colliding with the chunk's left
                entity.Position = new Vector2(box.Left - entity.CollisionOffsetH.Right, entity.Position.Y);
            }
        }

        public static void CalculateCollisionAndTileBounds(
            Entity entity, out RectangleF collisionBounds, out Brivizo.Rectangle tileIntersectBounds)
        {
            collisionBounds = RectangleF.FromLTRB(
                Math.Min(entity.CollisionH.Left, entity.CollisionV.Left),
                Math.Min(entity.CollisionH.Top, entity.CollisionV.Top),
                Math.Max(entity.CollisionH.Right, entity.CollisionV.Right),
                Math.Max(entity.CollisionH.Bottom, entity.CollisionV.Bottom));

            // Floor and ceiling widen the float bounds to whole tiles: for example, left 2.3 and
            // right 3.7 become Left 2 and Right 4.
            tileIntersectBounds = Brivizo.Rectangle.FromLTRB(
                (int)Calc.Floor(collisionBounds.Left),
                (int)Calc.Floor(collisionBounds.Top),
                (int)Calc.Ceiling(collisionBounds.Right),
                (int)Calc.Ceiling(collisionBounds.Bottom));
        }

        /// <summary>
        /// Returns a 1x1 box at a blocking tile, or RectangleF.Empty otherwise; Solve treats Empty
        /// as a signal to skip the tile.
        /// </summary>
        public static RectangleF GetTileBoundingBox(Maps.Map map, Point pos, out bool isPlatform)
        {
            if (map.TileBlocks(pos.X, pos.Y))
            {
                isPlatform = map.IsPlatform(pos.X, pos.Y);
                return new RectangleF(pos.X, pos.Y, 1, 1);
            }
            else
            {
                isPlatform = false;
                return RectangleF.Empty;
            }
        }
    }
}
