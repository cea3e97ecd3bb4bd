/*
 * Plays real Ogg files through the FNA audio back end and checks instance states, manager
 * bookkeeping and the mixed volume. Every context is created after AudioContext.Initialize. An
 * AudioManager holds the instances started from sounds attached to it and drops each one when it
 * stops. context.Update is what notices that playback has run out, so timing checks sleep past the
 * 0.2 s clip and then update. Volumes are read from each instance's private field to see what
 * reached the back end.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Brivizo.Audio;
using Brivizo.FNAEXT;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Brivizo.Tests.Engine
{
	/// <summary>
	/// Through the FNA back end. tone.ogg is 0.2 s of stereo at 8000 Hz, tone3ch.ogg has three
	/// channels.
	/// </summary>
	public class AudioTests
	{
		/// <summary>
		/// The Data folder beside the test assembly.
		/// </summary>
		static readonly string data = Path.Combine(Path.GetDirectoryName(typeof(AudioTests).Assembly.Location), "Data");
		static readonly string tone = Path.Combine(data, "tone.ogg");

		/// <summary>
		/// Every fact calls Initialize before creating a context, so repeated calls must be
		/// accepted.
		/// </summary>
		static AudioContext NewContext()
		{
			AudioContext.Initialize();
			return new AudioContext();
		}

		/// <summary>
		/// The volume the stand-in plays at: what the back end handed down after mixing.
		/// </summary>
		static float Output(ISoundInstance instance)
		{
			// The field is private, so it is reached by reflection and cast to FNA's
			// SoundEffectInstance to read its Volume.
			var field = instance.GetType().GetField("instance", BindingFlags.NonPublic | BindingFlags.Instance);
			return ((SoundEffectInstance)field.GetValue(instance)).Volume;
		}

		[Fact]
		public void OggSoundPlaysStopsAndEndsThroughItsManager()
		{
			var context = NewContext();
			Assert.Equal(".ogg", AudioContext.AudioExtension);
			var manager = new AudioManager(context);
			var buffered = AudioContext.PlatformAudio.LoadSound(tone);
			Assert.InRange(buffered.Duration.TotalSeconds, 0.199, 0.201);
			var sound = new Sound(buffered);
			sound.AttachToManager(manager);

			// A played instance joins its manager at once and leaves it on Stop.
			var instance = sound.Play(1, 1.5, 0);
			Assert.Equal(AudioState.Playing, instance.State);
			Assert.Same(instance, manager.Single());
			instance.Stop();
			Assert.Equal(AudioState.Stopped, instance.State);
			Assert.Empty(manager);

			instance = sound.Play(1);
			context.Update();
			Assert.Equal(AudioState.Playing, instance.State);
			// Sleeping 300 ms outlasts the 0.2 s clip, and only the next Update notices the end
			// and removes the instance.
			Thread.Sleep(300);
			context.Update();
			Assert.Equal(AudioState.Stopped, instance.State);
			Assert.Empty(manager);
		}

		[Fact]
		public void MusicStreamsFromMemoryToItsEndOrLoops()
		{
			var context = NewContext();
			// The second argument is the channel count, 32 here.
			var manager = new AudioManager(context, 32);
			// The music streams from bytes in memory, identified by a MIME type, rather than from
			// a path.
			var music = AudioContext.LoadMusic(manager, new BinaryData(System.IO.File.ReadAllBytes(tone)), "audio/ogg");

			music.Play(1, false);
			Assert.Equal(AudioState.Playing, manager.Single().State);
			Assert.InRange(((IStreamedSound)manager.Single()).Duration.TotalSeconds, 0.199, 0.201);
			Thread.Sleep(300);
			context.Update();
			Assert.Empty(manager);

			// With looping on, the stream is still playing after the clip's length has passed.
			music.Play(1, true);
			var stream = manager.Single();
			Thread.Sleep(300);
			context.Update();
			Assert.Equal(AudioState.Playing, stream.State);
			// StopAllInstances stops the stream and empties the manager at once, without needing
			// an Update.
			manager.StopAllInstances();
			Assert.Equal(AudioState.Stopped, stream.State);
			Assert.Empty(manager);

			var sound = AudioContext.LoadSound(manager, new BinaryData(System.IO.File.ReadAllBytes(tone)), "audio/ogg");
			Assert.Equal(AudioState.Playing, sound.Play(1).State);
		}

		[Fact]
		public void VolumeIsInstanceTimesManagerTimesMasterAndFollowsChanges()
		{
			var context = NewContext();
			// The output is instance × manager × master: 0.5 × 0.5 × 0.8 = 0.2 for the sound and 1
			// × 0.5 × 0.8 = 0.4 for the music.
			var manager = new AudioManager(context) { Volume = 0.5 };
			context.MasterVolume = 0.8;
			var sound = new Sound(AudioContext.PlatformAudio.LoadSound(tone));
			sound.AttachToManager(manager);
			var music = new Music(AudioContext.PlatformAudio.LoadMusic(tone));
			music.AttachToManager(manager);

			var instance = sound.Play(0.5);
			music.Play(1, true);
			var stream = manager.Last();
			Assert.Equal(0.2f, Output(instance), 5);
			Assert.Equal(0.4f, Output(stream), 5);
			// Changes reach instances that are already playing: a manager volume of 1 gives 0.5 ×
			// 1 × 0.8 = 0.4, and a master of 0.25 gives the music 1 × 1 × 0.25.
			manager.Volume = 1;
			Assert.Equal(0.4f, Output(instance), 5);
			context.MasterVolume = 0.25;
			Assert.Equal(0.25f, Output(stream), 5);
			// A master of 4 would give an output of 4, which is clamped to 1, while the instance's
			// own Volume stays 1.
			context.MasterVolume = 4;
			Assert.Equal(1f, Output(stream), 5);
			Assert.Equal(1, stream.Volume);
			// Disposing the manager removes every instance from both the manager and the context.
			manager.Dispose();
			Assert.Empty(manager);
			Assert.Empty(context);
		}

		[Fact]
		public void ManagerStopsTheOldestPastItsChannelsAndStatesChangeOnlyInOrder()
		{
			var context = NewContext();
			// With two channels, the third Play stops the oldest instance to make room.
			var manager = new AudioManager(context, 2);
			var sound = new Sound(AudioContext.PlatformAudio.LoadSound(tone));
			sound.AttachToManager(manager);

			var first = sound.Play(1, 1, 0, true);
			var second = sound.Play(1);
			var third = sound.Play(1, 1, 0, true);
			Assert.Equal(AudioState.Stopped, first.State);
			Assert.Equal(new[] { second, third }, manager.ToArray());

			second.Resume();
			Assert.Equal(AudioState.Playing, second.State);
			// Pausing twice leaves the instance Paused, and it stays Paused past the clip's length
			// and an Update.
			second.Pause();
			second.Pause();
			Thread.Sleep(300);
			context.Update();
			Assert.Equal(AudioState.Paused, second.State);
			second.Resume();
			Thread.Sleep(300);
			context.Update();
			Assert.Equal(AudioState.Stopped, second.State);
			Assert.Equal(AudioState.Playing, third.State);
			// Resume on the stopped first instance leaves it Stopped.
			first.Resume();
			Assert.Equal(AudioState.Stopped, first.State);
			manager.StopAllInstances();
			Assert.Empty(manager);
		}

		[Fact]
		public void WithoutHardwareADummyTimesTheSound()
		{
			var context = NewContext();
			var manager = new AudioManager(context);
			// DummySound only times the given 0.1 s, so the instance stops at the first Update
			// after that time has passed.
			var sound = new Sound(new DummySound(TimeSpan.FromSeconds(0.1)));
			sound.AttachToManager(manager);

			var instance = sound.Play(1);
			context.Update();
			Assert.Equal(AudioState.Playing, instance.State);
			Thread.Sleep(200);
			context.Update();
			Assert.Equal(AudioState.Stopped, instance.State);
			Assert.Empty(manager);
		}

		[Fact]
		public void LoadsFailOnMissingOrUnplayableFiles()
		{
			var context = NewContext();
			var manager = new AudioManager(context);
			var junk = new BinaryData(new byte[256]);
			// Junk data fails with different exception types for a sound and for music, and a
			// three-channel file is refused as a sound.
			Assert.Throws<InvalidDataException>(() => AudioContext.PlatformAudio.LoadSound(Path.Combine(data, "tone3ch.ogg")));
			Assert.Throws<InvalidOperationException>(() => AudioContext.LoadSound(manager, junk, "audio/ogg"));
			Assert.Throws<InvalidDataException>(() => AudioContext.LoadMusic(manager, junk, "audio/ogg"));
			Assert.Throws<FileNotFoundException>(() => AudioContext.PlatformAudio.LoadMusic(Path.Combine(data, "none.ogg")));
		}
	}
}
