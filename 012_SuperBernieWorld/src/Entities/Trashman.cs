/*
 * Defines a 200-point enemy driven by AIPopup, without movement physics. Die skips any dying
 * phase: it is marked dead at once, plays the stomp sound itself and sets DeathAudioPlayed.
 */
using Brivizo;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
	public class Trashman : Entity
	{
		public Trashman(string data, Rectangle area)
			: this(data, PositionFromArea(area))
		{ }
		public Trashman(string data, Vector2 pos)
			: base(Assets.Get<Sprite>(AssetType.TrashmanSprite), data, pos)
		{

		}
		public override void Die()
		{
			Dead = true;
			Audio.PlaySound(AssetType.SfxStomp, 1, 1);
			DeathAudioPlayed = true;
		}
		public override Entity Clone()
		{
			return new Trashman(data, new Vector2(X, Y));
		}
		protected override BaseAI CreateAI()
		{
			return new AIPopup(this);
		}

		public override bool ApplyMovementPhysics { get { return false; } }
		public override int Points { get { return 200; } }
	}
}
