/*
 * Bobs a non-physics entity up and down on a cosine wave that starts from the height and game time
 * captured in OnActivate. The routine overwrites Y on every tick.
 */
using System.Collections.Generic;
using Brivizo;
using System;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
	public class AIFlyer : BaseAI
	{
		public double FlightSpeedScalar { get; set; }
		
		public AIFlyer(Entity parent)
			: base(parent)
		{
			FlightSpeedScalar = 1;
			Parent.ApplyPhysics = false;
		}
		
		protected override IEnumerable<int> Routine()
		{
			while(true)
			{
				// (cos/2 + 0.5) maps cos into 0..1, so Y ranges from initialY up to 5 units above
				// it (smaller Y is higher). At t=0, cos is 1, so Y equals initialY.
				Parent.Y = initialY - (1 - (((Math.Cos((Time.Game - initialTime).TotalSeconds * 1.5 * FlightSpeedScalar)) / 2) + 0.5)) * 5;
				
				yield return 1;
			}
		}

		public override void OnActivate()
		{
			initialTime = Time.Game;
			initialY = Parent.Y;
		}

		private TimeSpan initialTime;
		private double initialY;
	}
}
