/*
 * Decodes a whole Ogg Vorbis source into memory through NVorbis and uploads it to a single OpenAL
 * buffer as 16-bit PCM, so each Play call only creates an instance built on that buffer. Both
 * constructors delegate to Init and dispose the reader afterwards, so the file or stream is no
 * longer read once construction returns. The attached manager is only stored and exposed here.
 */
using System;

using OpenTK;
using OpenTK.Audio.OpenAL;
using NVorbis;
using Brivizo.Audio;
using System.IO;

namespace Brivizo.DotNet.OpenAL
{
    public class BufferedSound : IBufferedSound
    {
        AudioBuffer buffer;
        TimeSpan duration;
        ALFormat format;
        int frequency;

        IAudioManager manager;
        bool disposed;

        public BufferedSound(string filename)
        {
            VorbisReader reader = new VorbisReader(filename);
            Init(reader);
            reader.Dispose();
        }
        public BufferedSound(Stream stream)
        {
            // The false flag keeps the caller's stream open when the reader is disposed, so the
            // caller still owns it.
            VorbisReader reader = new VorbisReader(stream, false);
            Init(reader);
            reader.Dispose();
        }

        protected void Init(VorbisReader reader)
        {
            // All samples are decoded up front; the resulting short array's element count sets the
            // byte size below.
            var data = VorbisHelper.CastBuffer(VorbisHelper.ReadToEnd(reader));

            duration = reader.TotalTime;
            frequency = reader.SampleRate;

            // Only mono and stereo map to an OpenAL format; a six-channel file, for example,
            // throws here before any buffer is created.
            switch (reader.Channels)
            {
                case 1: format = ALFormat.Mono16; break;
                case 2: format = ALFormat.Stereo16; break;
                default: throw new NotImplementedException(String.Format("Unrecognized sound format, {0} channels." , reader.Channels));
            }

            buffer = new AudioBuffer();
            // Two bytes per 16-bit sample: one second of 44,100 Hz stereo gives 88,200 shorts, so
            // 176,400 bytes.
            buffer.SetData<short>(format, data, data.Length * 2, frequency);
        }

        /// <summary>
        /// Each call returns a separate instance built on this sound and already started.
        /// </summary>
        public ISoundInstance Play(double volume, double pitch = 1.0, double pan = 0.0, bool loop = false)
        {
            BufferedSoundInstance instance = new BufferedSoundInstance(this, volume, pitch, loop);

            instance.Play();

            return instance;
        }

        public void AttachToManager(IAudioManager manager)
        {
            this.manager = manager;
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

            disposed = true;
        }

        ~BufferedSound()
        {
            Dispose(false);
        }

        public TimeSpan Duration
        {
            get { return duration; }
        }

        public IAudioManager Manager
        {
            get { return manager; }
        }


        public AudioBuffer Buffer { get { return buffer; } }
    }
}
