/*
 * A door entity whose open flag drives its animation, whether it blocks projectiles and whether it
 * stops the player. It takes its settings from an optional JSON map and sits at the bottom centre
 * of its area. SaveState and RestoreState snapshot the flags that can change. On player contact a
 * boss door first starts the boss once, and after that the door opens if allowed, or else pushes
 * the player back.
 */
using System;
using Brivizo;
using LoreFinder.Graphics;
using LoreFinder.Maps;

namespace LoreFinder.Entities
{
	public class Door : Entity, Brivizo.IMappable<Door>
	{
		public bool IsOpen;
		public bool CanOpen = true;
		public bool BossDoor;
		public bool BossInitiated = false;

		private bool wasOpen;
		private bool couldOpen;
		private bool bossWasInitiated;

		public override bool BlocksProjectiles
		{
			get => !IsOpen;
			set => base.BlocksProjectiles = value;
		}

		public Door(Vector2 position) : base(position)
		{
			HasPhysics = false;
			IsBackground = true;
			Persists = true;
			Animator = new Animator(Core.Content.Load<AnimationAtlas>("door"));
			// The box is 0.75 wide and 2 tall, centred on the door's base point and rising above
			// it.
			HitboxOffset = new RectangleF(-0.375, -2, 0.75, 2);
		}

		/// <summary>
		/// The position is the horizontal centre and bottom edge of the area.
		/// </summary>
		public Door(string name, string json, Rectangle area) : this(new Vector2(area.Left + area.Width / 2d, area.Bottom))
		{
			if (json != null)
			{
				var map = DynamicMap.Parse(json);

				FromDynamicMap(map);
			}

			// The animation is set after parsing so it matches the loaded state; with null json
			// the door stays closed.
			Animator.ChangeAnimation(IsOpen ? "open" : "closed");
		}

		public Door FromDynamicMap(dynamic map)
		{
			// Missing keys leave the field defaults untouched.
			if (DynamicMap.ContainsKey(map, "open"))
				IsOpen = (bool)map.open;

			if (DynamicMap.ContainsKey(map, "canOpen"))
				CanOpen = (bool)map.canOpen;

			if (DynamicMap.ContainsKey(map, "mirror"))
				Mirrored = (bool)map.mirror;

			if (DynamicMap.ContainsKey(map, "bossDoor"))
				BossDoor = (bool)map.bossDoor;

			return this;
		}

		public dynamic ToDynamicMap()
		{
			return null;
		}

		/// <summary>
		/// Only the three runtime flags are captured; BossDoor and Mirrored are not.
		/// </summary>
		public override void SaveState()
		{
			wasOpen = IsOpen;
			couldOpen = CanOpen;
			bossWasInitiated = BossInitiated;
		}

		public override void RestoreState()
		{
			IsOpen = wasOpen;
			CanOpen = couldOpen;
			BossInitiated = bossWasInitiated;
		}

		public void Open()
		{
			IsOpen = true;
			Animator.ChangeAnimation("open");
		}

		public void Close()
		{
			IsOpen = false;
			Animator.ChangeAnimation("closed");
		}

		public override void CollidedWidth(Map map, Entity other)
		{
			base.CollidedWidth(map, other);

			if (other.IsPlayerControlled)
			{
				// The first player contact only starts the boss and skips the push-back, so the
				// door can be walked into on that contact.
				if (BossDoor && !BossInitiated)
				{
					BossInitiated = true;
					Core.Player.Boss();
				}
				else
				{
					// The DimensionalDoor flag opens the door even when CanOpen is false.
					if (CanOpen || Core.Player.Flags.Contains(PlayerFlags.DimensionalDoor))
					{
						Open();
					}

					if (!IsOpen)
					{
						Collisions.SolveX(other, Hitbox);
					}
				}
			}
		}
	}
}
