namespace Brivizo.Audio
{
	/// <summary>
	/// Where a sound instance stands: a stopped instance starts from the beginning when played.
	/// </summary>
	public enum AudioState
	{
		Stopped,
		Paused,
		Playing
	}
}
