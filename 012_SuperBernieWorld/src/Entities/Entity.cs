/*
 * Base class for game objects. It holds tile-unit position, speeds, sprite and the state flags
 * that the movement and collision code reads. Update runs once per frame: it plays out the dying
 * sequence, starts jumps, sets facing from speed and advances animation. Jump input is a latch.
 * Jump sets jumpingThisFrame, Update consumes and clears it, and setting OnGround true opens a 50
 * ms window in which a fresh press can start a jump. Render picks a sub-texture from the current
 * state, then clears the per-frame crouch and skid flags. Crouch therefore has to be called every
 * frame to hold. GetHitbox returns pixels (tiles × 16), while GetCollisionInfo works in tiles.
 */
using Coroutines;
using SuperBernieWorld.Maps;
using SuperBernieWorld.Sprites;
using System;

using Brivizo;
using Brivizo.Serialization;

namespace SuperBernieWorld.Entities
{
	/// <summary>
	/// Any in-game object, including Bernie, enemies, blocks, or power-ups
	/// </summary>
	public abstract class Entity
	{
		/// <summary>
		/// Shared by all entities to randomise when the idle animation plays.
		/// </summary>
		private static RNG idleRandom = new RNG();

		protected string data;
		protected Coroutine<int> deathCo;

		private Sprite sprite;
		private bool moving;
		private bool jumping;
		/// <summary>
		/// 0 means no input, 1 a fresh press, 2 a held button.
		/// </summary>
		private int jumpingThisFrame;
		private bool onGround;
		private TimeSpan jumpTimeout;
		/// <summary>
		/// Frame count Bernie must stand still past before the idle animation plays.
		/// </summary>
		private int nextIdle = idleRandom.Next(45, 180);

		public double X { get; set; }
		public double Y { get; set; }

		public double SpeedX { get; set; }
		public double SpeedY { get; set; }

		public bool JumpInputEnded { get; protected set; }

		public int MoveDir { get; protected set; }

		public bool Activated { get; protected set; }

		/// <summary>
		/// Whether this entity should be drawn reversed horizontally
		/// </summary>
		public bool Mirror { get; protected set; }
		/// <summary>
		/// Whether this entity is running.
		/// </summary>
		public bool Running { get; protected set; }
		public bool Skidding { get; set; }

		public bool OnGround
		{
			get
			{
				return onGround;
			}
			set
			{
				onGround = value;
				if (onGround)
				{
					// Each time OnGround is set true, a jump stays allowed until 50 ms later.
					jumpTimeout = Time.Game + jumpBuffer;
				}
			}
		}

		/// <summary>
		/// Whether normal horizontal and veritcal movement physics should be applied to this entity
		/// </summary>
		public bool ApplyPhysics { get; set; }
		public abstract bool ApplyMovementPhysics { get; }
		public double SpeedScalar { get; set; }
		public BaseAI AI { get; protected set; }
		public Sprite Sprite
		{
			get
			{
				return sprite;
			}
			protected set
			{
				sprite = value;
			}
		}

		public bool Moving
		{
			get
			{
				return moving;
			}
			set
			{
				// Restarts the animation only on an actual change, so repeated assignment does not
				// reset it.
				if (moving != value)
				{
					moving = value;
					frame = 0;
				}
			}
		}

		public bool Jumping
		{
			get
			{
				return jumping;
			}
			set
			{
				if (jumping != value)
				{
					jumping = value;
					frame = 0;
				}
			}
		}

		/// <summary>
		/// Whether this entity is rendered beneath tile entities
		/// </summary>
		public bool DrawUnder { get; set; }
		public Vector2 RenderOffset { get; set; }
		/// <summary>
		/// Whether AI is automatically activated when the level is loaded
		/// </summary>
		public bool DoNotAutoActivate { get; set; }

		public bool Dying { get; protected set; }
		public bool Dead { get; set; }
		public bool Invulnerable { get; set; }
		public bool ApplyDeathPhysics { get; set; }
		public MapInstance Map { get; set; }

		public bool CanBeKilled { get; set; }

