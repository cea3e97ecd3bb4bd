/*
 * Player character built on Entity. It turns contacts with other entities into stomps, hits, shell
 * kicks or power-up pickups, and it moves through the Small, Large and Rose states stored in
 * Core.BernieState. Power-up and power-down animations run as coroutines that Update resumes.
 * While one is running, base physics and the timers are skipped. A hit while Small calls Die. A
 * hit in a larger state calls PowerDown, which also starts a two-second invulnerability window.
 * BernieFist is a timed mode: it kills non-boss enemies on touch, swaps the music and cycles the
 * palette, and ends after 12 seconds of game time.
 */
using Brivizo;
using Brivizo.Audio;
using Brivizo.Serialization;
using SuperBernieWorld.Maps;
using SuperBernieWorld.Sprites;
using System;
using System.Linq;

namespace SuperBernieWorld.Entities
{
	public class Bernie : Entity
	{
		/// <summary>
		/// Added to Time.Game in PowerDown to set invulTimeout, which Update checks before clearing
		/// Invulnerable.
		/// </summary>
		public const int InvulTimeSeconds = 2;

		/// <summary>
		/// Coroutine driving the current power-up, power-down or Rose palette animation.
		/// PoweringUpDown treats null or finished as idle.
		/// </summary>
		private Coroutines.Coroutine<int> coPowerUpDown;
		/// <summary>
		/// Chooses between power-down and power-up frames in GetTex.
		/// </summary>
		private bool powerDown;

		private TimeSpan invulTimeout;
		private ISoundInstance jumpSound;

		public Bernie(string data, Rectangle area) : this(data, PositionFromArea(area))
		{

		}

		public Bernie(string data, Vector2 pos) : base(Assets.Get<Sprite>(AssetType.BernieSpriteSmall), data, pos)
		{
			Activated = true;
		}

		protected override Color GetEntityColor(double alpha)
		{
			var tex = Assets.Get<Texture>(AssetType.TexPalette);
			// Palette picks the colour, and the width passed is a fifth of the palette texture's
			// width.
			return GameRenderer.GetPaletteColor(Palette, tex.Width / 5, tex.Height, alpha);
		}

		protected override void OnJump()
		{
			// Stops a jump sound that is still playing, so rapid jumps do not stack copies.
			if (jumpSound != null && jumpSound.State != AudioState.Stopped)
			{
				jumpSound.Stop();
			}
			// The large sprite gets a third argument of 0.8 instead of 1.
			jumpSound = Audio.PlaySound(AssetType.SfxJump, 1, Sprite == Assets.Get<SuperBernieWorld.Sprites.Sprite>(AssetType.BernieSpriteLarge) ? 0.8 : 1);
		}

		public void Shoot()
		{
			if (Core.BernieState == BernieState.Rose)
			{
				if (Map != null)
				{
					// Caps rose projectiles on the map at three. With no map, the cap is not
					// checked.
					if (Map.Entities.Where(e => e is RoseProjectile).Count() >= 3)
						return;
				}
				// Spawns a quarter tile ahead in the facing direction and half a tile up. For
				// example, X=10 while mirrored gives 9.75.
				var proj = new RoseProjectile(null, new Vector2((X + 0.25 * (Mirror ? -1 : 1)), Y - 0.5));
				if (Mirror) proj.Flip();
				Core.SpawnEntity(proj);
				Audio.PlaySound(AssetType.SfxShoot, 1, 1);
			}
		}

		public override void Die()
		{
			base.Die();
			// Death resets both the sprite and the shared state to Small, so power-ups are lost.
			SetSprite(Assets.Get<Sprite>(AssetType.BernieSpriteSmall));
            Core.BernieState = BernieState.Small;
		}

		private void Hit()
		{
			if (Core.GodMode || Dying)
				return;

			if (Invulnerable)
				return;

			if (CanBeKilled)
			{
                // Both Large and Rose drop straight to Small through PowerDown.
                if (Core.BernieState == BernieState.Small)
					Die();
				else
					PowerDown();
			}
		}

		private bool StompEntity(Entity ent)
		{
			// The stomp sound plays only when the stomp succeeded and the entity is not left
			// dying.
			var success = ent.Stomped();
			if (success && !ent.Dying)
			{
				Audio.PlaySound(AssetType.SfxStomp, 1, 1);
			}
			return success;
		}

		private bool bernieFist = false;
		private bool bernieFistSlow = false;
		private TimeSpan bernieFistTime = TimeSpan.Zero;

