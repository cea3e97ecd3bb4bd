/*
 * Pops the entity out of its block through PowerUp.PopOutOfBlock. Only if Moves is true does it
 * then continue with the inherited meander walk, without flipping on touch.
 */
using System.Collections.Generic;
using Brivizo;

namespace SuperBernieWorld.Entities
{
	public class AIShroom : AIMeander
	{
		public AIShroom(Entity parent)
			: base(parent)
		{
			Moves = true;
			Parent.SpeedScalar = 0.67;
			FlipOnTouch = false;
		}
		
		protected override IEnumerable<int> Routine()
		{
			foreach(int n in PowerUp.PopOutOfBlock(Parent)) yield return n;
			// Moves is read only after the pop-out ends, so clearing it just after construction,
			// as Cheese does, leaves the entity standing.
			if(Moves)
			{
				foreach(int n in base.Routine()) yield return n;
			}
		}

		public bool Moves { get; set; }
	}
}
