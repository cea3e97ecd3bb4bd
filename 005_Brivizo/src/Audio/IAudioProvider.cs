using System.Collections.Generic;

namespace Brivizo.Audio
{
	/// <summary>
	/// The platform's audio back end: decodes sound files and keeps their playback going.
	/// </summary>
	public interface IAudioProvider
	{
		HashSet<string> DefaultAvailableAudioFormats { get; }

		void CreateContext();

		/// <summary>
		/// The extension, with its dot, that sound names get before they are loaded; null when
		/// none of the formats can be played.
		/// </summary>
		string SetAudioExtension(HashSet<string> availableAudioFormats);

		/// <summary>
		/// Called once a frame, before CheckEnded.
		/// </summary>
		void Update();

		/// <summary>
		/// Stops the instances of the context's managers that have played to their end.
		/// </summary>
		void CheckEnded(AudioContext context);

		IBufferedSound LoadSound(string file);
		IStreamedSound LoadMusic(string file);
		Sound LoadSound(AudioManager manager, BinaryData data, string mimeType);
		Music LoadMusic(AudioManager manager, BinaryData data, string mimeType);
	}
}
