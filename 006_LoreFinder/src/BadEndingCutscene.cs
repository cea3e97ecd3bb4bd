/*
 * Fades the screen to black for the bad ending. A tween sequence waits 2.5 seconds, raises alpha
 * from 0 to 1 over 5 seconds while copying it into the game's flash alpha, then pauses 2 seconds;
 * Update does nothing, so the tweens do all the work.
 */
using Brivizo;
using Brivizo.Tweening;
using LoreFinder.Entities;

using Calc = Brivizo.Calc;

namespace LoreFinder
{
    public class BadEndingCutscene : Cutscene
    {
        private double alpha;

        public BadEndingCutscene(GameScene game) : base(game)
        {
            Start();
        }

        public void Start()
        {
            // Finished is set when the fade tween ends, so the cutscene reports done before the
            // trailing 2-second pause runs.
            var seq = Tween.Sequence(
                Game.Tweens,
                Tween.Generic<double>(
                    () => alpha,
                    (v) => alpha = v,
                    Calc.Lerp)
                .From(0).To(1).Delay(2.5).Duration(5)
                .OnTick(
                    (v) => Game.FlashAlpha = alpha)
                .OnStart(() => Game.FlashColor = Color.Black)
                .OnFinish(() => Finished = true),
                Tween.Pause(2)
            );

            seq.OnFinish((t) =>
            {
            });

            seq.Start();
        }

        public override void Update() { }
    }
}
