namespace Brivizo.Audio
{
	/// <summary>
	/// The audio of a game: its managers and the master volume that scales all of them.
	/// </summary>
	public interface IAudioContext
	{
		double MasterVolume { get; set; }
		void AddManager(AudioManager manager);
		void RemoveManager(AudioManager manager);
	}
}
