/*
 * Holds the state and per-frame behaviour shared by game objects: position, physics flags,
 * collision boxes, health, jumping, shooting and animation. Update clears ground contact for
 * entities that may not stand, then runs ApplyPhysics, then advances the Animator. ApplyPhysics
 * runs Physics.ApplyTo and Collisions.Solve in fixed slices and carries leftover time into the
 * next frame. Positions and box offsets are in units of 16 pixels, as Render's multiply by 16
 * shows. Damage, Jump, Shoot and Cast compare against the game clock Time.Game and read
 * Core.Player flags. Subclasses hook in through CollidedWidth, CollidedWithTerrain and Render.
 */
using LoreFinder.AI;
using LoreFinder.Graphics;
using LoreFinder.Maps;
using LoreFinderInterface;
using System;
using System.Linq;
using Brivizo;
using Brivizo.Tweening;

namespace LoreFinder.Entities {
    //yes this is a mess but entities could be just about anything
    public class Entity : ITweenablePosition {
        public double Speed = 0.1;
        public double JumpSpeed = 0.36;
        public bool HasPhysics = true;
        public bool ApplyGravity = true;
        public Vector2 PreviousPosition;
        public Vector2 Position;
        public Animator Animator;
        public Color Color = Color.White;
        public bool Mirrored;

        public RectangleF CollisionOffsetH;
        public RectangleF CollisionOffsetV;
        public RectangleF CollisionH;
        public RectangleF CollisionV;
        public Vector2 MoveDirection;
        public Vector2 ExtDirection;
        public Vector2 CombinedDirection;
        public bool OnGround;
        public bool Jumping;
        /// <summary>
        /// Counts jumps taken. CanJump allows a first jump only while it is below 1, and an
        /// ArcaneLeap second jump only while it is below 2.
        /// </summary>
        public int Jumps;
        public TimeSpan JumpStartTime;
        public TimeSpan FallElapsed;

        public int HP = 10;
        public int MaxHP = 10;
        public bool IsPlayerControlled;
        public bool CanBeOnGround = true;
        public TimeSpan BufferedJumpTime;
        public bool IgnorePlatforms;
        public TimeSpan JumpElapsed;
        public bool IsBackground;
        public bool IsForeground;

        public RectangleF HitboxOffset;
        public RectangleF Hitbox;
        /// <summary>
        /// Leftover time shorter than half a physics step, kept to be simulated on a later frame.
        /// </summary>
        TimeSpan physicsAccumulator;
        TimeSpan lastShotTime;
        public bool IsFriendly;
        public bool IsHostile;
        public bool Persists;
        public bool Temporary;
        public string Json;
        public string Name;
        public Rectangle Area;

        public TimeSpan InvulnStartTime;
        public TimeSpan FlashStartTime;
        /// <summary>
        /// True for 0.05 s after FlashStartTime, which Damage sets on every hit that is not blocked
        /// by invulnerability.
        /// </summary>
        public bool Flashing { get { return Time.Game - FlashStartTime < TimeSpan.FromSeconds(0.05); } }
        public bool Invisible;
        public bool PlayerFallDeath;

        public Entity(Vector2 position) {
            Position = position;
            // Every entity starts with the "player" atlas; subclasses replace the Animator after
            // this runs.
            Animator = new Animator(Core.Content.Load<AnimationAtlas>("player"));
            if (Animator.HasAnimation("default")) {
                Animator.ChangeAnimation("default");
            }

            // The offsets have negative tops and heights that end at or above zero, so Position
            // acts as the bottom-centre point. For example, the hitbox spans x from -6/16 to +6/16
            // and y from -25/16 up to 0.
            CollisionOffsetH = new RectangleF(-7d / 16d, -23d / 16d, 14d / 16d, 19d / 16d);
            CollisionOffsetV = new RectangleF(-3d / 16d, -27d / 16d, 6d / 16d, 27d / 16d);
            HitboxOffset = new RectangleF(-6d / 16d, -25d / 16d, 12d / 16d, 25d / 16d);
        }

