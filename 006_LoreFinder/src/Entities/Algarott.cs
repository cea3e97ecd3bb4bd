/*
 * The boss enemy starts hidden and unaffected by gravity, with 70 HP and 5 touch damage, and is
 * animated from the "algarott" atlas. AlgState tracks its phase, and ChangeAlgState records leap
 * points when the phase becomes LeapingOUT. StandAnimation returns whatever SetAlgAnimation last
 * set, so the base class's stand animation follows the most recent requested animation. Update
 * runs AlgAnimations before the base update each frame.
 */
using Brivizo;
using LoreFinder.Graphics;
using LoreFinder.Maps;
using System;
using LoreFinder.Control;
using System.Runtime.CompilerServices;
using Brivizo.Easing;
using LoreFinderInterface;
using Brivizo.Tweening;

namespace LoreFinder.Entities
{
    public class Algarott : Enemy, IMappable<Algarott>, IMappable
    {
		/// <summary>
		/// Starts as Portaled, and the constructor sets it to Portaled again.
		/// </summary>
		public AlgarottState AlgState = AlgarottState.Portaled;
        public double LeapStartPoint;
        public int LeapTargetPoint;

        public enum AlgarottState
        {
            LeapingOUT,
			Landed,
			Roaring,
			LeaptingIN,
			Portaled,
        }

        public Algarott (Vector2 position) : base (position)
        {
			this.IsHostile = true;
			this.HP = 70;
			this.MaxHP = this.HP;
            this.ApplyGravity = false;
            this.CanBeOnGround = false;
            // the enemy's animator
			Animator = new Animator(Core.Content.Load<AnimationAtlas>("algarott"), this);
			Animator.Speed = 1;
            // collision & touch damage
			TouchDamage = 5;

			Mirrored = true;

			this.Persists = true;
			// Hidden until something sets Invisible to false, as the cutscene's stage 1 does.
			this.Invisible = true;

			// the collision area

			CollisionOffsetH = new RectangleF(-1.25, -2, 4, 2);
			CollisionOffsetV = new RectangleF(-.5, -3, 2, 3);

			HitboxOffset = new RectangleF(-1.25, -2, 4, 2);
			System.Console.WriteLine("alg pos start " + position);

			AlgState = AlgarottState.Portaled;
        }
       

		/// <summary>
		/// changes the state of the algarott boss, including setting leap points where needed
		/// </summary>
		/// <param name="state">State.</param>
		public void ChangeAlgState(AlgarottState state)
		{
			AlgState = state;
			if (state == AlgarottState.LeapingOUT)
			{
				
				// The leap start is the current X at the moment of the change, while the target is
				// always 14.
				LeapStartPoint = this.Position.X;
				System.Console.WriteLine ("starting leap at " + this.Position.X);
				LeapTargetPoint = 14;
			}
		}

		/// <summary>
		/// Map-loading constructor: the entity sits at the bottom centre of the area, e.g. Left 10,
		/// Width 4, Bottom 12 gives (12, 12); a null json skips parsing, and FromDynamicMap returns
		/// the instance unchanged.
		/// </summary>
		[Reflectable]
        public Algarott(string name, string json, Rectangle area) :
            this(new Vector2(area.Left + area.Width / 2.0, area.Bottom))
        {
			if (json == null)
				return;

			dynamic j = DynamicMap.Parse(json);

            FromDynamicMap(j);
        }
  
        public Algarott FromDynamicMap(dynamic map)
        {
            return this;
        }
        protected override string StandAnimation { get { return currentAnimation; } }

		public void AlgAnimations()
		{
			switch (AlgState) 
			{
				case AlgarottState.LeapingOUT:
					break;
			}
		}

		string currentAnimation = "stand";

		/// <summary>
		/// Switches the animator at once and stores the name, so StandAnimation reports the same
		/// animation afterwards.
		/// </summary>
		public void SetAlgAnimation(string anim)
		{
			currentAnimation = anim;
			Animator.ChangeAnimation (currentAnimation, false);
		}

        public void AlgMotion()
        {
            switch (AlgState)
            {
                case AlgarottState.LeapingOUT:
                    break;
            }
        }

        // called every frame
        public override void Update (Map map)
		{
			AlgAnimations ();
			base.Update (map);
		}
	}
    
}
