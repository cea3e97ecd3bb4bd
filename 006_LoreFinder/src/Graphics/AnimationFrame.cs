/*
 * Holds one animation frame: its source rectangle, with the width and height copied out, its
 * material, and a flash material. The flash material keeps the same opacity and samplers but has
 * its program list replaced by "flash" alone.
 */
using Brivizo;
using Brivizo.DrawBucketing;
using System.Collections.Generic;
using System.Linq;

namespace LoreFinder.Graphics
{
    public class AnimationFrame
    {
        public readonly Material Material;
        public readonly Material FlashMaterial;
        public readonly Rectangle Source;
        public readonly int Width;
        public readonly int Height;

        public AnimationFrame(Material material, Rectangle source)
        {
            Material = material;
            FlashMaterial = new Material(Material, Material.Opacity, Material.Samplers.ToArray());
            FlashMaterial.Programs = new List<string>() { "flash" };
            Source = source;
            Width = Source.Width;
            Height = Source.Height;
        }
    }
}
