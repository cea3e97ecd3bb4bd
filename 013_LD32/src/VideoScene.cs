/*
 * Scene that plays one video from the content root. Start runs a sequence: pause 0.67 s, then
 * start playback while opacity fades from 0 to 1 over 0.5 s, then wait for completion and jump to
 * scene 0. Render draws frames, tinted by opacity, only while the player is playing. Any key fades
 * picture and volume out and then leaves.
 */
using System;
using Brivizo;
using Brivizo.Video;
using T = Brivizo.Tweening.Tween;

namespace LD32
{
	public class VideoScene : Scene, ISceneInput
	{
		VideoPlayer player;
		bool started;
		double opacity;

		public VideoScene(Game game, string filename):base(game, 1)
		{
			// The path is resolved against the content root, and the player is created here,
			// before Start schedules playback.
			var fn = Platform.CombinePaths(Content.ContentRoot, filename);

			this.player = new VideoPlayer(game.Container.VideoContext, fn);
		}

		public override void Start(TimeSpan time)
		{
			base.Start(time);

			sequence = Brivizo.Tweening.Tween.Sequence(
				Brivizo.Tweening.Tween.Pause(0.67),
			Brivizo.Tweening.Tween.Double()
			.From(0).To(1).Duration(0.5).OnStart(()=>
				{
					player.Play();
				}).OnTick(v => {
					opacity = v;
				})
				,
			Brivizo.Tweening.Tween.WaitUntil(t => 
				{
					return player.State == VideoState.Complete;
				}).OnFinish(
				() => {
					Game.SkipToScene(0);
				})
				).Start();
		}

		public override void Update(TimeSpan time)
		{
			base.Update(time);
		}

		public override void Render(SpriteBatch batch, TimeSpan time)
		{
			base.Render(batch, time);

			var w = GraphicsDevice.BackbufferWidth;
			var h = GraphicsDevice.BackbufferHeight;

			if(player.State == VideoState.Playing)
			{
				player.DrawCentered(new RectangleF(0, 0, w, h), Color.White * opacity, Color.Black);
			}
		}

		public override void Dispose()
		{
			try
			{
				player.Dispose();
			}
			catch
			{
			}
		}


		#region ISceneInput implementation

		public void Move(Direction direction, PressType type, TimeSpan gameTime)
		{

		}

		public void MouseDown(TimeSpan gameTime)
		{

		}

		public void MouseUp(TimeSpan gameTime)
		{

		}

		public void AnyKey(TimeSpan gameTime)
		{
			// The picture fades from its current opacity while volume fades from 1, both over 0.2
			// s.
			cancel = Brivizo.Tweening.Tween.Parallel(

		T.Double().From(opacity).To(0).Duration(0.2).OnTick(v => {
					opacity = v;
				}),
				
				T.Double().From(1).To(0).Duration(0.2).OnTick(v => {
					player.Volume = v;
				})
			).OnFinish(t => {

				// sequence is null only if Start never ran; otherwise it is cancelled before
				// leaving.
				if(sequence != null)
				{
					sequence.Cancel();
				}

				Game.SkipToScene(0);
			}).Start();
		}

		public void Confirm(TimeSpan gameTime)
		{

		}

		public bool Cancel(TimeSpan gameTime)
		{
			return true;
		}

		public void Help(TimeSpan gameTime)
		{

		}
		#endregion
		Brivizo.Tweening.IBaseTween sequence;
		Brivizo.Tweening.IBaseTween cancel;
	}
}
