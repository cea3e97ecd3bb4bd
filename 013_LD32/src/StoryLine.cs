using System;
using Brivizo;

namespace LD32
{
	/// <summary>
	/// One line of an intermission's text: its size as drawn, and how far it has faded in, over
	/// Duration seconds from StartTime.
	/// </summary>
	public class StoryLine
	{
		public string Text { get; set; }
		public Vector2 Size { get; set; }
		public double Opacity { get; set; }
		public TimeSpan StartTime { get; set; }
		public double Duration { get; set; }
	}
}
