/*
 * Bundles a sampler slot, a texture, a filter mode and a wrap mode into one comparable value that
 * can be applied to an effect before drawing. Set points the effect's sampler parameter at the
 * slot index, binds the texture to the matching texture unit, then turns the filter and wrap flags
 * into GL parameters on that bound texture. Equality compares the sampler with its == operator,
 * the texture by reference, and both enums by value.
 */
using System;
using Brivizo.OpenGL.WebGL;

namespace Brivizo.DrawBucketing
{
    public readonly struct SamplerState : IEquatable<SamplerState>
    {
        public readonly Sampler Sampler;
        public readonly Texture Texture;
        public readonly TextureFilter Filter;
        public readonly TextureWrap Wrap;

        public SamplerState(Sampler sampler, Texture texture, TextureFilter filter, TextureWrap wrap)
        {
            Sampler = sampler;
            Texture = texture;
            Filter = filter;
            Wrap = wrap;
        }

        public void Set(Effect effect)
        {
            var param = effect[Sampler.Name];

            param.SetSampler(Sampler.Index);

            // The active unit must be chosen before binding so the texture lands on the unit the
            // shader was told to read; the TexParameter calls below then change this bound
            // texture.
            GL.ActiveTexture(GL.TEXTURE0 + Sampler.Index);
            GL.BindTexture(GL.TEXTURE_2D, Texture);

            int filterMin, filterMag, wrapS, wrapT;
            // Only the min filter uses mipmap levels, and only when the texture has them; the mag
            // filter is always plain LINEAR or NEAREST.
            int filterMinLinear = Texture.Mipmapped ? GL.LINEAR_MIPMAP_LINEAR : GL.LINEAR;
            int filterMinNearest = Texture.Mipmapped ? GL.NEAREST_MIPMAP_NEAREST : GL.NEAREST;
            if (Filter == TextureFilter.Nearest)
            {
                filterMag = GL.NEAREST;
                filterMin = filterMinNearest;
            }
            else if (Filter == TextureFilter.Linear)
            {
                filterMag = GL.LINEAR;
                filterMin = filterMinLinear;
            }
            else
            {
                // Mixed modes pick each side on its own: MinLinear without MagLinear on a
                // mipmapped texture gives LINEAR_MIPMAP_LINEAR for min and NEAREST for mag.
                if (Filter.HasFlag(TextureFilter.MinLinear))
                    filterMin = filterMinLinear;
                else
                    filterMin = filterMinNearest;
                if (Filter.HasFlag(TextureFilter.MagLinear))
                    filterMag = GL.LINEAR;
                else
                    filterMag = GL.NEAREST;
            }

            // Non-power-of-two textures are clamped on both axes whatever Wrap says, since WebGL 1
            // does not allow REPEAT on them.
            if (!Texture.IsPowerOfTwo)
                wrapS = wrapT = GL.CLAMP_TO_EDGE;
            else if (Wrap == TextureWrap.Repeat)
                wrapS = wrapT = GL.REPEAT;
            else if (Wrap == TextureWrap.Clamp)
                wrapS = wrapT = GL.CLAMP_TO_EDGE;
            else
            {
                // ClampS alone gives CLAMP_TO_EDGE on S and REPEAT on T.
                if (Wrap.HasFlag(TextureWrap.ClampS))
                    wrapS = GL.CLAMP_TO_EDGE;
                else
                    wrapS = GL.REPEAT;
                if (Wrap.HasFlag(TextureWrap.ClampT))
                    wrapT = GL.CLAMP_TO_EDGE;
                else
                    wrapT = GL.REPEAT;
            }

            GL.TexParameter(GL.TEXTURE_2D, GL.TEXTURE_MAG_FILTER, filterMag);
            GL.TexParameter(GL.TEXTURE_2D, GL.TEXTURE_MIN_FILTER, filterMin);
            GL.TexParameter(GL.TEXTURE_2D, GL.TEXTURE_WRAP_S, wrapS);
            GL.TexParameter(GL.TEXTURE_2D, GL.TEXTURE_WRAP_T, wrapT);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // Any object that is not a boxed SamplerState gives null here, so it compares unequal.
            var b = obj as SamplerState?;
            if (b == null)
                return false;

            return Sampler == b.Value.Sampler &&
                ReferenceEquals(Texture, b.Value.Texture) &&
                Filter == b.Value.Filter &&
                Wrap == b.Value.Wrap;
        }

        public bool Equals(SamplerState b)
        {
            return
                Sampler == b.Sampler &&
                ReferenceEquals(Texture, b.Texture) &&
                Filter == b.Filter &&
                Wrap == b.Wrap;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Only the sampler and texture feed the hash, so states that differ only in filter
                // or wrap share a hash and are separated by Equals.
                return Sampler.GetHashCode() ^ Texture.GetHashCode();
            }
        }

        public static bool operator == (SamplerState lhs, SamplerState rhs) { return lhs.Equals(rhs); }
        public static bool operator != (SamplerState lhs, SamplerState rhs) { return !lhs.Equals(rhs); }
    }
}
