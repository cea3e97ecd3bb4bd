using System;
using System.IO;
using System.Runtime.InteropServices;
using SDL2;

namespace Brivizo.FNAEXT
{
	/// <summary>
	/// An SDL_RWops reading the whole of a stream, which is read into memory at once. The memory
	/// stays pinned, and the stream open, until Dispose.
	/// </summary>
	public class RWOps : IDisposable
	{
		Stream stream;
		GCHandle data;
		IntPtr rwops;

		public RWOps(Stream stream)
		{
			this.stream = stream;
			var memory = new MemoryStream();
			stream.CopyTo(memory);
			byte[] bytes = memory.ToArray();
			data = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			rwops = SDL.SDL_RWFromConstMem(data.AddrOfPinnedObject(), bytes.Length);
		}

		public static implicit operator IntPtr(RWOps rw)
		{
			return rw.rwops;
		}

		public void Dispose()
		{
			if (rwops == IntPtr.Zero)
				return;
			SDL.SDL_RWclose(rwops);
			rwops = IntPtr.Zero;
			data.Free();
			stream.Dispose();
		}
	}
}
