/*
 * Adds each frame's game and real durations to running totals and keeps the latest deltas. Update
 * must be called once per frame for the Elapsed values to describe that frame.
 */
using System;

namespace SuperBernieWorld
{
	public static class Time
	{
		public static TimeSpan Game { get; private set; }
		public static TimeSpan Real { get; private set; }
		public static TimeSpan GameElapsed { get; private set; }
		public static TimeSpan RealElapsed { get; private set; }
		public static void Update(TimeSpan gameElapsed, TimeSpan realElapsed)
		{
			Game += gameElapsed;
			Real += realElapsed;
			GameElapsed = gameElapsed;
			RealElapsed = realElapsed;
		}
	}
}
