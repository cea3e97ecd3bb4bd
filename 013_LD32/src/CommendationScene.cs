/*
 * A level scene that calls Finish(true, false) as soon as the player moves, instead of continuing
 * the level.
 */
using Brivizo;

namespace LD32
{
    public class CommendationScene : LevelScene
    {
        public CommendationScene(string name, Game game, Hud hud, int scale = 2, bool playMusic = true)
            : base(name, game, hud, scale, playMusic)
        { }

        public override void PlayerMoved()
        {
            Finish(true, false);
        }
    }
}
