/*
 * Holds the global score and vote count. Reads are capped at 9999999 and 99, but the stored values
 * are not, so storing 120 votes reads back as 99.
 */
using System;
using System.Linq;

namespace SuperBernieWorld
{
	public static class Score
	{
		private static int value;
		private static int votes;
		
		public static void Reset()
		{
			Score.value = Score.votes = 0;
		}
		
		public static int Value
		{
			get
			{
				return Math.Min(9999999, value);
			}
			set
			{
				Score.value = value;
			}
		}
		
		public static int Votes
		{
			get
			{
				return Math.Min(99, votes);
			}
			set
			{
				Score.votes = value;
			}
		}
	}
}
