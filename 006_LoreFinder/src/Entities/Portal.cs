/*
 * A background portal with no physics that blocks neither tiles nor raycasts, persists, and loops
 * the "loop" animation from the "portal" atlas. The map constructor places it at the bottom centre
 * of its area.
 */
using Brivizo;
using LoreFinder.Graphics;
using System.Runtime.CompilerServices;

namespace LoreFinder.Entities
{
    public class Portal : Entity, IMappable<Portal>, IMappable
    {

        public Portal (Vector2 position) : base (position)
        {
			IsBlockingTile = false;
			blocksRaycast = false;
			HasPhysics = false;
			IsBackground = true;
			
			Animator = new Animator(Core.Content.Load<AnimationAtlas>("portal"), this);
			Persists = true;
			Animator.ChangeAnimation("loop", false);
        }

		public Portal(string name, string json, Rectangle area) :
            this(new Vector2(area.Left + area.Width / 2.0, area.Bottom))
        {
			if (json == null)
				return;
			
			dynamic j = DynamicMap.Parse(json);
			FromDynamicMap(j);
		}

		public Portal FromDynamicMap(dynamic map)
		{
			return this;
		}
    }
}
