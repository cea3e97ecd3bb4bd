using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brivizo.OpenGL.WebGL;

namespace Brivizo
{
	/// <summary>
	/// The colour attachments of a render target by index; index 0 is the target itself.
	/// </summary>
	public class RenderAttachments : IEnumerable<KeyValuePair<int, Texture>>
	{
		SortedDictionary<int, Texture> attachments = new SortedDictionary<int, Texture>();

		public RenderAttachments(RenderTarget target)
		{
			attachments[0] = target;
		}

		public Texture this[int index]
		{
			set { attachments[index] = value; }
		}

		/// <summary>
		/// The draw buffers for GL.DrawBuffers: fragment output i writes attachment i, and NONE where
		/// index i has no attachment.
		/// </summary>
		public int[] GetIndices()
		{
			var buffers = new int[attachments.Keys.Max() + 1];
			for (int i = 0; i < buffers.Length; i++)
				buffers[i] = attachments.ContainsKey(i) ? GL.COLOR_ATTACHMENT0 + i : GL.NONE;
			return buffers;
		}

		public IEnumerator<KeyValuePair<int, Texture>> GetEnumerator()
		{
			return attachments.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
