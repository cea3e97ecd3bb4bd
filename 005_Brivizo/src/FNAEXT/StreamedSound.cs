using System;
using System.IO;
using System.Runtime.InteropServices;
using Brivizo.Audio;

using Microsoft.Xna.Framework.Audio;

namespace Brivizo.FNAEXT
{
    /// <summary>
    /// Music decoded while it plays: libvorbisfile reads the Ogg data in chunks into a
    /// DynamicSoundEffectInstance whenever it runs short (FrameworkDispatcher.Update asks for
    /// them). A looped stream goes back to LoopTo at its end; otherwise CheckEnded stops it once
    /// the last chunk has played.
    /// </summary>
    internal class StreamedSound : IStreamedSound, IDisposable, IFNAInstance
    {
        /// <summary>
        /// 16-bit PCM bytes per chunk, and the chunks kept waiting in the instance.
        /// </summary>
        const int bufferSize = 16384;
        const int queuedBuffers = 3;

        IAudioManager manager;
        double volume = 1;
        AudioState state;
        string file;
        TimeSpan loopTo;
        BinaryData data;

        TimeSpan duration;
        bool isLooped;

        IntPtr vorbisFile;
        DynamicSoundEffectInstance instance;
        bool endOfStream;

        public StreamedSound(string file)
        {
            if (!System.IO.File.Exists(file))
            {
                throw new FileNotFoundException(string.Format("Streamed audio file {0} not found.", file));
            }
            this.file = file;
            this.duration = GetDuration();
        }

        public StreamedSound(BinaryData data)
        {
            this.data = data;
            this.duration = GetDuration();
        }

        IntPtr OpenStream()
        {
            if (StreamFromFile)
            {
                IntPtr ogg;
                Vorbisfile.ov_fopen(file, out ogg);
                return ogg;
            }
            return FNAAudio.OpenVorbisStream(data);
        }

        /// <summary>
        /// Link 0 only, as the dummy measures it. Data that is no Ogg Vorbis fails here, before
        /// any play.
        /// </summary>
        TimeSpan GetDuration()
        {
            IntPtr ogg = OpenStream();
            double seconds = Vorbisfile.ov_time_total(ogg, 0);
            Vorbisfile.ov_clear(ref ogg);
            if (seconds < 0)
            {
                throw new InvalidDataException(string.Format("Streamed audio {0} is not Ogg Vorbis.", StreamFromFile ? file : "data"));
            }
            return TimeSpan.FromSeconds(seconds);
        }

        public void CheckEnded()
        {
            if (state != AudioState.Stopped && endOfStream && instance.PendingBufferCount == 0)
            {
                Stop();
            }
        }

        void CreateStream(bool loop)
        {
            vorbisFile = OpenStream();
            var info = Vorbisfile.ov_info(vorbisFile, 0);
            instance = new DynamicSoundEffectInstance((int)info.rate.ToInt64(), (AudioChannels)info.channels);
            instance.BufferNeeded += OnBufferNeeded;
            endOfStream = false;
            isLooped = loop;
            Volume = volume;
            QueueBuffers();
        }

        void CloseStream()
        {
            if (instance != null)
            {
                instance.BufferNeeded -= OnBufferNeeded;
                instance.Stop();
                instance.Dispose();
                instance = null;
            }
            if (vorbisFile != IntPtr.Zero)
            {
                Vorbisfile.ov_clear(ref vorbisFile);
            }
        }

        void OnBufferNeeded(object sender, EventArgs e)
        {
            QueueBuffers();
        }

        void QueueBuffers()
        {
            while (!endOfStream && instance.PendingBufferCount < queuedBuffers)
            {
                SubmitBuffer();
            }
        }

        /// <summary>
        /// Decodes one chunk of 16-bit signed little-endian PCM. At the end of the data (or on an
        /// error) a looped stream seeks back to LoopTo once; when that gives nothing either, the
        /// stream has ended.
        /// </summary>
        void SubmitBuffer()
        {
            var buffer = new byte[bufferSize];
            var gcHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            var handlePtr = gcHandle.AddrOfPinnedObject();
            int filled = 0;
            bool rewound = false;
            int bitStream;
            while (filled < bufferSize)
            {
                int numBytes = (int)Vorbisfile.ov_read(vorbisFile, handlePtr + filled, bufferSize - filled, 0, 2, 1, out bitStream);
                if (numBytes > 0)
                {
                    filled += numBytes;
                    rewound = false;
                }
                else if (isLooped && !rewound && Vorbisfile.ov_time_seek(vorbisFile, loopTo.TotalSeconds) == 0)
                {
                    rewound = true;
                }
                else
                {
                    endOfStream = true;
                    break;
                }
            }
            gcHandle.Free();
            if (filled > 0)
            {
                instance.SubmitBuffer(buffer, 0, filled);
            }
        }

        #region IStreamedSound

        public void Play(double volume, bool loop = false)
        {
            // Stopping first closes any earlier stream and registration, so playing again
            // restarts from the beginning.
            Stop();
            this.volume = volume;
            CreateStream(loop);
            instance.Play();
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

            if (disposing)
                Stop();

            disposed = true;
        }

        ~StreamedSound()
        {
            Dispose(false);
        }

        #endregion

        #region ISoundInstance

        public void Play()
        {
            Play(1, false);
        }

        public void Stop()
        {
            if (state == AudioState.Stopped)
                return;

            Manager.RemoveInstance(this);

            state = AudioState.Stopped;
            CloseStream();
        }

        public void Pause()
        {
            if (state == AudioState.Stopped || state == AudioState.Paused)
                return;

            instance.Pause();
            state = AudioState.Paused;
        }

        public void Resume()
        {
            if (state == AudioState.Playing || state == AudioState.Stopped)
                return;

            instance.Resume();
            state = AudioState.Playing;
        }

        /// <summary>
        /// The stream plays at this volume × the manager's × the master volume, clamped to 0..1.
        /// </summary>
        public double Volume
        {
            get { return volume; }
            set
            {
                volume = value;
                if (instance != null)
                    instance.Volume = Calc.Clamp((float)(volume * manager.Volume * manager.Context.MasterVolume), 0.0f, 1.0f);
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
        /// True only for the path constructor, since that one leaves data null.
        /// </summary>
        internal bool StreamFromFile { get { return data == null; } }
    }
}