		public void Touch(Entity ent, bool stomp)
		{
			if (ent.Dying || ent.Dead)
				return;

			// Fist mode kills any non-boss enemy on contact, before any stomp or shell logic runs.
			if (bernieFist && ent.IsEnemy && !(ent is IBoss))
			{
				ent.Die();
				return;
			}

			// Bounce after a successful stomp: upward speed of -0.075, with Jumping set and the
			// jump input already marked ended.
			Action DoBernieJump = () =>
			{
				Jumping = true;
				JumpInputEnded = true;
				SpeedY = -0.075;
			};

			var lvr = ent as Lever;
			var pup = ent as PowerUp;
			var shl = ent as IShellEntity;
			
			if (pup == null && shl == null && lvr == null)
			{
				if (ent.IsEnemy)
				{
					// A failed stomp counts as touching the enemy from the side.
					if (stomp && StompEntity(ent))
					{
						DoBernieJump();
					}
					else
					{
						Hit();
					}
				}
			}
			else if (lvr == null)
			{
				// Levers reach neither branch and are ignored. Non-shell power-ups fall to the
				// pickup branch.
				if (shl != null)
				{
					var shlState = shl.ShellState;

					Action bounce = () =>
					{
						// Kicks the shell away from Bernie and pushes it out of overlap. The pixel
						// distance divided by 16 gives tiles, capped at 0.45. For example, 4 px
						// moves it 0.25 tiles.
						var dir = ent.X > X ? Direction.Right : Direction.Left;
						shlState.Bounce(dir);
						var entHB = ent.GetHitbox();
						var ourHB = GetHitbox();
						if (dir == Direction.Left)
						{
							ent.X -= Math.Min(0.45, (entHB.Right - ourHB.Left) / 16.0);
						}
						else
						{
							ent.X += Math.Min(0.45, (entHB.Right - ourHB.Left) / 16.0);
						}
					};

					if (stomp)
					{
						if (shlState.CanStomp)
						{
							// A walking shell entity, or an already bouncing shell, is stomped. A
							// resting shell is kicked instead.
							if (!shlState.InShell || shlState.Bouncing)
							{
								StompEntity(ent);
								DoBernieJump();
							}
							else
							{
								bounce();
							}
						}
					}
					else
					{
						if (!shlState.InShell)
						{
							Hit();
						}
						else
						{
							if (shlState.Bouncing)
							{
								// A bouncing shell hurts only if it is mirrored and at or right of
								// Bernie, or unmirrored and at or left of him.
								if ((ent.Mirror && ent.X >= X) || (!ent.Mirror && ent.X <= X))
								{
									Hit();
								}
							}
							else
							{
								if (shlState.CanStomp)
								{
									bounce();
								}
							}
						}
					}
				}
				else
				{
					pup.PickedUp(this);
				}
			}
		}

		protected override SubTexture GetTex()
		{
			// Power-up frames apply only below Rose. The Rose transition is shown by cycling the
			// palette instead.
			if (PoweringUpDown && Core.BernieState < BernieState.Rose)
			{
				if (powerDown)
					return Sprite.GetPowerDown(frame);
				return Sprite.GetPowerUp(frame);
			}
			return base.GetTex();
		}

		System.Collections.Generic.IEnumerable<int> PowerUpDown(bool down)
		{
			powerDown = down;
			frame = 0;
			// Advances 12 frames per second of real time. The animation ends once the floored
			// frame reaches Sprite.PowerUpFrames.
			while (Calc.Floor(Math.Abs(frame)) < Sprite.PowerUpFrames)
			{
				frame += Time.RealElapsed.TotalSeconds * 60 / 5;
				yield return 1;
			}
			yield break;
		}

		private System.Collections.Generic.IEnumerable<int> PowerUpRose()
		{
			Palette = 0;

			double pal = 0;
			// Cycles palettes 0–4 at 12 steps per second for 8 steps, which is about 0.67 seconds.
			while (Calc.Floor(Math.Abs(pal)) < 8)
			{
				pal += Time.RealElapsed.TotalSeconds * 60 / 5;
				Palette = Calc.Floor(pal) % 5;
				yield return 1;
			}
			yield break;
		}

