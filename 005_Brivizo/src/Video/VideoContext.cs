namespace Brivizo.Video
{
	/// <summary>
	/// What the videos of a game share: their master volume.
	/// </summary>
	public class VideoContext
	{
		public double MasterVolume { get; set; } = 1;
	}
}