        public virtual void Update(Map map) {
            if (!CanBeOnGround && OnGround) {
                OnGround = false;
            }
            if (HasPhysics) {
                ApplyPhysics(map);
            }
            Animator.Update(Time.GameElapsed);
        }

        public void ApplyPhysics(Map map) {
            PreviousPosition = Position;
            // A jump pressed within InputBufferTime before landing fires now. OnGround here is
            // still the value left by the previous frame's collisions.
            if (Time.Game-BufferedJumpTime <= Core.InputBufferTime && OnGround) {
                Jump(true);
            }

            // Frame time is capped at 666666 ticks, about 0.067 s, so a long stall is not
            // simulated in full. Leftover time from earlier frames is added on.
            var remaining = TimeSpan.FromTicks(Math.Min(666666L, Time.GameElapsed.Ticks)) + physicsAccumulator;
            while (remaining > TimeSpan.Zero) {
                TimeSpan timeStep;
                if (remaining > Core.PhysicsStep) {
                    timeStep = Core.PhysicsStep;
                } else {
                    timeStep = remaining;
                }

                physicsAccumulator -= timeStep;
                if (physicsAccumulator < TimeSpan.Zero) {
                    physicsAccumulator = TimeSpan.Zero;
                }

                // Slices shorter than half a step are saved instead of simulated. With step S and
                // 2.3S remaining, two full steps run and 0.3S is carried over. With 2.7S
                // remaining, a third short step of 0.7S is simulated.
                if (timeStep < Core.PhysicsStep.Divide(2d)) {
                    physicsAccumulator += timeStep;
                    break;
                }

                // OnGround is cleared before each slice, so it ends true only if that slice's
                // physics and collision work sets it again.
                OnGround = false;
                Physics.ApplyTo(this, map, timeStep);
                // Boxes are rebuilt from the moved Position so the collision solve works with
                // boxes at the new spot.
                UpdateCollisionBoxes();
                Collisions.Solve(this, map);
                remaining -= timeStep;
            }
            // Ground with horizontal movement gives walk, ground without it gives stand, airborne
            // while jumping gives jump, and otherwise fall. When the atlas lacks the chosen name,
            // the current animation stays.
            if (OnGround) {
                if (MoveDirection.X != 0) {
                    if (Animator.HasAnimation("walk")) {
                        Animator.ChangeAnimation("walk");
                    }
                } else {
                    if (Animator.HasAnimation("stand")) {
                        Animator.ChangeAnimation("stand");
                    }
                }
            } else {
                if (Jumping) {
                    if (Animator.HasAnimation("jump")) {
                        Animator.ChangeAnimation("jump");
                    }
                } else {
                    if (Animator.HasAnimation("fall")) {
                        Animator.ChangeAnimation("fall");
                    }
                }
            }
        }

        public void UpdateCollisionBoxes() {
            CollisionH = new RectangleF(Position.X + CollisionOffsetH.Left, Position.Y + CollisionOffsetH.Top, CollisionOffsetH.Width, CollisionOffsetH.Height);
            CollisionV = new RectangleF(Position.X + CollisionOffsetV.Left, Position.Y + CollisionOffsetV.Top, CollisionOffsetV.Width, CollisionOffsetV.Height);
            Hitbox = new RectangleF(Position.X + HitboxOffset.Left, Position.Y + HitboxOffset.Top, HitboxOffset.Width, HitboxOffset.Height);
        }

        public virtual void CollidedWidth(Map map, Entity other) {
        }

