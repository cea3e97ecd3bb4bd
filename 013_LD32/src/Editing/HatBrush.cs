/*
 * Entity brush for hats: SetType stores a variant and CreateEntity builds HatA, HatB, HatC or HatD
 * from it.
 */
using LD32.Entities;

namespace LD32.Editing
{
	public class HatBrush : EntityBrush
	{
		private int type;
		
		public override Entity CreateEntity(LevelScene scene, int x, int y)
		{
			switch (type)
			{
				default: return new HatA(scene, ID.None, x, y);
				case 1: return new HatB(scene, ID.None, x, y);
				case 2: return new HatC(scene, ID.None, x, y);
				case 3: return new HatD(scene, ID.None, x, y);
			}
		}
		
		public void SetType(int t)
		{
			// A negative t leaves a negative remainder, which falls to the default HatA.
			type = t % 4;
		}
		
		public int Type { get { return type; } }
	}
}
