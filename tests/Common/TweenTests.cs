/*
 * Drives tweens with a TweenManager whose Update takes the absolute time in seconds, not a delta,
 * and checks values at chosen moments. Tweens are built with chained setters and are attached to a
 * manager either directly or through the Sequence or Parallel that holds them. The facts trace
 * sequences, parallel groups, pausing and resuming, target tweens with separate channels, and
 * cancelling a looping sequence.
 */
using System.Collections.Generic;
using Brivizo.Easing;
using Brivizo.Tweening;
using Xunit;

namespace Brivizo.Tests.Common
{
	public class TweenTests
	{
		/// <summary>
		/// X and Y read and write through Position, so tweening either coordinate rebuilds the
		/// whole vector.
		/// </summary>
		class Sprite : ITweenablePosition, ITweenableScale, ITweenableColor
		{
			public Vector2 Position { get; set; }
			public double X { get { return Position.X; } set { Position = new Vector2(value, Position.Y); } }
			public double Y { get { return Position.Y; } set { Position = new Vector2(Position.X, value); } }
			public Vector2 Scale { get; set; }
			public double ScaleX { get; set; }
			public double ScaleY { get; set; }
			public HdrColor Color { get; set; }
		}

		[Fact]
		public void SequenceRunsEachTweenToItsEndValueWithEasing()
		{
			var clock = new TweenManager();
			double a = -1, b = -1;
			var log = new List<string>();
			// The eased tween runs from 0 to 1 s, the pause from 1 to 1.5 s and the double tween
			// from 1.5 to 3.5 s.
			var sequence = Tween.Sequence(clock,
				Tween.Generic(() => a, v => a = v, Calc.Lerp).From(0).To(10).Duration(1).Ease(QuadraticEase.In),
				Tween.Pause(0.5).OnStart(() => log.Add("pause")),
				Tween.Double().From(1).To(3).Duration(2).OnTick(v => b = v))
				.OnFinish(s => log.Add("done"));
			sequence.Start();
			clock.Update(0.5);
			// Quadratic In at half time gives 10 × 0.5² = 2.5. b is still untouched because its
			// tween has not begun.
			Assert.Equal(2.5, a, 6);
			Assert.Equal(-1, b);
			clock.Update(1.0);
			Assert.Equal(10, a);
			clock.Update(1.5);
			Assert.Equal(new[] { "pause" }, log);
			clock.Update(2.0);
			// At 2.0 s the double tween is 0.5 s into its 2 s, so b = 1 + 2 × 0.25 = 1.5.
			Assert.Equal(1.5, b, 6);
			clock.Update(3.0);
			Assert.Equal(TweenState.Playing, sequence.State);
			clock.Update(4.0);
			Assert.Equal(3, b);
			Assert.Equal(new[] { "pause", "done" }, log);
			// A finished sequence reports Completed, while the Parallel below ends in Stopped and
			// a single tween ends in Finished.
			Assert.Equal(TweenState.Completed, sequence.State);
		}

		[Fact]
		public void ParallelFinishesWithItsLongestTween()
		{
			var clock = new TweenManager();
			var sprite = new Sprite { Position = new Vector2(2, 2), Color = HdrColor.White };
			var scale = 0.0;
			var finished = 0;
			// The target tween lasts 1 s and the scale tween 2 s, so OnFinish fires once, when the
			// longer one ends.
			var parallel = Tween.Parallel(
				Tween.Target(sprite, clock).ToPos(4, 6).ToColor(Color.Black).Duration(1),
				Tween.Generic<double>(v => scale = v, Calc.Lerp, clock).From(1).To(2).Duration(2))
				.OnFinish(p => finished++);
			parallel.Start();
			clock.Update(0.5);
			// Halfway through its 1 s, the position has moved from (2, 2) to (3, 4) on its way to
			// (4, 6). Scale is a quarter of the way through its 2 s, giving 1 + 0.25 = 1.25.
			Assert.Equal(new Vector2(3, 4), sprite.Position);
			Assert.Equal(1.25, scale);
			clock.Update(1.0);
			Assert.Equal((HdrColor)Color.Black, sprite.Color);
			Assert.Equal(0, finished);
			clock.Update(2.0);
			Assert.Equal(1, finished);
			Assert.Equal(2, scale);
			Assert.Equal(TweenState.Stopped, parallel.State);
		}