		public void PowerUp()
		{
			if (Core.BernieState == BernieState.Small)
			{
				// Small goes to Large, Large goes to Rose, and Rose instead earns 500 points.
				coPowerUpDown = Coroutines.Coroutine.Create(PowerUpDown(false));
				SetSprite(Assets.Get<Sprite>(AssetType.BernieSpriteLarge));
				Audio.PlaySound(AssetType.SfxPowUp, 1, 1);
                Core.BernieState = BernieState.Large;
			}
			else if (Core.BernieState == BernieState.Large)
			{
				coPowerUpDown = Coroutines.Coroutine.Create(PowerUpRose());
				SetSprite(Assets.Get<Sprite>(AssetType.BernieSpriteLarge));
				Audio.PlaySound(AssetType.SfxPowUp, 1, 1);
                Core.BernieState = BernieState.Rose;
			}
			else
			{
				Score.Value += 500;
				Audio.PlaySound(AssetType.SfxCoin, 1, 2);
			}
		}

		private AssetType prevMusic;

		public void BernieFist()
		{
			// Keeps the track that was playing before. It is not overwritten when fist mode is
			// re-triggered while the invincible music plays.
			if (Audio.LastMusic != AssetType.MusInvincible)
				prevMusic = Audio.LastMusic;

			bernieFist = true;
			bernieFistSlow = false;
			bernieFistTime = TimeSpan.Zero;
			Audio.Music.StopAllInstances();
			Audio.PlayMusic(AssetType.MusInvincible, true);
		}

		public void StopBernieFist()
		{
			bernieFist = false;
		}

		public void PowerDown()
		{
			coPowerUpDown = Coroutines.Coroutine.Create(PowerUpDown(true));
			Invulnerable = true;
			invulTimeout = Time.Game + TimeSpan.FromSeconds(InvulTimeSeconds);
			SetSprite(Assets.Get<Sprite>(AssetType.BernieSpriteSmall));
			Audio.PlaySound(AssetType.SfxPowDown, 1, 1);
            Core.BernieState = BernieState.Small;
			Palette = 0;
		}

		public void SetLarge()
		{
			SetSprite(Assets.Get<Sprite>(AssetType.BernieSpriteLarge));
		}

		public void SetRose()
		{
			SetSprite(Assets.Get<Sprite>(AssetType.BernieSpriteLarge));
			Palette = 4;
		}

		public bool PoweringUpDown
		{
			get
			{
				return coPowerUpDown != null && coPowerUpDown.Status != Coroutines.CoStatus.Dead;
			}
		}

		public int Palette { get; set; }

		public override void Update()
		{
			// While a power animation runs, physics, invulnerability expiry and the fist timer are
			// all frozen.
			if (PoweringUpDown)
			{
				coPowerUpDown.Resume();
			}
			else
			{
				base.Update();
				if (Invulnerable)
				{
					if (Time.Game >= invulTimeout)
					{
						Invulnerable = false;
					}
				}

				if (bernieFist)
				{
					bernieFistTime += Time.GameElapsed;
					// After 10 seconds the previous music returns and the palette cycle slows. At
					// 12 seconds the mode ends.
					if (bernieFistTime.TotalSeconds > 10 && !bernieFistSlow)
					{
						bernieFistSlow = true;
						Audio.Music.StopAllInstances();
						if (prevMusic != AssetType.Unknown)
							Audio.PlayMusic(prevMusic, true);
					}
					if (bernieFistTime.TotalSeconds > 12)
					{
						bernieFist = false;
					}
				}
			}
			if (jumpSound != null)
			{
				// Cuts the jump sound once upward motion ends (SpeedY >= 0).
				if (jumpSound.State == AudioState.Playing && SpeedY >= 0)
				{
					jumpSound.Stop();
					jumpSound = null;
				}
			}
		}

		public override void Animate()
		{
			if (Moving)
			{
				// Walk animation speed scales with speed. For example, SpeedX 0.05 gives 0.05·5·60
				// = 15 frames per second.
				frame += Math.Abs(SpeedX) * 5 * Time.GameElapsed.TotalSeconds * 60;
			}
			else
			{
				frame += Time.GameElapsed.TotalSeconds * 60;
			}

			if(!PoweringUpDown)
			{
				if (bernieFist)
					Palette = 6 + Calc.Floor(Time.Game.TotalSeconds * (bernieFistSlow ? 6 : 12))%4;
				else
					Palette = (Core.BernieState == BernieState.Rose) ? 4 : 0;
			}
		}

		protected override BaseAI CreateAI()
		{
			// No AI; Bernie is driven by Touch, Jump, Move and the other public calls.
			return null;
		}

		public override Entity Clone()
		{
			return new Bernie(data, new Vector2(X, Y));
		}

		public override bool ApplyMovementPhysics
		{
			get
			{
				return true;
			}
		}

		public override int Points
		{
			get
			{
				return 0;
			}
		}

		public override bool IsEnemy
		{
			get
			{
				return false;
			}
		}
	}
}
