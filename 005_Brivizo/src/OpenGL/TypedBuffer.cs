using System;
using System.Runtime.InteropServices;
using Brivizo.OpenGL.WebGL;

namespace Brivizo.OpenGL
{
	/// <summary>
	/// Values of one type kept in memory and sent to a GL buffer. The memory grows by doubling up
	/// to maxCapacity as values are written. bufferCount GL buffers take turns: SwapBuffers moves
	/// on to the next, so data still being drawn from one is not overwritten.
	/// </summary>
	public class TypedBuffer<T> : IDisposable where T : struct
	{
		static readonly int elementSize = Marshal.SizeOf(typeof(T));

		T[] data;
		readonly int maxCapacity;
		readonly BufferTarget target;
		readonly BufferUsage usage;
		readonly GLBuffer[] buffers;
		int current;
		readonly GraphicsDevice graphicsDevice;
		bool disposed;

		public TypedBuffer(int initialCapacity, int maxCapacity, BufferTarget target, BufferUsage usage, int bufferCount = 2)
		{
			this.data = new T[initialCapacity];
			this.maxCapacity = maxCapacity;
			this.target = target;
			this.usage = usage;
			this.buffers = new GLBuffer[bufferCount];
			for (int i = 0; i < bufferCount; i++)
				buffers[i] = GL.CreateBuffer();
			this.graphicsDevice = GraphicsDevice.Current;
		}

		public T this[int index]
		{
			set
			{
				EnsureCapacity(index + 1);
				data[index] = value;
			}
		}

		/// <summary>
		/// Writes the values from offset on.
		/// </summary>
		public void SetData(int offset, params T[] values)
		{
			EnsureCapacity(offset + values.Length);
			Array.Copy(values, 0, data, offset, values.Length);
		}

		void EnsureCapacity(int length)
		{
			if (length <= data.Length)
				return;
			if (length > maxCapacity)
				throw new InvalidOperationException("The buffer holds at most " + maxCapacity + " values, not " + length + ".");
			Array.Resize(ref data, Math.Min(maxCapacity, Math.Max(length, data.Length * 2)));
		}

		/// <summary>
		/// Binds the current GL buffer and fills it with count values from offset on.
		/// </summary>
		public void Bind(int offset, int count)
		{
			Bind();
			var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				GL.BufferData((int)target, count * elementSize, Marshal.UnsafeAddrOfPinnedArrayElement(data, offset), (int)usage);
			}
			finally
			{
				handle.Free();
			}
		}

		/// <summary>
		/// Binds the current GL buffer as it is.
		/// </summary>
		public void Bind()
		{
			GL.BindBuffer((int)target, buffers[current]);
		}

		public void SwapBuffers()
		{
			current = (current + 1) % buffers.Length;
		}

		/// <summary>
		/// Feeds the attribute from the current GL buffer, components values per vertex; stride and
		/// offset are in bytes.
		/// </summary>
		public void EnableVertexAttribute(GLAttributeLocation location, int components, int stride, int offset)
		{
			Bind();
			GL.VertexAttribPointer(location, components, GLType, false, stride, offset);
			GL.EnableVertexAttribArray(location);
		}

		static int GLType
		{
			get
			{
				if (typeof(T) == typeof(float))
					return GL.FLOAT;
				if (typeof(T) == typeof(ushort))
					return GL.UNSIGNED_SHORT;
				if (typeof(T) == typeof(uint))
					return GL.UNSIGNED_INT;
				if (typeof(T) == typeof(byte))
					return GL.UNSIGNED_BYTE;
				throw new NotSupportedException("GL has no vertex attribute type for " + typeof(T).Name + ".");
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
			// Without the GL context (finalizer thread), the device deletes the buffers later.
			if (disposing)
				GL.DeleteBuffers(buffers);
			else if (graphicsDevice != null)
				graphicsDevice.Finalize(buffers);
			disposed = true;
		}

		~TypedBuffer()
		{
			Dispose(false);
		}
	}
}
