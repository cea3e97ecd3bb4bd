/*
 * Pins an array, or takes an already pinned GCHandle, and exposes the object's address as an
 * IntPtr, also by implicit conversion. Dispose frees the handle once and then reports IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;

namespace Brivizo.DotNet
{
	public class WrappedPointer : IDisposable
	{
		GCHandle handle;
		public IntPtr Pointer { get; private set; }
		bool isFreed;

		public WrappedPointer(GCHandle handle)
		{
			this.handle = handle;
			Pointer = this.handle.AddrOfPinnedObject();
		}

		public WrappedPointer(Array array) : this(GCHandle.Alloc(array, GCHandleType.Pinned))
		{
		}

		public void Dispose()
		{
			if (isFreed)
			{
				return;
			}

			isFreed = true;
			handle.Free();
			Pointer = IntPtr.Zero;
		}

		public static implicit operator IntPtr(WrappedPointer ptr)
		{
			return ptr.Pointer;
		}
	}
}
