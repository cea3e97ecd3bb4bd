/*
 * Walks the entity every tick in the direction it faces: left when Mirror is set, right otherwise.
 * A turn is requested through the flip flag, set by OnCollideH or the Flip property. When
 * WalkOffLedges is false, a grounded entity with no floor ahead also requests a turn. Each request
 * is consumed at the start of the next tick, and OnFlip runs after the turn.
 */
using System.Collections.Generic;
using Brivizo;
using System;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
	public class AIMeander : BaseAI
	{
		public AIMeander(Entity parent)
			: base(parent)
		{
			Parent.SpeedScalar = 0.5;
			WalkOffLedges = true;
			FlipOnTouch = true;
		}
		
		protected override IEnumerable<int> Routine()
		{
			while(true)
			{
				if(!WalkOffLedges && Parent.OnGround && !HasFloor())
					flip = true;

				if(flip)
				{
					flip = false;
					Parent.Flip();
					if(OnFlip != null) OnFlip();
				}
				if(Parent.Mirror)
					Parent.Move(InputDirection.Left);
				else
					Parent.Move(InputDirection.Right);
				
				yield return 1;
			}
		}

		/// <summary>
		/// Probes a point 0.33 below the destination box's bottom, at the leading edge of the real
		/// box: left when mirrored, right otherwise. Returns true if any collision found in the
		/// inflated box contains that point.
		/// </summary>
		private bool HasFloor()
		{
			Rectangle box;
			RectangleF real, dest;
			Parent.GetCollisionInfo(out box, out real, out dest);
			box = box.Inflate(0, 0, 0, 1);

			double xpos = Parent.Mirror ? real.Left : real.Right;
			double ypos = dest.Bottom + .33;
			bool fall = false;
			foreach(var col in Physics.GetCollisions(box))
			{
				if(col.Contains(xpos, ypos))
					fall = true;
			}

			return fall;
		}

		public override void OnCollideH()
		{
			flip = true;
		}
		
		public bool WalkOffLedges { get; set; }
		public bool FlipOnTouch { get; set; }
		public bool Flip
		{
			get { return flip; }
			set { flip = value; }
		}
		public Action OnFlip { get; set; }

		private bool flip;
	}
}
