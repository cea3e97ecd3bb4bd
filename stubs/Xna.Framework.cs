// Stand-in for the parts of FNA's Microsoft.Xna.Framework outside audio that 005_Brivizo names, written for this
// project from its callers (FNAAudio.cs, SurfaceFormatExtensions.cs, DrawBucketing/DrawBucket.cs,
// FNAEXT/DummyStreamedSound.cs). The audio classes are in Xna.Framework.Audio.cs.
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Called once a frame: moves the streaming sound instances on by the time that has passed and
	/// asks them for data they run short of.
	/// </summary>
	public static class FrameworkDispatcher
	{
		static readonly List<DynamicSoundEffectInstance> streams = new List<DynamicSoundEffectInstance>();

		public static void Update()
		{
			DynamicSoundEffectInstance[] current;
			lock (streams)
				current = streams.ToArray();
			foreach (var stream in current)
				stream.Update();
		}

		internal static void Add(DynamicSoundEffectInstance stream)
		{
			lock (streams)
				if (!streams.Contains(stream))
					streams.Add(stream);
		}

		internal static void Remove(DynamicSoundEffectInstance stream)
		{
			lock (streams)
				streams.Remove(stream);
		}
	}
}

namespace Microsoft.Xna.Framework.Graphics
{
	/// <summary>
	/// Texel formats, the members SurfaceFormatExtensions names.
	/// </summary>
	public enum SurfaceFormat
	{
		Color,
		Bgr565,
		Bgra5551,
		Bgra4444,
		NormalizedByte2,
		NormalizedByte4,
		Rgba1010102,
		Rg32,
		Rgba64,
		Alpha8,
		Single,
		Vector2,
		Vector4,
		HalfSingle,
		HalfVector2,
		HalfVector4,
		ColorBgraEXT
	}
}

// DummyStreamedSound.cs and DrawBucket.cs import these namespaces; nothing of them is called.
// A namespace is seen in a referenced assembly only through a type in it, hence the empty marker classes.
namespace Microsoft.Xna.Framework.Media { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Harness { internal static class NamespaceMarker { } }
