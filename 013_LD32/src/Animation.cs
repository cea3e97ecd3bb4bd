/*
 * Stores sprite animations as per-direction frame lists and picks the frame to show for a given
 * elapsed time. Animation keys frame lists by direction, and left, right and up fall back to the
 * down list when they are unset. Its GetFrame sums frame durations until they pass the elapsed
 * time, then attaches the animation's texture to the chosen frame. AnimationCollection holds named
 * animations and falls back to a default one when a name is unknown or no frame is found.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace LD32
{
	public class Animation
	{
		private Dictionary<Direction, List<AnimFrame>> directions;
		public bool Loops { get; set; }
		public Brivizo.Texture Texture { get; set; }
		public string Name { get; set; }
		public bool KeepTiming { get; set; }
		public Animation (Brivizo.Texture texture, bool loops = true)
		{
			Loops = loops;
			Texture = texture;
			directions = new Dictionary<Direction, List<AnimFrame>> ();
		}

		/// <summary>
		/// The copy keeps the name and both flags but takes the given texture, and each direction
		/// gets a new list filled with each frame's Clone.
		/// </summary>
		public Animation Clone(Brivizo.Texture texture)
		{
			var result = new Animation (texture, Loops);
			result.Name = Name;
			result.KeepTiming = KeepTiming;
			foreach (var kvp in directions) {
				var frames = kvp.Value;
				var newFrames = new List<AnimFrame> ();
				result.directions [kvp.Key] = newFrames;
				for (var i = 0; i < frames.Count; i++) {
					newFrames.Add (frames [i].Clone ());
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the first frame whose running duration total exceeds elapsed: with 100ms and
		/// 200ms frames, elapsed 250ms gives totals 100 then 300, so the second frame. When Loops
		/// is set the index wraps to zero and summing continues, so elapsed 350ms reaches 400 on
		/// the first frame again. Without looping, elapsed past the total gives null.
		/// </summary>
		public AnimFrame GetFrame(Direction direction, TimeSpan elapsed)
		{
			List<AnimFrame> frames = null;
			switch (direction) {
			case Direction.DirDown:
				frames = Down;
				break;
			case Direction.DirLeft:
				frames = Left;
				break;

			case Direction.DirRight:
				frames = Right;
				break;

			case Direction.DirUp:
				frames = Up;
				break;
			}
			// Null means the direction is none of the four handled, or Down is unset so the
			// fallback has nothing either.
			if (frames == null)
				return null;

			// A single looping frame is returned for any elapsed time, skipping the duration walk.
			if (frames.Count == 1 && Loops) {
				frames[0].SetTexture(Texture);
				return frames[0];
			}

			var i = 0;
			var totalTime = TimeSpan.Zero;
			while (i < frames.Count) {
				var frame = frames[i];
				totalTime += frame.Duration;
				i++;
				if (totalTime > elapsed) {
					frame.SetTexture(Texture);
					return frame;
				}

				if (i >= frames.Count && Loops)
					i -= frames.Count;
			}
			return null;
		}

		public List<AnimFrame> Down
		{
			get {
				if (!directions.ContainsKey (Direction.DirDown))
					return null;
				return directions[Direction.DirDown];
			}
			set {
				directions[Direction.DirDown] = value;
			}
		}

		/// <summary>
		/// A missing entry falls back to Down, so one Down list can serve every direction.
		/// </summary>
		public List<AnimFrame> Left
		{
			get {
				if (!directions.ContainsKey (Direction.DirLeft))
					return Down;
				return directions[Direction.DirLeft];
			}
			set {
				directions[Direction.DirLeft] = value;
			}
		}

		public List<AnimFrame> Right
		{
			get {
				if (!directions.ContainsKey (Direction.DirRight))
					return Down;
				return directions[Direction.DirRight];
			}
			set {
				directions[Direction.DirRight] = value;
			}
		}

		public List<AnimFrame> Up
		{
			get {
				if (!directions.ContainsKey (Direction.DirUp))
					return Down;
				return directions[Direction.DirUp];
			}
			set {
				directions[Direction.DirUp] = value;
			}
		}

		/// <summary>
		/// A direction that falls back to Down yields Down's frames a second time.
		/// </summary>
		public IEnumerable<AnimFrame> Frames
		{
			get{
				foreach (var frame in Up) yield return frame;
				foreach (var frame in Down) yield return frame;
				foreach (var frame in Left) yield return frame;
				foreach (var frame in Right) yield return frame;
			}
		}
	}

	public class AnimationCollection
	{
		Dictionary<string, Animation> animations;
		public Animation DefaultAnim  { get ;set ;}
		public TimeSpan Duration { get ;set ;}

		public AnimationCollection ()
		{
			animations = new Dictionary<string, Animation> ();
		}

		public AnimationCollection Clone(Brivizo.Texture texture)
		{
			var result = new AnimationCollection ();

			foreach (var kvp in animations) {
				result.animations [kvp.Key] = animations [kvp.Key].Clone (texture);
			}

			return result;
		}

		/// <summary>
		/// isDefault defaults to true, so each call that omits it makes this animation the new
		/// default.
		/// </summary>
		public void AddAnimation (string name, Animation anim, bool isDefault=true)
		{
			animations [name] = anim;
			anim.Name = name;
			if (isDefault)
				DefaultAnim = anim;
		}

		public Animation GetAnimation(string name)
		{
			if (!animations.ContainsKey (name))
				return DefaultAnim;
			return animations [name];
		}

		/// <summary>
		/// If the named animation yields no frame, the default is tried. If that also yields none,
		/// the default's first Down frame is used. The returned frame is stamped with the name of
		/// the animation that produced it.
		/// </summary>
		public AnimFrame GetFrame(string name, Direction direction, TimeSpan elapsed)
		{
			var anim = GetAnimation (name);
			var frame = anim.GetFrame (direction, elapsed);
			if (frame == null) {
				anim = DefaultAnim;
				frame = anim.GetFrame (direction, elapsed);
				if (frame == null)
					frame = anim.Down[0];
			}
			frame.AnimName = anim.Name;
			return frame;
		}

		public IEnumerable<KeyValuePair<string, Animation>> Animations
		{
			// Select wraps the dictionary in a lazy sequence, so callers enumerate the live
			// entries without receiving the dictionary itself.
			get {return this.animations.Select (kvp => kvp); }
		}

	}
}
