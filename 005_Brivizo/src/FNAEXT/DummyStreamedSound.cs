/*
 * Stands in for a streamed sound and produces no audio itself. It opens the Ogg Vorbis source,
 * either a file path or BinaryData, only to read its total length, and tracks playback time with a
 * Stopwatch. Play stops any earlier run, rereads the duration, starts the timer and registers the
 * object with its audio manager; Stop unregisters it. CheckEnded stops the sound once elapsed time
 * reaches the duration, unless it loops. AttachToManager must be called before Play or Stop, since
 * both use Manager.
 */
using System;
using System.IO;
using Brivizo.Audio;

using Microsoft.Xna.Framework.Media;
using System.Diagnostics;

namespace Brivizo.FNAEXT
{
    internal class DummyStreamedSound : IStreamedSound, IDisposable, IFNAInstance
    {
        IAudioManager manager;
        double volume = 1;
        AudioState state;
        string file;
        TimeSpan loopTo;
        BinaryData data;

        TimeSpan duration;
        Stopwatch timer;
        bool isLooped;

        public DummyStreamedSound(string file)
        {
            // The file constructor fails early if the path does not exist; the BinaryData
            // constructor has no such check.
            if (!System.IO.File.Exists(file))
            {
                throw new FileNotFoundException(string.Format("Streamed audio file {0} not found.", file));
            }
            this.file = file;
            this.duration = GetDuration(file);
            this.timer = new Stopwatch();
        }

        public DummyStreamedSound(BinaryData data)
        {
            this.data = data;
            this.duration = GetDuration(data);
            this.timer = new Stopwatch();
        }

        /// <summary>
        /// Opens the file with vorbisfile only to read ov_time_total in seconds for the first
        /// logical bitstream (index 0). It then clears the handle if one was opened.
        /// </summary>
        TimeSpan GetDuration(string file)
        {
            IntPtr ogg;
            Vorbisfile.ov_fopen(file, out ogg);
            TimeSpan tTimeSpan = TimeSpan.FromSeconds(Vorbisfile.ov_time_total(ogg, 0));
            if (ogg != IntPtr.Zero)
            {
                Vorbisfile.ov_clear(ref ogg);
            }
            return tTimeSpan;
        }

        TimeSpan GetDuration(BinaryData data)
        {
            IntPtr ogg = FNAAudio.OpenVorbisStream(data);
            TimeSpan tTimeSpan = TimeSpan.FromSeconds(Vorbisfile.ov_time_total(ogg, 0));
            if (ogg != IntPtr.Zero)
            {
                Vorbisfile.ov_clear(ref ogg);
            }
            return tTimeSpan;
        }

        /// <summary>
        /// Looping sounds never end here. A paused timer stops advancing, so paused time does not
        /// count toward the duration.
        /// </summary>
        public void CheckEnded()
        {
            if (isLooped) return;
            if (this.state != AudioState.Stopped && timer.Elapsed >= duration)
            {
                Stop();
            }
        }

        void CreateStream(bool loop)
        {
            timer.Reset();
            if (StreamFromFile)
            {
                duration = GetDuration(file);
            }
            else
            {
                duration = GetDuration(data);
            }
            isLooped = loop;
            Volume = volume;
        }

        #region IStreamedSound

        public void Play(double volume, bool loop = false)
        {
            // Stopping first resets any earlier playback and removes it from the manager, so a
            // repeated Play restarts from zero instead of registering twice.
            Stop();
            CreateStream(loop);
            timer.Start();
            Manager.AddInstance(this);
            state = AudioState.Playing;
        }

        public void AttachToManager(IAudioManager manager)
        {
            this.manager = manager;
        }

        public TimeSpan Duration
        {
            get { return duration; }
        }

        public IAudioManager Manager { get { return manager; } }

        #endregion

        #region IDisposable

        private bool disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            disposed = true;
        }

        ~DummyStreamedSound()
        {
            Dispose(false);
        }

        #endregion

        #region ISoundInstance

        /// <summary>
        /// Plays at volume 1 without looping.
        /// </summary>
        public void Play()
        {
            Play(1, false);
        }

        public void Stop()
        {
            if (state == AudioState.Stopped)
                return;

            // Because an already stopped sound returns early above, the instance is never removed
            // from the manager twice.
            Manager.RemoveInstance(this);

            state = AudioState.Stopped;
            timer.Reset();
        }

        public void Pause()
        {
            if (state == AudioState.Stopped || state == AudioState.Paused)
                return;

            timer.Stop();
            state = AudioState.Paused;
        }

        public void Resume()
        {
            // Only a paused sound resumes; the timer continues from where Pause stopped it.
            if (state == AudioState.Playing || state == AudioState.Stopped)
                return;

            timer.Start();
            state = AudioState.Playing;
        }

        public double Volume
        {
            get { return volume; }
            set
            {
                volume = value;
            }
        }

        public AudioState State
        {
            get { return state; }
        }

        #endregion


        public TimeSpan LoopTo
        {
            get
            {
                return loopTo;
            }
            set
            {
                loopTo = value;
            }
        }

        /// <summary>
        /// Without BinaryData, the path given to the constructor is the source.
        /// </summary>
        internal bool StreamFromFile { get { return data == null; } }
    }
}
