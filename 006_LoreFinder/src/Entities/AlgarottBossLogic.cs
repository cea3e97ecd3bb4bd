/*
 * Helpers move the boss between phases. AlgLeapOut plays leapdown and tweens it from (22, 10) to
 * (13, 10) over 0.7 seconds, then AlgLand plays land, queues stand and marks it Landed. AlgLeapIn
 * queues leapup and tweens it to x 3 at its current Y after a 0.2 second delay, then calls
 * EnterPortal, which only logs. leapTween holds the most recently started leap. BossPresenceLogic
 * shows hidden entities, opens doors and sets Finished once the boss is gone or at 0 HP. Update
 * does nothing.
 */
using System;
using LoreFinder.Physics;
using LoreFinder.Lights;
using Brivizo;
using LoreFinder.Graphics;
using LoreFinder.Entities;
using LoreFinderInterface;
using Brivizo.Tweening;
using Brivizo.Easing;
using LoreFinder.Maps;
using LoreFinder.Graphics.Enums;
using LoreFinder.Graphics.Pixel;
using LoreFinder.Control;

namespace LoreFinder.Entities
{
    public class AlgarottBossLogic : BossLogic
    {
        int castCount = int.MaxValue;
        bool bossStarted;
        TimeSpan stateStartTime;

        Tween leapTween;

        public AlgarottBossLogic (GameScene game) : base(game)   
        {
			// Records the game time when this logic is constructed.
			stateStartTime = LoreFinderInterface.Time.Game;
			System.Console.WriteLine ("boss logic found");
        }

		public override void Update ()
		{
			
		}

        public void AlgLand (Algarott alg)
        {
            alg.SetAlgAnimation ("land");
            alg.Animator.QueueAnimation ("stand");
            alg.AlgState = Algarott.AlgarottState.Landed;
        }

        public void EnterPortal (Algarott alg)
        {
			System.Console.WriteLine ("enter portal");
        }

		public void AlgLeapIn(Algarott alg)
		{

			alg.ChangeAlgState (Algarott.AlgarottState.LeaptingIN);
			alg.Animator.QueueAnimation ("leapup");
			leapTween = Tween.Target (alg, Core.RenderTweens)
					.FromPos (alg.Position)
					.ToPos (new Vector2 (3, alg.Position.Y))
					.Duration (.7)
					.Delay (.2)
					.OnFinishCurrent (() => 
					{ 
						EnterPortal(alg); 
					})
					.Start ();
		}
		public void AlgEmerge(Algarott alg)
		{
		}

        public void AlgLeapOut (Algarott alg)
        {
            alg.SetAlgAnimation ("leapdown");
            alg.ChangeAlgState (Algarott.AlgarottState.LeapingOUT);

			leapTween = Tween.Target (alg, Core.RenderTweens)
				.FromPos (new Vector2 (22, 10))
				.ToPos (new Vector2 (13, 10))
				.Duration (.7)
				.OnFinishCurrent (() =>
				{
					AlgLand(alg);
				})
				.Start ();
        }
        
		/// <summary>
		/// The loop does not stop at a match, so this returns the last Algarott in the entity list,
		/// or null if there is none.
		/// </summary>
		private Algarott GetAlgarott()
		{
			Algarott alg = null;
			foreach (Entity e in this.Map.Entities) 
			{
				if (e as Algarott != null) 
				{
					alg = e as Algarott;
				}
			}
			return alg;
		}
		
		private void BossPresenceLogic(Algarott boss)
		{
			// Only an HP of exactly 0 counts as defeated here, along with a missing boss.
			if (boss == null || boss.HP == 0)
			{
				foreach (Entity e in this.Map.Entities)
				{
					if (e.Invisible) 
					{
						e.Invisible = false;
					}
					var door = e as Door;
					if (door != null)
					{
						door.Open(true);
					}
				}
				Finished = true;
			}
		}

        private static RNG random = new RNG();
    }
}
