/*
 * Drives the Coroutines library through xUnit facts that call only Resume and check the yielded
 * values and statuses after each call. The facts cover a Coroutine over an iterator, its handling
 * of a thrown error, a CoroutinePool stepping several coroutines together, and Resumable stepping
 * an IResumable's Start sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Coroutines;
using Xunit;

namespace Brivizo.Tests.Common
{
	public class CoroutineTests
	{
		/// <summary>
		/// Yields 1 for each resume while ready() is false, then 0.5 and 0; the loop ends once
		/// alpha drops to -0.5.
		/// </summary>
		static IEnumerable<double> FadeOut(Func<bool> ready)
		{
			while (!ready())
				yield return 1;
			for (var alpha = 0.5; alpha >= 0; alpha -= 0.5)
				yield return alpha;
		}

		[Fact]
		public void CoroutineWaitsThenYieldsItsValues()
		{
			var ready = false;
			var co = Coroutine.Create(FadeOut(() => ready), false);
			Assert.Equal(CoStatus.Suspended, co.Status);
			Assert.Equal(1, co.Resume().ReturnValue);
			Assert.Equal(1, co.Resume(null).ReturnValue);
			ready = true;
			// Array elements are evaluated left to right, so the first Resume gives 0.5 and the
			// second 0.
			Assert.Equal(new[] { 0.5, 0 }, new[] { co.Resume().ReturnValue, co.Resume().ReturnValue });
			Assert.Equal(CoStatus.Suspended, co.Status);
			// This resume runs past the end: the coroutine is expected to report Finished while
			// the returned result carries Dead.
			var last = co.Resume();
			Assert.Equal(CoStatus.Finished, co.Status);
			Assert.Equal(CoStatus.Dead, last.Status);
			// A further resume is expected to give 0, the default of double, rather than throw.
			Assert.Equal(0, co.Resume().ReturnValue);
		}

		static IEnumerable<int> Failing()
		{
			yield return 1;
			throw new InvalidOperationException("broken");
		}

		[Fact]
		public void ErrorsEndTheCoroutineAndRethrowOnlyWhenAsked()
		{
			var quiet = Coroutine.Create(Failing(), false);
			Coroutine failed = null;
			quiet.OnError += c => failed = c;
			quiet.Resume();
			// The second step throws inside Failing. With false passed to Create, the error is
			// expected to be kept in Error and reported through OnError, and the step gives the
			// default 0.
			Assert.Equal(0, quiet.Resume().ReturnValue);
			Assert.Equal(CoStatus.Dead, quiet.Status);
			Assert.Same(quiet, failed);
			Assert.IsType<InvalidOperationException>(quiet.Error);

			var loud = Coroutine.Create(Failing());
			loud.Resume();
			// Created without that argument, the same failure is expected to escape from Resume.
			Assert.Throws<InvalidOperationException>(() => loud.Resume());
			Assert.Equal(CoStatus.Dead, loud.Status);
		}

		[Fact]
		public void PoolResumesLiveCoroutinesAndDropsDeadOnes()
		{
			var pool = new CoroutinePool();
			var steps = new List<int>();
			var shortOne = Coroutine.Create(Enumerable.Range(1, 1).Select(i => { steps.Add(i); return i; }));
			var longOne = Coroutine.Create(Enumerable.Range(10, 3).Select(i => { steps.Add(i); return i; }));
			pool.Add(shortOne);
			pool.Add(longOne);
			pool.ResumeAll();
			pool.ResumeAll();
			longOne.Dispose();
			pool.ResumeAll();
			// Select runs lazily, so each value is recorded when produced: the first pass gives 1
			// and 10, the second 11, and after Dispose nothing more.
			Assert.Equal(new[] { 1, 10, 11 }, steps);
			Assert.Equal(CoStatus.Dead, shortOne.Status);
		}

		class Counter : IResumable
		{
			public int Count;

			public IEnumerable<int> Start()
			{
				while (Count < 3)
					yield return ++Count;
			}
		}

		[Fact]
		public void ResumableStepsItsWorkUntilDone()
		{
			var work = new Resumable<Counter>(new Counter());
			Resumable finished = null;
			work.OnFinish += r => finished = r;
			var steps = 0;
			// Resume is expected to be true while Start yields, counting Count 1, 2 and 3; the
			// fourth call ends the sequence and returns false.
			while (work.Resume())
				steps++;
			Assert.Equal(3, steps);
			Assert.Equal(3, work.Value.Count);
			Assert.True(work.Done);
			Assert.Same(work, finished);
			Assert.False(work.Resume());
		}
	}
}