		public virtual int Points
		{
			get
			{
				return 250;
			}
		}

		public bool DeathAudioPlayed { get; set; }

		public virtual bool IsEnemy
		{
			get
			{
				return true;
			}
		}

		public bool CanMirror { get; set; }

		public double GravityScalar { get; set; }

		public bool CanCollide { get; set; }

		public bool Flipped { get; set; }

		public Entity(Sprite sprite, string data, Vector2 pos)
		{
			this.sprite = sprite;
			this.data = data;
			X = pos.X;
			Y = pos.Y;
			SpeedScalar = 1;
			GravityScalar = 1;
			ApplyPhysics = true;
			CanBeKilled = true;
			RenderOffset = new Vector2(0, 1);
			CanMirror = true;
			CanCollide = true;

			// Data that fails to parse is ignored, and the entity keeps its defaults.
			JsonValue json = null;
			if (!data.IsNullOrEmpty(true))
			{
				try
				{
					json = Json.Parse(data);
				}
				catch
				{
					// Do nothing
				}
			}

			if (json != null)
			{
				SetProperties(json);
			}
		}

		/// <summary>
		/// Attempts to process a JSON object and set properties of the entity.
		/// </summary>
		public virtual void SetProperties(JsonValue json)
		{
			// "flip" sets the initial facing.
			if (json.ContainsKey("flip"))
			{
				Mirror = (bool)json["flip"];
			}
		}

		public void SetAI(BaseAI ai)
		{
			AI = ai;
		}

		public virtual void TickAI()
		{
			// The AI is ticked only once the entity is activated and has an AI.
			if (AI != null && Activated)
			{
				AI.Tick();
			}
		}

		public virtual void Activate()
		{
			// Creates the AI at most once; later calls do nothing.
			if (!Activated)
			{
				Activated = true;
				AI = CreateAI();
				if(AI != null)
				{
					AI.OnActivate();
				}
			}
		}

		public virtual void Update()
		{
			if (Dead)
				return;

			// The death coroutine runs to completion. Without one, the entity counts as dead once
			// it falls to Y ≥ 18.
			if (Dying)
			{
				if (deathCo != null)
				{
					deathCo.Resume();
					if (deathCo.Status == CoStatus.Dead)
					{
						Dead = true;
						return;
					}
				}
				else
				{
					if (Y >= 18)
					{
						Dead = true;
					}
				}
				return;
			}

			// Only a fresh press starts a jump, not a held button, and only within the ground
			// window or under anti-gravity. For example, SpeedX 0.075 gives SpeedY = -0.075 -
			// 0.05·0.5 = -0.1.
			if (jumpingThisFrame == 1)
			{
				if(Time.Game <= jumpTimeout || Core.AntiGrav)
				{
					Jumping = true;
					JumpInputEnded = false;
					SpeedY = -0.075 - (Math.Max(0, Math.Abs(SpeedX) - 0.025) * 0.5);
					OnJump();
				}
			}
			// When the jump input stops arriving, the jump is marked ended.
			if (Jumping && jumpingThisFrame == 0)
			{
				JumpInputEnded = true;
			}
			// Inputs reset every frame, so callers must repeat Jump, Move and Run each frame.
			jumpingThisFrame = 0;
			MoveDir = 0;
			Running = false;

			// Facing follows horizontal speed. Zero speed keeps the last facing.
			if (CanMirror)
			{
				if (SpeedX > 0)
				{
					Mirror = false;
				}
				else if (SpeedX < 0)
				{
					Mirror = true;
				}
			}
			Moving = SpeedX != 0;
			Animate();
		}

		protected virtual void OnJump()
		{
		}

		public virtual void Animate()
		{
			frame += SpeedScalar * Time.GameElapsed.TotalSeconds * 10;
		}

		public void Jump(bool held)
		{
			jumpingThisFrame = held ? 2 : 1;
		}

		bool crouching;
		public void Crouch()
		{
			// Only sprites taller than one tile can crouch.
			if(Sprite != null)
			{
				if(Sprite.SizeY > 1)
				{
					crouching = true;
				}
			}
		}