        public virtual void Render(SpriteBatch batch, int viewX, int viewY) {
            if (Invisible) {
                return;
            }
            var colorMul = 1f;
            var timeSinceInvulnStart = Time.Game - InvulnStartTime;
            // The blink applies only to the player. A wave value at or below 1/3 hides the sprite,
            // a value between 1/3 and 2/3 halves the colour, and higher values draw it at full
            // colour.
            if (timeSinceInvulnStart < Core.InvulnTime && IsPlayerControlled) {
                var a = Calc.Wave(timeSinceInvulnStart, 40);
                if (a < 0.6667 && a > 0.3333) {
                    colorMul = 0.5f;
                } else if (a <= 0.3333) {
                    colorMul = 0;
                }
            }
            var floor = Vector2.Floor(Position * 16d);
            var frame = Animator.Frame;
            // This centres the frame's base box on the floored pixel position with its bottom at
            // Position. For example, BaseWidth 16 at x 100 gives 92, or 108 when mirrored.
            var pos = new PointF(floor.X + (Mirrored ? frame.BaseWidth : -frame.BaseWidth) / 2, floor.Y - frame.BaseHeight);
            var draw = new Vector2(pos.X + (Mirrored ? -frame.Offset.X : frame.Offset.X), pos.Y + frame.Offset.Y).Floor();
            if (Mirrored) {
                // A flipped sprite is drawn from its right edge, so subtracting the region width
                // keeps it aligned with the negated offset.
                draw = new Vector2(draw.X - frame.Region.Width, draw.Y);
            }

            if (Flashing) {
                batch.CurrentProgram = "flash";
            } else {
                batch.CurrentProgram = "default";
            }
            batch.Draw(frame.Region, draw - new Vector2(viewX, viewY), Color * colorMul, Mirrored ? SpriteEffects.FlipHorizontally : 0);
        }
        public virtual void RenderHitbox(SpriteBatch batch, int viewX, int viewY) {
            RenderHitbox(batch, viewX, viewY, Hitbox);
        }

        public virtual void RenderHitbox(SpriteBatch batch, int viewX, int viewY, RectangleF rect) {
            // Converts to pixels, flooring the corner and ceiling the size so the outline covers
            // the whole box.
            batch.DrawRectangle(new RectangleF(Calc.Floor(rect.Left * 16 - viewX), Calc.Floor(rect.Top * 16 - viewY), Calc.Ceiling(rect.Width * 16), Calc.Ceiling(rect.Height * 16)), Color.White * 0.25f);
        }

        public void Move(MapDirection direction) {
            switch (direction) {
                case MapDirection.West:
                    MoveDirection = new Vector2(-1, 0) * Speed;
                    Mirrored = true;
                    break;
                case MapDirection.East:
                    MoveDirection = new Vector2(1, 0) * Speed;
                    Mirrored = false;
                    break;
                case MapDirection.North:
                    // Upward movement only applies to entities without gravity, such as flyers.
                    if (!ApplyGravity) {
                        MoveDirection = new Vector2(0, -1) * Speed;
                    }
                    break;
                case MapDirection.South:
                    // South only sets IgnorePlatforms and leaves MoveDirection unchanged.
                    IgnorePlatforms = true;
                    break;
                case MapDirection.None:
                    MoveDirection = Vector2.Zero;
                    break;
            }
        }
        public void Jump(bool jump) {
            if (jump) {
                if (CanJump()) {
                    Jumping = true;
                    OnGround = false;
                    JumpStartTime = Time.Game;
                    JumpElapsed = TimeSpan.Zero;
                    Jumps++;
                } else {
                    // A refused jump is remembered so ApplyPhysics can retry it on landing within
                    // the buffer time.
                    BufferedJumpTime = Time.Game;
                }
            } else {
                Jumping = false;
            }
        }

        bool CanJump() {
            // A first jump is allowed on the ground or within JumpGraceTime of the last jump
            // start.
            if((OnGround || (Time.Game - JumpStartTime <= Core.JumpGraceTime)) && Jumps < 1) {
                return true;
            } else if(IsPlayerControlled && Core.Player.Flags.Contains(PlayerFlags.ArcaneLeap) && Jumps < 2) {
                Jumps = 1;
                return true;
            }
            return false;
        }

        public void Shoot(Map map, bool force) {
            // Shoot and Cast share lastShotTime, so they share one cooldown. Passing force skips
            // the cooldown.
            if(force || Time.Game - lastShotTime >= Core.BulletDelay) {
                if (IsPlayerControlled && Core.Player.Flags.Contains(PlayerFlags.Pistol)) {
                    lastShotTime = Time.Game;
                    // The bullet starts a quarter of the hitbox width in from the facing edge, at
                    // mid-height, and copies this entity's allegiance flags.
                    map.AddEntity(new Bullet(new Vector2(Mirrored ? Hitbox.Left+Hitbox.Width/4 : Hitbox.Right-Hitbox.Width / 4, Hitbox.Top + Hitbox.Height / 2), Mirrored) {
                        IsFriendly = IsFriendly,
                        IsHostile = IsHostile
                    });
                }
            }
        }


