/*
 * Checks the numeric helpers: easing curves, histogram bucketing, wrapping byte casts, a seeded
 * random generator, hex colour parsing and invariant number parsing. Each fact builds its own
 * objects and asserts only on their outputs, so the facts share no state and can run in any order.
 */
using System;
using System.Linq;
using Brivizo.Easing;
using Brivizo.Mathematics;
using Xunit;

namespace Brivizo.Tests.Common
{
	public class NumbersTests
	{
		[Fact]
		public void EasingCurvesRunFromZeroToOneInEveryMode()
		{
			IEasing[] curves = { QuadraticEase.In, CubicEase.Out, SineEase.InOut, BackEase.OutIn, ElasticEase.Out,
				BounceEase.In, CircleEase.InOut, ExponentialEase.Out, PowerEase.In };
			foreach (var curve in curves)
			{
				Assert.Equal(0.0, curve.Ease(0), 6);
				Assert.Equal(1.0, curve.Ease(1), 6);
			}
			// At t = 0.5 the expected values match t² for In (0.25) and 1 - (1 - t)² for Out
			// (0.75).
			Assert.Equal(0.25, QuadraticEase.In.Ease(0.5), 6);
			Assert.Equal(0.75, QuadraticEase.Out.Ease(0.5), 6);
			Assert.True(BackEase.In.Ease(0.2) < 0, "Back easing in first pulls below the start");
		}

		[Fact]
		public void HistogramCountsIntoEqualBuckets()
		{
			var histogram = new Histogram(4);
			histogram.FromData(0, 1, 2, 3, 4, 5, 6, 7, 8);
			Assert.Equal(9, histogram.Total);
			Assert.Equal(9, histogram.Buckets.Sum(b => b.Frequency));
			Assert.Equal(0, histogram.Min);
			Assert.Equal(8, histogram.Max);
			// Nine values from 0 to 8 in four buckets give a width of (8 - 0) / 4 = 2. The
			// expected 3 in the first bucket holds 0, 1 and 2, so a value on an inner boundary
			// counts in the lower bucket and the maximum 8 lands in the last bucket.
			Assert.Equal(new[] { 3, 2, 2, 2 }, histogram.Buckets.Select(b => b.Frequency).ToArray());
			// An empty array leaves no range to split into buckets, and FromData throws instead of
			// returning a result.
			Assert.Throws<ArgumentException>(() => histogram.FromData(new double[0]));
		}

		[Fact]
		public void CastsWrapLikeUncheckedConversions()
		{
			// Each cast keeps the low eight bits, as an unchecked C# conversion does: -1 becomes
			// 255, byte 255 read as sbyte becomes -1, and 300 - 256 = 44.
			Assert.Equal(255, Cast.ToByte(-1));
			Assert.Equal(-1, Cast.ToSByte((byte)255));
			Assert.Equal(44, Cast.ToByte(300));
		}

		[Fact]
		public void RngRepeatsItsSequenceForASeed()
		{
			var a = new RNG(1234);
			var b = new RNG(1234);
			// Both generators share the seed 1234, so twenty draws of Next(100) from each must
			// match element for element. A generator seeded with 99 must give a different run.
			var first = Enumerable.Range(0, 20).Select(i => a.Next(100)).ToArray();
			Assert.Equal(first, Enumerable.Range(0, 20).Select(i => b.Next(100)).ToArray());
			Assert.All(first, v => Assert.InRange(v, 0, 99));
			Assert.NotEqual(first, Enumerable.Range(0, 20).Select(i => new RNG(99).Next(100)).ToArray());
			// The upper bound is exclusive, so Next(-5, 5) stays within -5..4. A lower bound above
			// the upper bound throws.
			Assert.InRange(a.Next(-5, 5), -5, 4);
			Assert.Throws<ArgumentOutOfRangeException>(() => a.Next(5, -5));
			// RNG is assignable to System.Random, so code that takes a Random can use it and keep
			// the seeded sequence.
			Random asRandom = a;
			Assert.InRange(asRandom.NextDouble(), 0.0, 1.0);
		}

		[Fact]
		public void ColorsReadAndWriteHex()
		{
			Color color;
			Assert.True(Color.FromHex("#ff8000", "#", out color));
			Assert.Equal(new Color(255, 128, 0, 255), color);
			Assert.Equal("FF8000FF", color.ToRGBAHex());
			Assert.Equal("FF8000", color.ToRGBHex());
			// With the flag set to true, the short form doubles each of the four digits, so "1234"
			// gives 0x11, 0x22, 0x33 and 0x44 for red, green, blue and alpha.
			Assert.Equal(new Color(0x11, 0x22, 0x33, 0x44), Color.FromHex("1234", true));
			// A five-digit string and non-hex digits both make FromHex return false rather than
			// throw.
			Assert.False(Color.FromHex("12345", "#", out color));
			Assert.False(Color.FromHex("#zzzzzz", "#", out color));
		}

		[Fact]
		public void NumbersParseInvariantOrNaN()
		{
			double value;
			Assert.True(Calc.TryParseNumber("1.5e2", out value));
			Assert.Equal(150, value);
			// In invariant parsing the comma is not the decimal point, so "1,5" gives NaN, not 1.5
			// or 15.
			Assert.True(double.IsNaN(Calc.ParseNumber("1,5")));
		}
	}
}