		public void Move(InputDirection dir)
		{
			// Crouching on the ground blocks horizontal input; in the air it is allowed.
			var actuallyMove = crouching ? !OnGround : true;
			if (dir == InputDirection.Right && actuallyMove)
			{
				MoveDir = 1;
			}
			else if (dir == InputDirection.Left && actuallyMove)
			{
				MoveDir = -1;
			}
			else if (dir == InputDirection.None)
			{
				// Any other direction leaves MoveDir unchanged.
				MoveDir = 0;
			}
		}

		public virtual void Land()
		{
			Jumping = false;
			if (AI != null)
				AI.OnLand();
		}

		public void Face(Direction dir)
		{
			// Facing is locked while crouching.
			if (!crouching)
			{
				if (dir == Direction.Left)
				{
					Mirror = true;
				}
				else if (dir == Direction.Right)
				{
					Mirror = false;
				}
			}
		}

		public virtual bool Stomped()
		{
			return false;
		}

		public virtual void Die()
		{
			Dying = true;
			ApplyDeathPhysics = true;
			// Small upward pop for the death fall. Points are added to the score here, once per
			// call.
			SpeedY = -0.05;
			Score.Value += Points;
			if (this is IShellEntity)
				((IShellEntity)this).ShellState.Died();
		}

		public void Run()
		{
			Running = true;
		}

		public double GetRunScalar()
		{
			return (Running ? 1.7 : 1);
		}

		public void Flip()
		{
			Mirror = !Mirror;
		}

		protected double frame;
		protected virtual SubTexture GetTex()
		{
			SubTexture tex;
			if (Dying)
			{
				tex = sprite.GetDying(frame);
			}
			else if (crouching)
			{
				tex = sprite.GetCrouching(frame);
			}
			else if (Jumping)
			{
				// Falling or jumping
				if (SpeedY < 0)
				{
					tex = sprite.GetJumping(frame);
				}
				else
				{
					tex = sprite.GetFalling(frame);
				}
			}
			else if (Moving)
			{
				if (Skidding)
				{
					tex = sprite.GetSkidding(frame);
				}
				else
				{
					tex = sprite.GetMoving(frame);
				}
			}
			else
			{
				// Only Bernie idles. Past nextIdle, frame jumps to -4 and idle frames play until
				// it climbs back to 0. A new threshold between 45 and 180 is then drawn.
				if (this is Bernie)
				{
					if (frame > nextIdle)
					{
						frame = -4;
						nextIdle = idleRandom.Next(45, 180);
						tex = sprite.GetIdle(frame);
					}
					else if (frame < 0)
					{
						tex = sprite.GetIdle(frame);
					}
					else
					{
						tex = sprite.GetStanding(frame);
					}
				}
				else
				{
					tex = sprite.GetStanding(frame);
				}
			}
			return tex;
		}

		protected virtual Color GetEntityColor(double alpha)
		{
			return Color.White * alpha;
		}

		public void Render(SpriteBatch batch, Vector2 pos)
		{
			if (sprite != null)
			{
				// Invulnerable entities flash by a wave on real time.
				double alpha = Invulnerable ? Calc.Wave(Time.Real.TotalSeconds * (15) * Math.PI) : 1;
				var color = GetEntityColor(alpha);
				var tex = GetTex();
				var popup = AI as AIPopup;

				var flip = (Mirror ? SpriteEffects.FlipX : SpriteEffects.None) | (Flipped ? SpriteEffects.FlipY : SpriteEffects.None);

				// Popup AI draws only the top VisibleHeight rows, and draws nothing at zero.
				if (popup != null)
				{
					if (popup.VisibleHeight > 0)
					{
						batch.DrawSrc(tex, new RectangleF(0, 0, tex.Width, popup.VisibleHeight), pos - new Vector2(tex.Width / 2, tex.Height - 1), color, flip, 0);
					}
				}
				else
				{
					batch.Draw(tex, pos - new Vector2(tex.Width / 2, tex.Height) + RenderOffset, color, flip, 0);
				}
			}
			// These flags are cleared after drawing, so they last one frame.
			Skidding = false;
			crouching = false;
		}

