/*
 * Plays an Ogg file or stream by streaming it through one OggStream instead of decoding it whole,
 * and registers itself with its attached manager while it plays. A single static OggStreamer,
 * created when the type is first used, is shared by every instance. Play adds the sound to the
 * manager; the stream's end event only sets a flag, and CheckEnded later removes the sound and
 * clears that flag. Output volume is the sound's own level times the manager's volume and the
 * context's master volume, so AttachToManager must be called before Play or the Volume setter.
 */
using System;

using Brivizo.Audio;
using OpenTK.Audio.OpenAL;
using System.IO;

using NVorbis;
using NVorbis.OpenTKSupport;

namespace Brivizo.DotNet.OpenAL
{
    public class StreamedSound : IStreamedSound
    {
        public static OggStreamer Streamer { get { return streamer; } }
        static OggStreamer streamer;
        static StreamedSound()
        {
            // One streamer for the whole process, created before the first StreamedSound is
            // constructed.
            streamer = new OggStreamer(44100, 10.0f, true);
        }

        IAudioManager manager;
        OggStream stream;
        /// <summary>
        /// Marked volatile so a write from the end event handler is seen by code calling Play and
        /// CheckEnded.
        /// </summary>
        volatile bool ended = false;
        bool disposed = false;

        public StreamedSound(String filename)
        {
            stream = new OggStream(filename, 3);
            stream.OnEnd +=new OggStreamEndDelegate(stream_OnEnd);
            stream.Prepare();
        }

        public StreamedSound(Stream source)
        {
            stream = new OggStream(source, 3);
            stream.OnEnd += new OggStreamEndDelegate(stream_OnEnd);
            stream.Prepare();
        }

        /// <summary>
        /// Only sets the flag; removal from the manager waits for CheckEnded.
        /// </summary>
        void stream_OnEnd(OggStream stream)
        {
            ended = true;
        }


        double volume = 1.0;
        public double Volume
        {
            get { return volume; }
            set
            {
                // Only the stored level is clamped: 1.5 becomes 1, and with manager volume 0.5 and
                // master volume 0.8 the stream receives 0.4.
                volume = Calc.Clamp(value, 0, 1);                
                stream.Volume = (float)(volume * manager.Volume * manager.Context.MasterVolume);
            }
        }

        public AudioState State
        {
            get
            {
                // A null stream reads as stopped, and any OpenAL state other than the three below,
                // such as Initial, also maps to Stopped.
                var state = stream != null ? stream.State : ALSourceState.Stopped;
                
                switch (state)
                {
                    case ALSourceState.Stopped: return AudioState.Stopped;
                    case ALSourceState.Paused: return AudioState.Paused;
                    case ALSourceState.Playing: return AudioState.Playing;
                }
                return AudioState.Stopped;
            }
        }

        public void Play(double volume,bool loop = false)
        {
            // While an end is pending and CheckEnded has not yet run, Play is ignored.
            if (ended)
                return;

            if (stream != null)
            {
                // The level passed here is stored and applied as given, without the clamp the
                // Volume setter uses.
                this.volume = volume;

                // Stopping a playing or paused stream first makes Play restart it; Stop also runs
                // CheckEnded.
                if (State != AudioState.Stopped)
                    Stop();

                stream.IsLooped = loop;
                stream.Volume = (float)(volume * manager.Volume * manager.Context.MasterVolume);
                stream.Play();

                // Added on every successful Play; removal happens only through CheckEnded after
                // the end event has fired.
                manager.AddInstance(this);
            }
        }
        public void Play() { Play(1.0); }
        public void Stop()
        {
            if (stream != null)
            {
                if (State == AudioState.Stopped)
                    return;

                stream.Stop();
                // If the stream has already signalled its end, this removes the sound from the
                // manager now.
                CheckEnded();
            }
        }

        public void Pause()
        {
            if (stream != null)
            {
                // Pause acts only on a playing stream.
                if (State == AudioState.Stopped || State == AudioState.Paused)
                    return;

                stream.Pause();
            }
        }
        public void Resume()
        {
            if (stream != null)
            {
                // Resume acts only on a paused stream.
                if (State == AudioState.Playing || State == AudioState.Stopped)
                    return;

                stream.Resume();
            }
        }

        public TimeSpan Duration
        {
            get
            {
                if (stream == null)
                    return TimeSpan.Zero;

                return stream.Duration;
            }
        }

        public IAudioManager Manager
        {
            get { return manager; }
        }

        public void AttachToManager(IAudioManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Removes the sound from the manager at most once per end event, then clears the flag so
        /// Play works again.
        /// </summary>
        public void CheckEnded()
        {
            if (ended)
            {
                manager.RemoveInstance(this);
                ended = false;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // The stream is stopped and disposed only on explicit disposal, not from the
            // finalizer; an InvalidOperationException from disposing it is swallowed.
            if (disposing)
                if (stream != null)
                {
                    stream.Stop();
                    try
                    {
                        stream.Dispose();
                    }
                    catch (InvalidOperationException)
                    {

                    }
                }
            
            disposed = true;
        }

        ~StreamedSound()
        {
            Dispose(false);
        }
    }
}
