/*
 * Plays a one-shot bonk on a tile entity. The tile lifts and drops over 0.2 s, is restored to its
 * starting Y, switches to the Spent animation, and clears Jumping. The constructor cast throws
 * InvalidCastException if the parent is not a TileEntity.
 */
using System.Collections.Generic;
using Brivizo;
using System;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
	public class AITileEntity : BaseAI
	{
		public AITileEntity(Entity parent)
			: base(parent)
		{
			tileEnt = (TileEntity)parent;
		}
		
		protected override IEnumerable<int> Routine()
		{
			var startTime = Time.Game;
			var animLength = TimeSpan.FromSeconds(0.2);
			var startPos = tileEnt.Y;
			
			tileEnt.SetAnim(TileEntity.Animation.Bonked);

			TimeSpan elapsed;
			while((elapsed = Time.Game - startTime) < animLength)
			{
				// A half sine: 0 at the start and end, peaking 0.3 units up at 0.1 s.
				tileEnt.Y = startPos - Math.Sin((elapsed.TotalSeconds / animLength.TotalSeconds) * Math.PI) * 0.3;
				yield return 1;
			}

			tileEnt.Y = startPos;
			tileEnt.SetAnim(TileEntity.Animation.Spent);

			tileEnt.Jumping = false;
		}

		private TileEntity tileEnt;
	}
}
