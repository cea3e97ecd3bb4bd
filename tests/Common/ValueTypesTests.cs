/*
 * Checks the engine's value types and small helpers: vector and matrix arithmetic, integer and
 * floating rectangles, nullable points, packed and HDR colours, incremental ids, and Calc's
 * modulo, wave, bilinear, centring and integer parsing.
 */
using System;
using System.Linq;
using Xunit;

namespace Brivizo.Tests.Common
{
	public class ValueTypesTests
	{
		[Fact]
		public void RectanglesAndVectorsDoTheGamesArithmetic()
		{
			// (3, 4) - (1, 1) = (2, 3); multiplied by 2 this is (4, 6); divided by 4 it is (1,
			// 1.5).
			var v = (new Vector2(3, 4) - Vector2.One) * 2 / 4;
			Assert.Equal(new Vector2(1, 1.5), v);
			Assert.Equal(5, new Vector2(3, 4).Length());
			Assert.Equal(new Vector2(0.6, 0.8), new Vector2(3, 4).Normalize());
			// Floor rounds toward negative infinity, so -1.5 becomes -2.
			Assert.Equal(new Vector2(-2, 1), Vector2.Floor(new Vector2(-1.5, 1.5)));
			// A quarter turn about Z sends the x axis onto the y axis. The result carries float
			// rounding, hence the six-place comparisons.
			var turned = Vector2.Transform(new Vector2(1, 0), Matrix4.CreateRotationZ((float)(Math.PI / 2)));
			Assert.Equal(0, turned.X, 6);
			Assert.Equal(1, turned.Y, 6);
			Assert.Equal(new Vector3(0, 0, 1), Vector3.Cross(new Vector3(1, 0, 0), new Vector3(0, 1, 0)));

			var area = Rectangle.FromLTRB(2, 3, 4, 5);
			// FromLTRB treats right and bottom as exclusive edges: 2..4 by 3..5 is a 2 by 2 area,
			// enumerated row by row.
			Assert.Equal(new[] { new Point(2, 3), new Point(3, 3), new Point(2, 4), new Point(3, 4) }, area.ToArray());
			Assert.True(area.Contains(new Point(3, 4)));
			Assert.False(area.Contains(4, 3));
			// Only the last argument is 1, so only the height grows, from 2 to 3.
			Assert.Equal(new Rectangle(2, 3, 2, 3), area.Inflate(0, 0, 0, 1));
			RectangleF areaF = area;
			Assert.Equal(new RectangleF(2, 3, 2, 2), areaF);
			// Overlapping areas intersect. Rectangles that only share the edge x = 4, or y = 5 for
			// the integer rectangles, do not.
			Assert.True(areaF.Intersects(new RectangleF(3.5, 4.5, 1, 1)));
			Assert.False(areaF.Intersects(RectangleF.FromLTRB(4, 3, 6, 5)));
			Assert.False(area.Intersects(new Rectangle(2, 5, 2, 2)));
			// The top-left corner counts as inside, while the far corner (4, 4) lies outside.
			Assert.True(areaF.Contains(new Vector2(2, 3)));
			Assert.False(areaF.Contains(4, 4));
		}

		[Fact]
		public void PointsCompareByValueAndMayBeNull()
		{
			// Point can be null and compares by value: == matches equal coordinates and handles
			// null on either side.
			Point none = null;
			Assert.True(none == null);
			Assert.False(new Point(1, 4) == none);
			Assert.True(new Point(1, 4) == new Point(1, 4));
			Assert.Contains(new Point(2, 2), new[] { new Point(1, 1), new Point(2, 2) }.ToList());
		}

		[Fact]
		public void ColoursConvertToCornersAndVectors()
		{
			// A single colour converts to HdrColors with that colour in every corner, index 3
			// included.
			HdrColors fromColor = Color.Red;
			Assert.Equal((HdrColor)Color.Red, fromColor[3]);
			// The third packed value, expected to be Blue, becomes BottomLeft.
			HdrColors fromCorners = new Colors(0xFF0000FFu, 0xFF00FF00u, 0xFFFF0000u, 0u);
			Assert.Equal((HdrColor)Color.Blue, fromCorners.BottomLeft);
			Assert.Equal(new Colors(Color.Red.Packed), new Colors(unchecked((int)0xFFFF0000), 0, 0, 0, true)[0]);
			var half = new Colors(new Color(255, 255, 255, 128).Packed);
			// Premultiply scales each channel by alpha: 255 × 128 / 255 = 128.
			half.Premultiply();
			Assert.Equal(new Color(128, 128, 128, 128), half[2]);
			// The HDR form does the same in doubles: 1.0 × 0.5 = 0.5 and 0.5 × 0.5 = 0.25.
			Assert.Equal(new HdrColor(0.5, 0.25, 0, 0.5), new HdrColor(1.0, 0.5, 0, 0.5).Premultiply());
			var v = new Color(255, 0, 51, 255).ToVector4();
			// Bytes map onto 0..1 by dividing by 255, so 51 becomes 0.2.
			Assert.Equal(new[] { 1, 0, 0.2, 1 }, new[] { v.X, v.Y, v.Z, v.W });
			// With the flag set, an amount of 2 gives the end colour, not an overshoot past it.
			Assert.Equal(Color.White, Color.Lerp(Color.Black, Color.White, 2, true));
			Assert.Equal(Color.Green, Color.OfficeGreen);
		}

		[Fact]
		public void IdsCountUpFromOne()
		{
			// A new generator starts at 1, so no generated id equals default(IncrementalID).
			var ids = new IDGenerator();
			Assert.Equal("1", ids.GetID().ToString());
			Assert.Equal(new IncrementalID(2), ids.GetID());
			Assert.NotEqual(default(IncrementalID), new IDGenerator().GetID());
		}

		[Fact]
		public void CalcModWaveBlendAndCentre()
		{
			// Mod always gives a result in 0..3 for divisor 4, so -1 maps to 3 where % would give
			// -1.
			Assert.Equal(3, Calc.Mod(-1, 4));
			Assert.Equal(1, Calc.Mod(9, 4));
			Assert.Equal(0.5, Calc.Wave(0), 6);
			Assert.Equal(1, Calc.Wave(TimeSpan.FromSeconds(0.5), Math.PI), 6);
			var corners = new double[,] { { 0, 1 }, { 2, 3 } };
			// Bilinear indexes corners as [x, y]: at (1, 0) it returns corners[1, 0] = 2, and at
			// the centre it averages 0, 1, 2 and 3 to 1.5.
			Assert.Equal(2, Calc.Bilinear(new Vector2(1, 0), corners));
			Assert.Equal(1.5, Calc.Bilinear(new Vector2(0.5, 0.5), corners));
			// Centring 7 in 10 leaves 3, which splits as 1.5 on each side; CenterLeftTop gives 1
			// instead.
			Assert.Equal(1.5, Calc.Center(10, 7));
			Assert.Equal(1, Calc.Center(10, 7, CenterOptions.CenterLeftTop));
			int value;
			Assert.True(Calc.TryParseInt("-42", out value));
			Assert.Equal(-42, value);
			// Only whole numbers parse, so "4.2" fails. ParseInt throws FormatException in the
			// cases where TryParseInt returns false.
			Assert.False(Calc.TryParseInt("4.2", out value));
			Assert.Throws<FormatException>(() => Calc.ParseInt("x"));
		}
	}
}
