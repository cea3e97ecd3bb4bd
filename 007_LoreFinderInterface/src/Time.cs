using System;

namespace LoreFinderInterface
{
	public static class Time
	{
		public static TimeSpan Game { get; private set; }
		public static TimeSpan Real { get; private set; }
		public static TimeSpan GameElapsed { get; private set; }
		public static TimeSpan RealElapsed { get; private set; }



		/// <summary>
		/// Call once per frame; totals accumulate from zero, while the elapsed values hold only the
		/// latest frame.
		/// </summary>
		public static void Update(TimeSpan gameElapsed, TimeSpan realElapsed)
		{
			Game += gameElapsed;
			Real += realElapsed;

			GameElapsed = gameElapsed;
			RealElapsed = realElapsed;
		}

		/// <summary>
		/// Call once per frame with the totals since the start and the last frame's elapsed times.
		/// </summary>
		public static void Update(TimeSpan game, TimeSpan real, TimeSpan gameElapsed, TimeSpan realElapsed)
		{
			Game = game;
			Real = real;

			GameElapsed = gameElapsed;
			RealElapsed = realElapsed;
		}
	}
}
