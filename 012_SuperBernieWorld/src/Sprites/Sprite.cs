/*
 * Holds optional frame lists for each animation state and returns the frame for a running frame
 * counter. Each getter floors the counter and wraps it by the list's length. When a state's list
 * is missing or empty, the getter falls back to another state. Idle, crouching, moving, dying and
 * power-up fall back to standing; skidding and jumping fall back to moving; falling falls back to
 * jumping; and standing falls back to moving. The single-argument overloads discard the chosen
 * index. MakeFrame cuts frames out of textures on a 16-pixel grid.
 */
using System;
using System.Collections.Generic;
using Brivizo;

namespace SuperBernieWorld.Sprites
{
	public class Sprite
	{
		private readonly List<SubTexture> standing;
		private readonly List<SubTexture> moving;
		private readonly List<SubTexture> skidding;
		private readonly List<SubTexture> jumping;
		private readonly List<SubTexture> falling;
		private readonly List<SubTexture> dying;
		private readonly List<SubTexture> idle;
		private readonly List<SubTexture> crouching;
		private readonly List<SubTexture> powerUp;

		/// <summary>
		/// The lists are stored as given rather than copied, so later changes to a caller's list
		/// show up in the animation.
		/// </summary>
		public Sprite(int sizeX, int sizeY, List<SubTexture> standing = null, List<SubTexture> moving = null, List<SubTexture> skidding = null,
			List<SubTexture> jumping = null, List<SubTexture> falling = null, List<SubTexture> dying = null, List<SubTexture> idle = null,
			List<SubTexture> crouching = null, List<SubTexture> powerUp = null)
		{
			this.SizeX = sizeX; this.SizeY = sizeY;
			this.standing = standing;
			this.moving = moving;
			this.skidding = skidding;
			this.jumping = jumping;
			this.falling = falling;
			this.dying = dying;
			this.idle = idle;
			this.crouching = crouching;
			this.powerUp = powerUp;
		}

		public SubTexture GetStanding(double frame)
		{
			int f;
			return GetStanding(frame, out f);
		}

		public SubTexture GetStanding(double frame, out int f)
		{
			if (standing == null || standing.Count == 0)
			{
				var movingFrames = moving;
				// With no standing frames the moving list is used directly, with no further
				// fallback.
				f = Calc.Mod(Calc.Floor(frame), movingFrames.Count);
				return movingFrames[f];
			}
			var frames = standing;
			// A frame of 10.7 with 4 frames floors to 10 and wraps to index 2.
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}

		public SubTexture GetIdle(double frame)
		{
			int f;
			return GetIdle(frame, out f);
		}

		public SubTexture GetIdle(double frame, out int f)
		{
			if (idle == null || idle.Count == 0)
				return GetStanding(frame, out f);
			var frames = idle;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}

		public SubTexture GetCrouching(double frame)
		{
			int f;
			return GetCrouching(frame, out f);
		}

		public SubTexture GetCrouching(double frame, out int f)
		{
			if (crouching == null || crouching.Count == 0)
				return GetStanding(frame, out f);
			var frames = crouching;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}

		public SubTexture GetMoving(double frame)
		{
			int f;
			return GetMoving(frame, out f);
		}

		public SubTexture GetMoving(double frame, out int f)
		{			
			if (moving == null || moving.Count == 0)
				return GetStanding(frame, out f);
			var frames = moving;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}

		public SubTexture GetSkidding(double frame)
		{
			int f;
			return GetSkidding(frame, out f);
		}

		public SubTexture GetSkidding(double frame, out int f)
		{
			if (skidding == null || skidding.Count == 0)
				return GetMoving(frame, out f);
			var frames = skidding;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}

		public SubTexture GetJumping(double frame)
		{
			int f;
			return GetJumping(frame, out f);
		}

		public SubTexture GetJumping(double frame, out int f)
		{
			if (jumping == null || jumping.Count == 0)
				return GetMoving(frame, out f);
			var frames = jumping;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}

		public SubTexture GetFalling(double frame)
		{
			int f;
			return GetFalling(frame, out f);
		}
		public SubTexture GetFalling(double frame, out int f)
		{
			if (falling == null || falling.Count == 0)
				return GetJumping(frame, out f);
			var frames = falling;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}

		public SubTexture GetDying(double frame)
		{
			int f;
			return GetDying(frame, out f);
		}

		public SubTexture GetDying(double frame, out int f)
		{
			if (dying == null || dying.Count == 0)
				return GetStanding(frame, out f);
			var frames = dying;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}

		public SubTexture GetPowerUp(double frame)
		{
			int f;
			return GetPowerUp(frame, out f);
		}

		public SubTexture GetPowerUp(double frame, out int f)
		{
            if (powerUp == null || powerUp.Count == 0)
				return GetStanding(frame, out f);
			var frames = powerUp;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}

		public SubTexture GetPowerDown(double frame)
		{
			int f;
			return GetPowerDown(frame, out f);
		}

		public SubTexture GetPowerDown(double frame, out int f)
		{
			if (powerUp == null || powerUp.Count == 0)
				return GetStanding(frame, out f);
			var frames = powerUp;
			// Plays the power-up frames backwards. With 8 frames, frame 0 gives Floor(-0.0001) =
			// -1 and frame 1 gives -2, which Calc.Mod wraps toward the end of the list. The run
			// therefore goes from the last frame back toward the first. Without the offset, a
			// whole frame would start one step later, at index 0.
			f = Calc.Mod(Calc.Floor(-frame - 0.0001), frames.Count);
			return frames[f];
		}

		/// <summary>
		/// Cell positions and sizes are in 16-pixel units: charX 8, charY 2, width 2 and height 1
		/// give a rectangle at (128, 32) that is 32 by 16.
		/// </summary>
		public static SubTexture MakeFrame(Texture tex, int charX, int charY, int width, int height)
		{
			return new SubTexture(tex, new Rectangle(charX * 16, charY * 16, width * 16, height * 16));
		}
		/// <summary>
		/// Uses the same grid, shifted by a pixel origin, so frames can be cut relative to a
		/// sub-texture's source rectangle.
		/// </summary>
		public static SubTexture MakeFrame(Texture tex, int left, int top, int charX, int charY, int width, int height)
		{
			return new SubTexture(tex, new Rectangle(left + charX * 16, top + charY * 16, width * 16, height * 16));
		}

		public int SizeX { get; private set; }
		public int SizeY { get; private set; }

        /// <summary>
        /// Returns 8 when no power-up list was given; otherwise it returns that list's count, which
        /// can be 0.
        /// </summary>
        public int PowerUpFrames
        {
            get {
                if (powerUp == null)
                    return 8;
                return powerUp.Count;
            }
        }
	}
}