		public virtual Rectangle GetHitbox()
		{
			// A missing sprite counts as 1×1. For a 1×1 entity at (5,10), height 0.75 gives a box
			// of width 0.625 and height 0.5, which is L75 T152 R85 B160 in pixels.
			double sizeX = sprite != null ? sprite.SizeX : 1;
			double sizeY = sprite != null ? sprite.SizeY : 1;
			if (crouching)
			{
				sizeY /= 2;
			}
			sizeY -= 0.25*sizeY;
			
			var hbw = sizeX - 0.375;
			var hbh = sizeY - 0.25;

			return Rectangle.FromLTRB(Calc.Floor((X - hbw / 2) * 16),
									  Calc.Floor((Y - hbh) * 16),
									  Calc.Floor((X + hbw / 2) * 16),
									  Calc.Floor((Y) * 16));
		}

		public void GetCollisionInfo(out Rectangle volume, out RectangleF collisionH, out RectangleF collisionV)
		{
			double sizeX = sprite != null ? sprite.SizeX : 1;
			double sizeY = sprite != null ? sprite.SizeY : 1;
			if (crouching)
			{
				sizeY /= 2;
			}

			// Whole tiles covering the sprite, used as the broad area to check.
			volume = Rectangle.FromLTRB(Calc.Floor(X - sizeX / 2), Calc.Floor(Y - sizeY), Calc.Ceiling(X + sizeX / 2), Calc.Ceiling(Y));
			// Full uses a narrower, vertically centred horizontal box and a full-height vertical
			// box with its bottom at Y. Any other style uses roughly half-size centred boxes.
			if (collisionStyle == CollisionBoxStyle.Full)
			{
				sizeY = sizeY - (0.375*sizeY);
				double hbWidthH = sizeX - 0.375;
				double hbHeightH = sizeY - 0.375;

				collisionH = RectangleF.FromLTRB(X - hbWidthH / 2, Y - sizeY + ((sizeY - hbHeightH) / 2),
										 X + hbWidthH / 2, Y - ((sizeY - hbHeightH) / 2));

				double hbWidthV = sizeX - 0.5;
				double hbHeightV = sizeY;
				collisionV = RectangleF.FromLTRB(X - hbWidthV / 2, Y - hbHeightV,
										 X + hbWidthV / 2, Y);
			}
			else
			{
				double hbWidthH = sizeX / 2;
				double hbHeightH = sizeY / 2 - 0.25;
				collisionH = RectangleF.FromLTRB(X - hbWidthH / 2, Y - sizeY + ((sizeY - hbHeightH) / 2),
										 X + hbWidthH / 2, Y - ((sizeY - hbHeightH) / 2));

				double hbWidthV = sizeX / 2 - 0.25;
				double hbHeightV = sizeY/2;
				collisionV = RectangleF.FromLTRB(X - hbWidthV / 2, Y - sizeY + ((sizeY - hbHeightV) / 2),
										 X + hbWidthV / 2, Y - ((sizeY - hbHeightV) / 2));
			}
		}

		protected abstract BaseAI CreateAI();

		public abstract Entity Clone();

		public void SetSprite(Sprite sprite)
		{
			this.sprite = sprite;
		}

		public static Vector2 PositionFromArea(Rectangle area)
		{
			// Bottom centre of the area.
			return new Vector2(area.Left + area.Width / 2, area.Bottom);
		}

		/// <summary>
		/// How long after landing a jump press is still accepted.
		/// </summary>
		static TimeSpan jumpBuffer = TimeSpan.FromMilliseconds(50);

		public static Vector2 SnapPositionToTile(Vector2 pos)
		{
			// Centres X in its tile and rounds Y to the nearest row.
			return new Vector2(Calc.Floor(pos.X) + 0.5, Calc.Round(pos.Y));
		}

		protected CollisionBoxStyle collisionStyle;
	}
}
