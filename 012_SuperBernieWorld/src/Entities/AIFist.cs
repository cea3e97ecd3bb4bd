/*
 * Drives a fist power-up by replaying the shared pop-out-of-block routine, passing on each value
 * it yields and stopping when that routine ends.
 */
using System.Collections.Generic;

namespace SuperBernieWorld.Entities
{
	public class AIFist : BaseAI
	{
		public AIFist(Entity parent)
			: base(parent)
		{
		}
		
		protected override IEnumerable<int> Routine()
		{
			foreach (int i in PowerUp.PopOutOfBlock(Parent))
				yield return i;
		}
	}
}
