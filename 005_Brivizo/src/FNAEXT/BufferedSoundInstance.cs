/*
 * Wraps one playback of a buffered sound, creating an FNA SoundEffectInstance only when Play finds
 * none and tracking its own Playing, Paused or Stopped state beside it. Play registers the wrapper
 * with the parent's manager. Stop unregisters it and disposes the engine instance, so the next
 * Play builds a fresh one with the stored pitch, pan, loop and volume. CheckEnded is meant to be
 * polled so that a sound the engine has finished gets stopped and unregistered. Volume is kept
 * unscaled and applied multiplied by the manager and master volumes.
 */
using Brivizo.Audio;
using Brivizo.Util;

using Microsoft.Xna.Framework.Audio;

namespace Brivizo.FNAEXT
{
#region Internal Types

    internal class BufferedSoundInstance : ISoundInstance, IFNAInstance
    {
        private SoundEffectInstance instance;

        BufferedSound parent;

        private double volume;
        private double pitch;
        private double pan;
        private bool loops;

        /// <summary>
        /// Starts Stopped, so Stop and CheckEnded do nothing before the first Play.
        /// </summary>
        private AudioState state = AudioState.Stopped;

        public BufferedSoundInstance(BufferedSound parent, double volume, double pitch, double pan, bool loops)
        {
            this.volume = volume;
            this.pitch = pitch;
            this.pan = pan;
            this.loops = loops;

            this.parent = parent;
        }

        private void CreateInstance()
        {
            if (instance != null)
            {
                instance.Stop();
                instance.Dispose();
            }
            instance = parent.Sound.CreateInstance();
            instance.Pitch = (float)BufferedSound.PitchToFNA(pitch);
            instance.Pan = (float)pan;
            instance.IsLooped = loops;
            // Goes through the property so the manager and master scaling and the clamp apply; the
            // setter skips the engine call when no instance is assigned, so this must come after
            // the assignment above.
            Volume = volume;
        }

        public void Play()
        {
            // Returning while Playing keeps a second Play from registering this wrapper with the
            // manager again.
            if (state == AudioState.Playing)
                return;

            if (instance == null)
                CreateInstance();

            instance.Play();
            parent.Manager.AddInstance(this);
            state = AudioState.Playing;
        }

        public void Stop()
        {
            if (state == AudioState.Stopped)
                return;

            // Unregistering and disposing together means a stopped wrapper holds no engine
            // instance.
            parent.Manager.RemoveInstance(this);
            state = AudioState.Stopped;
            if (instance != null)
            {
                instance.Stop();
                instance.Dispose();
                instance = null;
            }
        }

        public void Pause()
        {
            if (state == AudioState.Stopped || state == AudioState.Paused)
                return;

            if (instance != null)
            {
                instance.Pause();
                // State changes only when an engine instance exists to pause.
                state = AudioState.Paused;
            }
        }

        public void Resume()
        {
            if (state == AudioState.Playing || state == AudioState.Stopped)
                return;

            if (instance != null)
            {
                instance.Resume();
                state = AudioState.Playing;
            }
        }

        /// <summary>
        /// Convienence method for checking ended sounds. Ends & cleans up the sound if it has ended.
        /// </summary>
        public void CheckEnded()
        {
            if (instance != null)
            {
                SoundState s = instance.State;
                // The engine reports Stopped once a non-looping sound finishes while this state
                // still says Playing or Paused, so Stop resyncs, unregisters and disposes.
                if (state != AudioState.Stopped && s == SoundState.Stopped)
                    Stop();
            }
            else
            {
                // Without an engine instance, any non-Stopped state is out of sync and is reset
                // through Stop.
                if (state != AudioState.Stopped)
                    Stop();
            }
        }

        public double Volume
        {
            get
            {
                return volume;
            }
            set
            {
                volume = value;
                // With volume 0.8, manager volume 0.5 and master volume 1.0, the engine gets 0.4;
                // any product above 1 is clamped to 1.
                if (instance != null)
                    instance.Volume = Calc.Clamp((float)(volume * parent.Manager.Volume * parent.Manager.Context.MasterVolume), 0.0f, 1.0f);
            }
        }

        public AudioState State
        {
            get
            {
                return state;
            }
        }
    }
#endregion
}
