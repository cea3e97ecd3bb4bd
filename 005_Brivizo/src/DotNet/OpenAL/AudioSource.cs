/*
 * Wraps one OpenAL source handle and mirrors its gain, pitch and looping in fields so they can be
 * read back without querying OpenAL. Each setter stores the value and pushes it to the source at
 * once. SetDefaultValues replays the stored fields after creation, so a new source starts at gain
 * 1, pitch 1 and not looping. Playback methods check the source's current state first, and
 * disposal deletes the handle once.
 */
using System;

using OpenTK;
using OpenTK.Audio.OpenAL;

namespace Brivizo.DotNet.OpenAL
{
    public class AudioSource : IDisposable
    {
        public int ID { get { return id; } }

        int id;

        double gain = 1.0;
        double pitch = 1.0;
        bool loops = false;

        bool disposed = false;

        public AudioSource()
        {
            id = AL.GenSource();
            SetDefaultValues();
        }

        public AudioSource(AudioBuffer buffer)
        {
            id = AL.GenSource();
            
            BindBuffer(buffer);

            SetDefaultValues();
        }

        protected virtual void SetDefaultValues()
        {
            Gain = gain;
            Loops = loops;
            Pitch = pitch;
        }

        public bool Loops
        {
            get { return loops; }
            set
            {
                loops = value;
                AL.Source(id, ALSourceb.Looping, loops);
            }
        }

        public double Gain
        {
            get { return gain; }
            set
            {
                gain = value;
                AL.Source(id, ALSourcef.Gain, (float)gain);
            }
        }

        public double Pitch
        {
            get { return pitch; }
            set
            {
                pitch = value;
                AL.Source(id, ALSourcef.Pitch, (float)pitch);
            }
        }

        /// <summary>
        /// Queried from OpenAL on every read, so it reflects playback that finished on its own,
        /// which the cached fields cannot show.
        /// </summary>
        public ALSourceState State { get { return AL.GetSourceState(id); } }

        public void BindBuffer(AudioBuffer buffer)
        {
            AL.BindBufferToSource(id, buffer.ID);
        }

        public void Play()
        {
            // Rewinding a playing or paused source first makes Play restart from the beginning
            // rather than continue; State is queried from OpenAL up to twice here.
            if (State == ALSourceState.Playing || State == ALSourceState.Paused)
                AL.SourceRewind(id);

            AL.SourcePlay(id);
        }
        public void Pause()
        {
            // On a source that is not playing, Pause does nothing.
            if (State == ALSourceState.Playing)
                AL.SourcePause(id);
        }
        public void Resume()
        {
            // Only a paused source resumes; a stopped or rewound source needs Play instead.
            if (State == ALSourceState.Paused)
                AL.SourcePlay(id);
        }
        public void Stop()
        {
            // Uses SourceRewind, which returns the source to its initial state at the start of its
            // buffer.
            AL.SourceRewind(id);
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if(disposed)
                return;

            AL.DeleteSource(id);
            disposed = true;
        }

        ~AudioSource()
        {
            Dispose(false);
        }
    }
}