		[Fact]
		public void ManagerDropsFinishedTweensAndResumesPausedOnes()
		{
			var clock = new TweenManager();
			double value = 0;
			var ticks = 0;
			// Start returns the tween itself, so the chained call can be stored.
			var tween = Tween.Double(clock).From(0).To(4).Duration(4).OnTick(v => { value = v; ticks++; }).Start();
			clock.Update(1);
			tween.Pause();
			clock.Update(3);
			Assert.Equal(1, value);
			// Time spent paused does not count. After resuming, the update at 4 advances the tween
			// by only 1 s past its value of 1, giving 2.
			tween.Resume();
			clock.Update(4);
			Assert.Equal(2, value);
			clock.Update(10);
			Assert.Equal(4, value);
			Assert.Equal(TweenState.Finished, tween.State);
			var counted = ticks;
			// Once finished, the tween is dropped by the manager, so later updates no longer tick
			// it.
			clock.Update(11);
			Assert.Equal(counted, ticks);
		}

		[Fact]
		public void TargetChannelsKeepTheirOwnDurationAndCallbacks()
		{
			var clock = new TweenManager();
			var sprite = new Sprite { ScaleX = 0, ScaleY = 0 };
			var firstDone = false;
			// DurationCurrent, OnFinishCurrent and EaseCurrent apply only to the channel set just
			// before them. ScaleY runs for 1 s, linear, with its own callback; ScaleX runs for 2 s
			// with quadratic easing.
			var tween = Tween.Target(sprite, clock).ToScaleY(1).DurationCurrent(1).OnFinishCurrent(() => firstDone = true)
				.ToScaleX(1).DurationCurrent(2).EaseCurrent(QuadraticEase.In).Start();
			clock.Update(1);
			Assert.True(firstDone);
			Assert.Equal(1, sprite.ScaleY);
			// At 1 s, ScaleX is halfway through its 2 s, eased to 0.5² = 0.25.
			Assert.Equal(0.25, sprite.ScaleX);
			Assert.Equal(TweenState.Playing, tween.State);
			clock.Update(2);
			Assert.Equal(TweenState.Stopped, tween.State);
			Assert.Throws<System.InvalidCastException>(() => Tween.Target(new object()).ToX(1));
		}

		[Fact]
		public void PausesStartOnceAndCancelledTweensDoNotFinish()
		{
			var clock = new TweenManager();
			var starts = 0;
			var finishes = 0;
			// Two updates after the start must still give exactly one start and one finish.
			IBaseTween pause = Tween.Pause(1, clock).OnStart(() => starts++).OnFinish(() => finishes++);
			pause.Start();
			clock.Update(0.5);
			clock.Update(1);
			Assert.Equal(1, starts);
			Assert.Equal(1, finishes);

			var looping = Tween.Sequence(clock, Tween.Pause(1).OnFinish(() => finishes++)).Loop(true).OnFinish(() => finishes += 100);
			looping.Start();
			// Each update from 2 to 5 completes the inner 1 s pause once, adding 4 to the earlier
			// 1. The sequence's own OnFinish, worth 100, never runs while it loops.
			for (var t = 2; t <= 5; t++)
				clock.Update(t);
			Assert.Equal(5, finishes);
			// Cancel stops the loop without running any finish callback, so the count stays at 5.
			looping.Cancel();
			clock.Update(9);
			Assert.Equal(5, finishes);
			Assert.Equal(TweenState.Stopped, looping.State);

			// The predicate receives the seconds since the tween started. Started after the update
			// at 9, it is still waiting at 10 (1 s) and finishes at 11 (2 s).
			var waited = Tween.WaitUntil(seconds => seconds >= 2).ManagedBy(clock).OnFinish(() => finishes++).Start();
			clock.Update(10);
			Assert.Equal(TweenState.Playing, waited.State);
			clock.Update(11);
			Assert.Equal(6, finishes);
		}
	}
}
