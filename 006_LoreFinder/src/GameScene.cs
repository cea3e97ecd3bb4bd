/*
 * Runs the playable scene. Each frame it updates the entities of the current map, resolves
 * collisions between pairs of them, and moves the player to a neighbouring map in a grid when its
 * hitbox leaves an edge. It renders the current map, or the old and new maps sliding past each
 * other during a transition, using a palette picked by the corruption level. Input handlers pass
 * movement, jump, shoot and cast to player-controlled entities unless a transition, a lore flash
 * or a cutscene pauses the scene. SetCorruption, Flash and SwitchMusic work together: a white
 * flash raises corruption at full opacity, and when it ends the music changes and a checkpoint can
 * be taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brivizo;
using Brivizo.Audio;
using Brivizo.Easing;
using LoreFinder.Maps;
using LoreFinder.Entities;
using Brivizo.Tweening;
using LoreFinderInterface;
using LoreFinder.Graphics;

namespace LoreFinder
{
    public class GameScene : Scene
    {
        /// <summary>
        /// Current corruption level; it selects the palette texture, the music track, which map
        /// layers are drawn and the tint colours.
        /// </summary>
        private int corruption = 0;
        /// <summary>
        /// Divisor for CorruptionAlpha; a corruption of 5 gives an alpha of exactly 1.
        /// </summary>
        private int maxCorruption = 5;

        /// <summary>
        /// Grid of map descriptors indexed [X, Y]; an empty (null) cell means no map exists in that
        /// direction.
        /// </summary>
        private Map[,] maps;
        
        private Map map;
        /// <summary>
        /// The map being left during a transition; it is still drawn while sliding out, and Zone
        /// skips resetting a map that equals it.
        /// </summary>
        private Map lastMap;

        private SpriteBatch batch;

        /// <summary>
        /// Pairs already handled this frame, stored in both orders; Tuple compares by value, so a
        /// freshly built tuple matches a stored one.
        /// </summary>
        private HashSet<Tuple<Entity, Entity>> handledCollisions;

        private Entity playerEntity = null;

        private Point mapPos = null;
        /// <summary>
        /// Target grid cell of the current or last transition; mapPos keeps the old cell until the
        /// slide tween finishes.
        /// </summary>
        private Point newMapPos = null;
        private bool zoning = false;
        private bool loreFx = false;
        /// <summary>
        /// Pixel offsets driven by the zoning tweens; they go from 0 to ±one map width or height
        /// and are reset to 0 when the tween ends.
        /// </summary>
        private double mapOffsetX = 0, mapOffsetY = 0;

        /// <summary>
        /// Shader passed to the map and entity batches; Render sets its "magicColor" parameter
        /// every frame.
        /// </summary>
        private Effect magenta;

        private Color flashColor;
        /// <summary>
        /// Opacity of the full-screen flash overlay, animated by Flash; the overlay is drawn only
        /// while this is above 0.
        /// </summary>
        private double flashAlpha = 0;

        private Cutscene cutscene = null;

        private BossLogic bossLogic = null;

        public GameScene(Container container)
            : base(container)
        {

            maps = Assets.Maps;
            // Play starts in grid cell (0, 1) with the player at (2, 13) in map coordinates.
            mapPos = new Point(0, 1);

            Vector2 pos = new Vector2(2, 13);

            map = Core.Content.Load<Map>(maps[mapPos.X, mapPos.Y].Filename);
            // The player entity is created before Core.Player, because the Player wrapper is built
            // around it.
            map.Entities.Add(playerEntity = new Entity(pos)
            {
                IsPlayerControlled = true,
                IsFriendly = true,
                Persists = true
            });

            batch = new SpriteBatch(GraphicsDevice);

            handledCollisions = new HashSet<Tuple<Entity, Entity>>();
            Core.Player = new Player(this, playerEntity);

            magenta = Assets.Get<Effect>(AssetType.Shader); ;

            // The checkpoint is taken last, after the first map has been cleared of temporary
            // entities and reset.
            map.RemoveTemporary();
            map.Reset();
            Core.Player.CreateCheckPoint();

        }
        
        public override void Update()
        {
            // The player dies at 0 HP unless god mode is on, but a fall death restores the
            // checkpoint even in god mode.
            if (playerEntity.HP == 0 && (!Core.GodMode || Core.PlayerEntity.PlayerFallDeath))
            {
                Core.Player.RestoreCheckPoint();
            }

            // While paused with no cutscene, only the base update runs, so entities freeze during
            // a transition or a lore flash; an active cutscene lets the full update continue
            // below.
            if (Paused && cutscene == null)
            {
                base.Update();

                return;
            }

            // Movement and platform drop-through are cleared every frame, so they stay set only if
            // something later in the frame sets them again.
            foreach (Entity entity in map.Entities)
            {
                if (entity.IsPlayerControlled)
                {
                    entity.Move(MapDirection.None);//stop
                    entity.IgnorePlatforms = false;
                }
            }

            base.Update();
            Core.Player.Update();

            if (cutscene != null)
            {
                cutscene.Update();
                // A finished cutscene is dropped, which also clears one of the conditions in
                // Paused.
                if (cutscene.Finished)
                {
                    cutscene = null;
                }
            }

            if (map != null)
            {
                //Update entities
                foreach (Entity entity in map.Entities)
                {
                    entity.Update(map);
                }

                //Detect collisions
                handledCollisions.Clear();
                // Every ordered pair is visited, but the first visit records both orders, so each
                // overlapping pair calls CollidedWidth once in each direction per frame. Pairs
                // where either entity is invisible are not handled.
                foreach (Entity entity in map.Entities)
                {
                    foreach (Entity other in map.Entities)
                    {
                        if (other == entity)
                            continue;

                        if (entity.Hitbox.Intersects(other.Hitbox) && !handledCollisions.Contains(new Tuple<Entity, Entity>(entity, other)))
                        {
                            if (!other.Invisible && !entity.Invisible)
                            {
                                entity.CollidedWidth(map, other);
                                other.CollidedWidth(map, entity);

                                handledCollisions.Add(new Tuple<Entity, Entity>(entity, other));
                                handledCollisions.Add(new Tuple<Entity, Entity>(other, entity));
                            }
                        }
                    }
                }

                // Collision boxes are rebuilt only after every entity has moved and every
                // collision has been handled.
                foreach (Entity entity in map.Entities)
                    entity.UpdateCollisionBoxes();
            }

            //Zoning
            if (playerEntity != null)
            {
                // Horizontal exits are checked first. A hitbox past the left edge moves to column
                // X - 1, and one reaching the right edge moves to column X + 1.
                if (playerEntity.Hitbox.Left < 0 || playerEntity.Hitbox.Right >= map.Width)
                {
                    newMapPos = new Point(playerEntity.Hitbox.Left < 0 ? mapPos.X - 1 : mapPos.X + 1, mapPos.Y);
                    Zone();
                }
                else if (playerEntity.Hitbox.Top < 0 || playerEntity.Hitbox.Bottom >= map.Height)
                {
                    // Leaving through the top always zones. Leaving through the bottom zones only
                    // while the current row is below 5. Otherwise no transition starts, and the
                    // bottomless-pit check below damages the entity once its top passes map.Height
                    // + 1.
                    if (playerEntity.Hitbox.Top < 0 || mapPos.Y < 5)
                    {
                        newMapPos = new Point(mapPos.X, playerEntity.Hitbox.Top < 0 ? mapPos.Y - 1 : mapPos.Y + 1);
                        Zone();
                    }
                }
            }

            // The pit check is skipped during a transition, while the player is still outside the
            // bounds of the new map.
            if (!zoning)
            {
                //DETECT BOTTOMLESS PITS
                foreach (Entity entity in map.Entities)
                {
                    // Damage of 99999 is meant to drop any entity's HP to zero in one hit.
                    if (entity.Hitbox.Top > map.Height + 1)
                    {
                        entity.Damage(map, 99999);
                    }
                }
            }

            if (bossLogic != null)
            {
                bossLogic.Update();
                if (bossLogic.Finished)
                {
                    bossLogic = null;
                }
            }

            // The vignette reaches only a fifth of the way to red at full corruption; at
            // corruption 5 CorruptionAlpha is 1, which gives a factor of 0.2.
            VignetteColor = Color.Lerp(Color.Black, Color.Red, CorruptionAlpha / 5);
        }

        /// <summary>
        /// Jumps straight to a map and position without a transition. Every map is cleared and
        /// reset, and player-controlled entities are removed from all of them. A new player entity
        /// is created and handed to Core.Player.
        /// </summary>
        public void SetMapAndPos(Point mapPos, Vector2 playerPos)
        {
            foreach (Map m in Assets.Maps)
            {
                if (m != null)
                {
                    m.RemoveTemporary();
                    m.Reset();
                }
            }
            if (lastMap != null)
                lastMap.Entities.Remove(playerEntity);
            foreach (Map m in Assets.Maps)
            {
                if (m != null)
                    foreach (Entity e in m.Entities.ToList())
                        if (e.IsPlayerControlled)
                            m.Entities.Remove(e);
            }

            lastMap = null;
            map = Core.Content.Load<Map>(maps[mapPos.X, mapPos.Y].Filename);
            map.Entities.Add(playerEntity = new Entity(playerPos)
            {
                IsPlayerControlled = true,
                IsFriendly = true,
                Persists = true
            });

            Core.Player.Entity = playerEntity;
            this.mapPos = mapPos;
            // newMapPos is set equal to mapPos, so the direction terms in Render give an offset of
            // 0.
            newMapPos = mapPos;
        }

        /// <summary>
        /// Starts a transition to newMapPos. A target outside the grid or on an empty cell restores
        /// the checkpoint instead.
        /// </summary>
        public void Zone()
        {
            int maxX = maps.GetLength(0);
            int maxY = maps.GetLength(1);

            // For example, with a grid 3 wide, a target X of 3 or -1 fails, and so does an
            // in-bounds cell holding null.
            bool fail = newMapPos.X < 0 || newMapPos.Y < 0 || newMapPos.X >= maxX || newMapPos.Y >= maxY || maps[newMapPos.X, newMapPos.Y] == null;

            if (fail)
            {
                Core.Player.RestoreCheckPoint();
            }
            else
            {
                // Setting zoning makes Paused true, which blocks input and the entity update until
                // the tween's OnFinish clears it.
                zoning = true;

                Map newMap = Core.Content.Load<Map>(maps[newMapPos.X, newMapPos.Y].Filename);

                newMap.RemoveTemporary();
                // Going back to the map just left keeps its state, because it is not reset.
                if (newMap != lastMap)
                    newMap.Reset();
                lastMap = map;
                map = newMap;

                lastMap.Entities.Remove(playerEntity);
                map.Entities.Add(playerEntity);

                // Each branch runs two tweens in parallel for 0.65 seconds. One slides the camera
                // offset by one full map, and the other moves the player from its old position,
                // converted to the new map's coordinates, to a point just inside the entry edge.
                double zoneTime = 0.65;
                if (mapPos.X < newMapPos.X)
                {
                    // Moving right: with MapSize.Width 20 and the player at X 19.8, the player
                    // tweens from -0.2 to 0.7 in the new map while mapOffsetX goes from 0 to the
                    // map's pixel width.
                    Tween.Parallel(
                        Tween.Generic<double>(() => mapOffsetX, v => mapOffsetX = v, Calc.Lerp, Tweens).From(0).To(Core.MapSizePixels.Width).Duration(zoneTime),
                        Tween.Target(playerEntity, Tweens).FromX(playerEntity.Position.X - Core.MapSize.Width).ToX(0.7).Duration(zoneTime)
                    ).OnFinish(a =>
                    {
                        zoning = false;
                        // mapPos is committed only here, so Render can still tell the direction
                        // from mapPos and newMapPos during the slide.
                        mapPos = newMapPos;
                        mapOffsetX = 0;
                        mapOffsetY = 0;
                    })
                    .Start();
                }
                else if (mapPos.X > newMapPos.X)
                {
                    Tween.Parallel(
                        Tween.Generic<double>(() => mapOffsetX, v => mapOffsetX = v, Calc.Lerp, Tweens).From(0).To(-Core.MapSizePixels.Width).Duration(zoneTime),
                        Tween.Target(playerEntity, Tweens).FromX(playerEntity.Position.X + Core.MapSize.Width).ToX(Core.MapSize.Width - 0.7).Duration(zoneTime)
                    ).OnFinish(a =>
                    {
                        zoning = false;
                        mapPos = newMapPos;
                        mapOffsetX = 0;
                        mapOffsetY = 0;
                    }).Start();
                }
                else if (mapPos.Y < newMapPos.Y)
                {
                    // Vertical entries stop 1.7 units inside the edge instead of 0.7.
                    Tween.Parallel(
                        Tween.Generic<double>(() => mapOffsetY, v => mapOffsetY = v, Calc.Lerp, Tweens).From(0).To(Core.MapSizePixels.Height).Duration(zoneTime),
                        Tween.Target(playerEntity, Tweens).FromY(playerEntity.Position.Y - Core.MapSize.Height).ToY(1.7).Duration(zoneTime)
                    ).OnFinish(a =>
                    {
                        zoning = false;
                        mapPos = newMapPos;
                        mapOffsetX = 0;
                        mapOffsetY = 0;
                    }).Start();
                }
                else if (mapPos.Y > newMapPos.Y)
                {
                    Tween.Parallel(
                        Tween.Generic<double>(() => mapOffsetY, v => mapOffsetY = v, Calc.Lerp, Tweens).From(0).To(-Core.MapSizePixels.Height).Duration(zoneTime),
                        Tween.Target(playerEntity, Tweens).FromY(playerEntity.Position.Y + Core.MapSize.Height).ToY(Core.MapSize.Height - 1.7).Duration(zoneTime)
                    ).OnFinish(a =>
                    {
                        zoning = false;
                        mapPos = newMapPos;
                        mapOffsetX = 0;
                        mapOffsetY = 0;
                    }).Start();
                }

                // Entering cell (1, 4) makes every Cultist there friendly, not hostile and unable
                // to fire fireballs.
                if (newMapPos == new Point(1, 4))
                {
                    foreach (Entity e in map.Entities)
                    {
                        Cultist c = e as Cultist;
                        if (c != null)
                        {
                            c.AI.CanFireball = false;
                            c.IsFriendly = true;
                            c.IsHostile = false;
                        }
                    }
                }
            }
        }

        public override void Render()
        {
            // The colour shift saturates early: at corruption 2 the factor is 0.4 × 1.5 = 0.6, and
            // from corruption 4 up it is clamped to 1.
            Color color1 = Color.Lerp(Color.Cyan, Color.Purple.Mix(Color.Magenta, 0.5), Calc.Clamp(CorruptionAlpha * 1.5, 0, 1));
            Color color2 = Color.Lerp(Color.Cyan.Mix(Color.White, 0.5), Color.Red, Calc.Clamp(CorruptionAlpha * 1.5, 0, 1));
            int steps = 3;
            // Quantizes the wave into steps + 1 levels: floor(w × 4), capped at 3 and divided by
            // 3. For example, w = 0.6 gives floor(2.4) = 2 and a = 2/3, so the colour pulses in
            // discrete steps.
            double a = (double)Calc.Min(steps, Calc.Floor(Calc.Wave(Time.Game, 3) * (steps + 1))) / (double)steps;
            magenta["magicColor"].SetValue((Color.Lerp(color1, color2, a)*0.4).ToVector4());
            // Picks the palette texture by offsetting the AssetType value by the corruption level.
            RgbTable = Assets.Get<Texture>((AssetType)((int)AssetType.PaletteNothing + corruption));

            GraphicsDevice.Clear(Core.ClearColor);

            if (!zoning)
                RenderMap(map, 0, 0);
            else
            {
                // During a transition, the old map is drawn at the current offset and the new map
                // one full map width or height away on the entry side. For a move to the right at
                // offset W/2, the old map is shifted left by W/2, and the new map's view X is W/2
                // - W = -W/2, so it appears shifted right by W/2.
                RenderMap(lastMap, Calc.Floor(mapOffsetX), Calc.Floor(mapOffsetY));
                RenderMap(map, Calc.Floor(mapOffsetX) + (newMapPos.X != mapPos.X ? (newMapPos.X > mapPos.X ? -1 : 1) * Core.MapSizePixels.Width : 0), Calc.Floor(mapOffsetY) + (newMapPos.Y != mapPos.Y ? (newMapPos.Y > mapPos.Y ? -1 : 1) * Core.MapSizePixels.Height : 0));
            }

            if (flashAlpha > 0)
            {
                // The flash overlay is drawn over the map before the frame is copied to the
                // screen.
                batch.Begin(BatchSortMode.Deferred, TextureFilter.Linear, TextureWrap.ClampBoth, null);
                batch.DrawRectangle(new Rectangle(0, 0, Core.MapSizePixels.Width, Core.MapSizePixels.Height), flashColor * flashAlpha);
                batch.End();
            }

            // The frame drawn so far at map pixel size is stretched to the viewport with nearest
            // filtering, which keeps pixel edges sharp.
            GraphicsDevice.SetRenderTarget(Core.SwitchRenderTargets(null));

            batch.Begin(BatchSortMode.Deferred, TextureFilter.Nearest, TextureWrap.ClampBoth, null);

            batch.DrawSrc(
                Core.LastTarget,
                new Rectangle(0, 0, Core.MapSizePixels.Width, Core.MapSizePixels.Height),
                new RectangleF(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), Color.White);

            batch.End();

            // CleanUp runs after each rendered frame, on the current map only.
            map.CleanUp();
        }

        /// <summary>
        /// Draws one map in passes: layers that are not foreground, then entities in four groups,
        /// then foreground layers that do not block. Hitbox and collision-box overlays come last
        /// when enabled.
        /// </summary>
        private void RenderMap(Map map, int viewX, int viewY)
        {
            if (map != null)
            {
                IEnumerable<MapLayer> backListForeground = map.Layers.Where((MapLayer layer) => !layer.Foreground);
                IEnumerable<MapLayer> entityListForeground = map.Layers.Where((MapLayer layer) => !layer.Blocks && layer.Foreground);

                batch.Begin(BatchSortMode.Deferred, TextureFilter.Linear, TextureWrap.ClampBoth, magenta);

                foreach (MapLayer layer in backListForeground)
                    RenderLayer(layer, viewX, viewY);

                batch.End();

                batch.Begin(BatchSortMode.Deferred, TextureFilter.Linear, TextureWrap.ClampBoth, magenta);

                //Entities below everything and behind the player
                foreach (Entity entity in map.Entities.Where(e => e.IsBackground).OrderBy(e => e.Position.X).ThenBy(e => e.Position.Y))
                    entity.Render(batch, viewX, viewY);

                //Entities with neither the BACKGROUND pro the FOREGROUND flag (apart from the player)
                //The two "sorting layers" are a temporary solution only, until MapLayers are considered when sorting entities for rendering.
                foreach (Entity entity in map.Entities.Where(e => !e.IsBackground && !e.IsForeground && !e.IsPlayerControlled).OrderBy(e => e.Position.X).ThenBy(e => e.Position.Y))
                    entity.Render(batch, viewX, viewY);
                // The player is drawn after the ordinary entities and before foreground entities.
                // Within each group, entities are sorted by X and then by Y.
                foreach (Entity entity in map.Entities.Where(e => !e.IsBackground && !e.IsForeground && e.IsPlayerControlled).OrderBy(e => e.Position.X).ThenBy(e => e.Position.Y))
                    entity.Render(batch, viewX, viewY);

                //Entities above everything and in front of the player
                foreach (Entity entity in map.Entities.Where(e => e.IsForeground).OrderBy(e => e.Position.X).ThenBy(e => e.Position.Y))
                    entity.Render(batch, viewX, viewY);

                batch.End();
				
				// The last layer pass switches the batch program to "default" before it begins.
				batch.CurrentProgram = "default";
                batch.Begin(BatchSortMode.Deferred, TextureFilter.Linear, TextureWrap.ClampBoth, magenta);

                foreach (MapLayer layer in entityListForeground)
                    RenderLayer(layer, viewX, viewY);

                batch.End();

                // The debug overlays are drawn without the shader so they keep their own colours.
                if (Core.DrawHitboxes)
                {
                    batch.Begin(BatchSortMode.Deferred, TextureFilter.Linear, TextureWrap.ClampBoth, null);

                    foreach (Entity entity in map.Entities)
                        entity.RenderHitbox(batch, viewX, viewY);

                    batch.End();
                }

                if (Core.DrawCollisionBoxes)
                {
                    batch.Begin(BatchSortMode.Deferred, TextureFilter.Linear, TextureWrap.ClampBoth, null);

                    foreach (Entity entity in map.Entities)
                    {
                        entity.RenderHitbox(batch, viewX, viewY, entity.CollisionH);
                        entity.RenderHitbox(batch, viewX, viewY, entity.CollisionV);
                    }

                    batch.End();
                }
            }
        }

        /// <summary>
        /// Draws the layer's non-empty tiles inside its Area as 16-pixel cells shifted by the view
        /// offset.
        /// </summary>
        private void RenderLayer(MapLayer layer, int viewX, int viewY)
        {
            // The layer is visible only while corruption lies in its inclusive range. A layer with
            // bounds 2 and 4 is drawn at corruption 2, 3 and 4 only.
            if (corruption < layer.CorruptionGreaterEquals)
                return;
            if (corruption > layer.CorruptionLessEquals)
                return;

            // The loops use the dimensions of the scene's current map field, not a map passed in.
            for (int y = 0; y < map.Height; y++)
            {
                for (int x = 0; x < map.Width; x++)
                {
                    if (!layer.Area.Contains(x, y))
                        continue;
                    SubTexture subTexture = layer.Tiles[x, y];

                    if (subTexture == null)
                        continue;

                    batch.Draw(subTexture, new Vector2(x * 16 - viewX, y * 16 - viewY));
                }
            }
        }

        public override void Move(InputEvent e, MapDirection dir, bool running)
        {
            // The base handler runs even while paused; only the forwarding to entities is blocked.
            base.Move(e, dir, running);

            if (Paused)
                return;

            foreach (Entity entity in map.Entities)
            {
                if (entity.IsPlayerControlled)
                {
                    entity.Move(dir);
                }
            }
        }
        public override void Jump(InputEvent e, bool jump)
        {
            if (Paused)
                return;

            foreach (Entity entity in map.Entities)
            {
                if (entity.IsPlayerControlled)
                {
                    // For entities without gravity, the jump input moves them down instead of
                    // jumping.
                    if(entity.ApplyGravity)
                        entity.Jump(jump);
                    else
                        entity.Move(MapDirection.Down);
                }
            }
        }

        public override void Shoot(InputEvent e, bool isKeyDown)
        {
            base.Shoot(e, isKeyDown);

            if (Paused)
                return;

            foreach (Entity entity in map.Entities)
                if (entity.IsPlayerControlled)
                    entity.Shoot(map, isKeyDown);
        }

        public override void Cast(InputEvent e, bool isKeyDown)
        {
            base.Shoot(e, isKeyDown);

            if (Paused)
                return;

            foreach (Entity entity in map.Entities)
                if (entity.IsPlayerControlled)
                    entity.Cast(map, isKeyDown);
        }

        /// <summary>
        /// Raises corruption to at least index; it never lowers it. If flash is set, the change
        /// happens at the flash's full opacity and the scene stays paused through loreFx until the
        /// flash ends. checkPoint takes a checkpoint after the change.
        /// </summary>
        public void SetCorruption(int index, Action onOpaque = null, Action onComplete = null, bool flash = true, bool checkPoint = false, bool persistent = false)
        {
            Action newOnOpaque = () =>
            {
                // Math.Max keeps corruption from going down, so calling with a lower index leaves
                // the level unchanged.
                Corruption = Math.Max(Corruption, index);
                // The map left by the last transition is reset so it matches the new corruption
                // when it is visited again.
                if (LastMap != null)
                {
                    LastMap.RemoveTemporary();
                    LastMap.Reset();
                }
                if(onOpaque != null)
                    onOpaque();
            };
            Action newOnComplete = () =>
            {
                loreFx = false;
                if (onComplete != null)
                    onComplete();
                if (checkPoint)
                    Core.Player.CreateCheckPoint();

                // Music switches again here because, in the flash path, corruption has only
                // changed once the flash reaches full opacity.
                this.SwitchMusic();
            };
            // With flash false, both callbacks run at once, without the white flash.
            if (flash)
            {
                loreFx = true;
                Flash(Color.White, newOnOpaque, newOnComplete);
            }
            else
            {
                newOnOpaque();
                newOnComplete();
            }
            // In the flash path this call still sees the old corruption level, so it usually
            // leaves the music unchanged.
            SwitchMusic();
        }

        /// <summary>
        /// Maps corruption to a track: 0 is silence, 1 to 4 each have their own track, 5 and 6
        /// share one, and any other value keeps the current music.
        /// </summary>
        public void SwitchMusic()
        {
            Music music = null;
            switch (corruption)
            {
                default:
                    music = Core.Music;
                    break;
                case 0:
                    music = null;
                    break;
                case 1:
                    music = Content.Load<Music>("bgm1");
                    break;
                case 2:
                    music = Content.Load<Music>("bgm2");
                    break;
                case 3:
                    music = Content.Load<Music>("bgm3");
                    break;
                case 4:
                    music = Content.Load<Music>("bgm4");
                    break;
                case 5:
                case 6:
                    music = Content.Load<Music>("bgm5");
                    break;
            }

            // The track is stopped and restarted only when the chosen object differs from the one
            // playing.
            if (Core.Music != music)
            {
                if (Core.Music != null)
                    Core.Music.Stop();
                Core.Music = music;
                if (Core.Music != null)
                    Core.Music.Play(1, true);
            }
        }

        /// <summary>
        /// Fades the overlay up over 0.6 seconds and calls onOpaque. It holds for 0.1 seconds, then
        /// fades out over 0.25 seconds, forces the alpha to 0 and calls onComplete, for about 0.95
        /// seconds in all.
        /// </summary>
        public void Flash(Color color, Action onOpaque, Action onComplete)
        {
            flashColor = color;
            Tween.Sequence(
                Tween.Generic<double>(() => flashAlpha, v => flashAlpha = v, Calc.Lerp, Tweens).From(0).To(1).Duration(0.6).Ease(SineEase.Out)
                    .OnFinish(t =>
                    {
                        if (onOpaque != null)
                            onOpaque();
                    }),
                Tween.Pause(0.1, Tweens),
                Tween.Generic<double>(() => flashAlpha, v => flashAlpha = v, Calc.Lerp, Tweens).From(1).To(0).Ease(CircleEase.In).Duration(0.25)
            ).OnFinish(t =>
            {
                flashAlpha = 0;

                if (onComplete != null)
                    onComplete();
            })
            .Start();
        }

        protected override void DisposeScene()
        {
            base.DisposeScene();

            batch.Dispose();
        }

        /// <summary>
        /// Starts the cutscene and the boss logic together, but only while the committed grid cell
        /// is (1, 4).
        /// </summary>
        public void Boss()
        {
            if (mapPos == new Point(1, 4))
            {
                Cutscene();
                bossLogic = new LibraryBossLogic(this);
            }
        }

        public void EndGame()
        {
            EndGame(false);
        }

        /// <summary>
        /// The false branch sets corruption to 6. At full flash opacity it swaps the player's
        /// animations, and after the flash it starts the bad-ending cutscene.
        /// </summary>
        public void EndGame(bool goodEnding)
        {
            if(!goodEnding)
            {
                SetCorruption(6, () => {
                    playerEntity.Animator = new Animator(Core.Content.Load<AnimationAtlas>("turned"));
                }, () => {
                    cutscene = new BadEndingCutscene(this);
                });
            }
        }

        public void Cutscene()
        {
            if (mapPos == new Point(1, 4))
            {
                cutscene = new LibraryCutscene(this);
            }
        }
        public void StopBoss()
        {
            bossLogic = null;
        }

        /// <summary>
        /// True during a transition, a lore flash or a cutscene; input forwarding and most of
        /// Update check this.
        /// </summary>
        public bool Paused
        {
            get { return zoning || loreFx || cutscene != null; }
        }

        public int Corruption
        {
            get
            {
                return corruption;
            }
            set
            {
                corruption = value;
            }
        }

        /// <summary>
        /// Can exceed 1: corruption 6 gives 1.2, which is why callers clamp or scale it.
        /// </summary>
        public double CorruptionAlpha
        {
            get
            {
                return (double)corruption / (double)maxCorruption;
            }
        }

        public Map Map
        {
            get
            {
                return map;
            }
        }

        public Map LastMap
        {
            get
            {
                return lastMap;
            }
        }

        public double FlashAlpha
        {
            get
            {
                return flashAlpha;
            }
            set
            {
                flashAlpha = value;
            }
        }

        public Color FlashColor
        {
            get
            {
                return flashColor;
            }
            set
            {
                flashColor = value;
            }
        }

        /// <summary>
        /// Updates only when a transition tween finishes, so during the slide it still holds the
        /// cell being left.
        /// </summary>
        public Point MapPos
        {
            get
            {
                return mapPos;
            }
        }
    }
}
