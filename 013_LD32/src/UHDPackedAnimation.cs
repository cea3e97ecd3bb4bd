/*
 * Packed animation that serves every region from the one texture given at construction, ignoring
 * the path the base asks for. Deserialization also reads an optional playThrough flag.
 */
using TexturePacker;
using Brivizo;

namespace LD32
{
	public class UHDPackedAnimation: PackedAnimation<Texture, SubTexture>
	{
		private Texture image;

		public UHDPackedAnimation(Texture image)
		{
			this.image = image;
		}

		#region implemented abstract members of PackedAnimation

		public override void Deserialize(JsonValue json)
		{
			base.Deserialize(json);

			JsonValue val;
			// A missing key leaves PlayThrough unchanged, and any exception from the bool
			// conversion is swallowed, keeping the previous value.
			if(json.TryGetValue("playThrough", out val))
			{
				try
				{
					PlayThrough = (bool)val;
				}
				catch
				{
				}
			}
		}

		protected override Texture LoadImage(string path)
		{
			return image;
		}

		protected override SubTexture LoadRegion(Texture image, int x, int y, int width, int height)
		{
			return new SubTexture(image, new Rectangle(x, y, width, height));
		}

		public bool PlayThrough {
			get;
			set;
		}
		#endregion
	}
}
