/*
 * Wraps one OpenAL buffer handle: the constructor generates it, SetData uploads sample data into
 * it, and disposal deletes it once, whether reached through Dispose or the finalizer.
 */
using System;

using OpenTK;
using OpenTK.Audio.OpenAL;

namespace Brivizo.DotNet.OpenAL
{
    public class AudioBuffer : IDisposable
    {
        public int ID { get { return id; } }

        int id;
        bool disposed;

        public AudioBuffer()
        {
            id = AL.GenBuffer();
        }

        /// <summary>
        /// byteSize is a length in bytes, not elements; for an array of shorts it is twice the
        /// array length.
        /// </summary>
        public void SetData<T>(ALFormat format, T[] buffer, int byteSize, int freq)
            where T : struct
        {
            AL.BufferData<T>(id, format, buffer, byteSize, freq);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Guards against deleting the handle twice when Dispose is followed by another
            // Dispose.
            if (disposed)
                return;

            AL.DeleteBuffer(id);
            disposed = true;
        }

        ~AudioBuffer()
        {
            Dispose(false);
        }
    }

}
