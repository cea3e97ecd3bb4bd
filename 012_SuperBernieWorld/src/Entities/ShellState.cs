/*
 * Shell behaviour shared by shelled enemies. A stomp on a walking parent swaps in the shell sprite
 * and starts the Shelled timer; Update must be called each frame to advance it. Bounce saves the
 * parent's speed, gravity and AI, cancels the timer, and installs a fast, low-gravity AIMeander
 * that plays a sound on each turn. Stomping a bouncing shell restores the saved values and
 * restarts the timer.
 */
using System;
using System.Collections.Generic;

using Coroutines;
using Brivizo;

using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
	public class ShellState
	{
		public Entity Parent;
		public bool InShell;
		public bool Bouncing;

		public ShellState(Entity parent, AssetType shellSprite)
		{
			Parent = parent;
            // One meander AI is built here and reused for every bounce.
            bounceAI = new AIMeander(Parent)
			{
				FlipOnTouch = false,
				OnFlip = () =>
				{
					Audio.PlaySound(AssetType.SfxBounce, 1, 1);
				}
			};

            this.shellSprite = shellSprite;
		}

		public SubTexture GetTex(Func<SubTexture> baseFunc, ref double frame)
		{
			if(InShell)
			{
				if(!Bouncing)
				{
					frame += Time.GameElapsed.TotalSeconds * shellAnimSpeed;
					// Frame advances 5 per second, so floor(frame/0.5)%2 toggles every 0.1 s. On
					// odd steps the shell is drawn one unit higher, which makes it wiggle.
					Parent.RenderOffset = animateShell
						? new Vector2(baseRenderOffset.X, baseRenderOffset.Y - Calc.Floor(frame / 0.5) % 2)
						: baseRenderOffset;
					return Parent.Sprite.GetStanding(animateShell ? frame : 0);
				}
				else
				{
					frame += Time.GameElapsed.TotalSeconds * shellBounceSpeed;
					return Parent.Sprite.GetMoving(frame);
				}
			}
			else return baseFunc();
		}

		public void Bounce(Direction dir)
		{
			// Bounce does nothing while the shell is already bouncing.
			if(Bouncing)
				return;

			Audio.PlaySound(AssetType.SfxStomp, 1, 1.25);
			lastStompTime = Time.Game;

			Bouncing = true;
			animateShell = false;
			// Disposing the timer stops a kicked shell from turning back into a walking enemy.
			if(shellCo != null)
			{
				shellCo.Dispose();
				shellCo = null;
			}
			InShell = true;
			Parent.RenderOffset = baseRenderOffset;
			
			if(dir == Direction.Left)
			{
				if(!Parent.Mirror)
					Parent.Flip();
			}
			else if(dir == Direction.Right)
			{
				if(Parent.Mirror)
					Parent.Flip();
			}

			// These are saved so a later stomp can put the walking setup back.
			baseSpeed = Parent.SpeedScalar;
			baseGrav = Parent.GravityScalar;
			parentAI = Parent.AI;

			Parent.SetAI(bounceAI);
			Parent.SpeedScalar = shellBounceSpeedScalar;
			Parent.GravityScalar = shellBounceGravScalar;
		}
		/// <summary>
		/// A stomp on a still shell that is not bouncing changes nothing.
		/// </summary>
		public void Stomped()
		{
			if(!InShell)
			{
				parentSprite = Parent.Sprite;
                Parent.SetSprite(Assets.Get<Sprite>(shellSprite));

				InShell = true;
				lastStompTime = Time.Game;
				shellCo = Coroutine.Create<int>(Shelled(), false);
				Parent.Move(InputDirection.None);
			}
			else if(Bouncing)
			{
                Parent.SpeedScalar = baseSpeed;
                Parent.GravityScalar = baseGrav;
                Parent.SetAI(parentAI);

                Bouncing = false;
                InShell = true;
                lastStompTime = Time.Game;
                shellCo = Coroutine.Create<int>(Shelled(), false);
                Parent.Move(InputDirection.None);
            }
		}
		private IEnumerable<int> Shelled()
		{
			// Captured on the first Update after the stomp, because the coroutine body starts only
			// when first resumed.
			baseRenderOffset = Parent.RenderOffset;

			var time = Time.Game;

			// The shell sits still for 3.5 s, wiggles until 5 s, then the parent reverts.
			while((Time.Game - time) < TimeSpan.FromSeconds(shellStaticDuration))
				yield return 1;

			animateShell = true;

			while((Time.Game - time) < TimeSpan.FromSeconds(shellTransformationDuration))
				yield return 1;

			InShell = false;
			animateShell = false;
			Parent.RenderOffset = baseRenderOffset;
			Parent.SetSprite(parentSprite);
		}

		public void Update()
		{
			if(shellCo != null)
				shellCo.Resume(null);
		}
		public void Died()
		{
			// Only gravity is restored when the parent dies while bouncing.
			if(Bouncing)
			{
				Parent.GravityScalar = baseGrav;
			}
		}
		public bool CanStomp
		{
			// Both Stomped and Bounce reset lastStompTime, so stomps less than 0.125 s apart are
			// refused.
			get { return (Time.Game - lastStompTime) >= TimeSpan.FromSeconds(stompOffsetTime); }
		}

		private AIMeander bounceAI;

		private double baseGrav;
		private BaseAI parentAI;

		private Sprite parentSprite;
		private bool parentCollision;

		// shell
		private Coroutine<int> shellCo;
		private bool animateShell;
		private Vector2 baseRenderOffset;
		private double baseSpeed;
		private AssetType shellSprite;
		private const double shellAnimSpeed = 5;
		private const double shellBounceSpeed = 12.5;
		private const double shellBounceSpeedScalar = 2.6;
		private const double shellBounceGravScalar = 0.33;
		private const double shellStaticDuration = 3.5;
		private const double shellTransformationDuration = 5;

		private TimeSpan lastStompTime;
		private const double stompOffsetTime = 0.125;
	}
}