        public void Cast(Map map, bool force) {
            if (force || Time.Game - lastShotTime >= Core.BulletDelay) {
                if (IsPlayerControlled) {
                    if (Core.Player.Flags.Contains(PlayerFlags.Fireball)) {
                        // A player cast needs the Fireball flag and at least 0.3 mana, which is
                        // then spent. Non-player casts below only respect the cooldown.
                        if (Core.Player.Mana >= 0.3) {
                            lastShotTime = Time.Game;
                            map.AddEntity(new Fireball(new Vector2(Mirrored ? Hitbox.Left + Hitbox.Width / 4 : Hitbox.Right - Hitbox.Width / 4, Hitbox.Top + Hitbox.Height / 2), Mirrored) {
                                IsFriendly = IsFriendly,
                                IsHostile = IsHostile
                            });
                            Core.Player.Mana -= 0.3;
                        }
                    }
                } else {
                    lastShotTime = Time.Game;
                    map.AddEntity(new Fireball(new Vector2(Mirrored ? Hitbox.Left + Hitbox.Width / 4 : Hitbox.Right - Hitbox.Width / 4, Hitbox.Top + Hitbox.Height / 2), Mirrored) {
                        IsFriendly = IsFriendly,
                        IsHostile = IsHostile
                    });
                }
            }
        }

        /// <summary>
        /// Returns the HP actually lost. A hit during the invulnerability window returns 0 for any
        /// entity, but only players start the window unless allowNonPlayerInvulFrames is true.
        /// </summary>
        public int Damage(Map map, int dmg, bool allowNonPlayerInvulFrames = false) {
            if(Time.Game - InvulnStartTime < Core.InvulnTime) {
                return 0;
            }
            if(IsPlayerControlled || allowNonPlayerInvulFrames) {
                InvulnStartTime = Time.Game;
            }
            if(IsPlayerControlled && Core.Player.Flags.Contains(PlayerFlags.StoneSkin)) {
                // StoneSkin lowers damage by 1 without going below 0: 1 becomes 0 and 2 becomes 1.
                // The flash still starts at zero damage.
                dmg = Math.Max(0, dmg - 1);
            }
            FlashStartTime = Time.Game;
            int previousHp = HP;
            // HP is clamped to the range 0 to MaxHP, so negative damage heals up to MaxHP. HP 3
            // hit for 5 becomes 0, and the method returns 3.
            HP = Calc.Clamp(HP - dmg, 0, MaxHP);
            if (HP == 0 && map != null) {
                // God mode keeps the player alive except against damage of 9999 or more, which is
                // treated as a fall death. With a null map, nothing is removed even at 0 HP.
                if(this == Core.PlayerEntity && Core.GodMode && dmg < 9999) {
                    // do nothing
                } else {
                    if(dmg >= 9999 && IsPlayerControlled) {
                        PlayerFallDeath = true;
                    }
                    map.RemoveEntity(this);
                }
            }
            return previousHp - HP;
        }

        public virtual void CollidedWithTerrain(Map map, bool horizontal) {
        }

        public virtual bool BlocksProjectiles {
            get; set;
        }

        public virtual void SaveState() {

        }

        public virtual void RestoreState() {

        }
        /// <summary>
        /// Tweens write Position directly, bypassing physics and PreviousPosition.
        /// </summary>
        Vector2 ITweenablePosition.Position {
            get {
                return Position;
            }
            set {
                Position = value;
            }
        }
        public double X {
            get {
                return Position.X;
            }
            set {
                Position = new Vector2(value, Position.Y);
            }
        }
        public double Y {
            get {
                return Position.Y;
            }
            set {
                Position = new Vector2(Position.X, value);
            }
        }
    }
}
