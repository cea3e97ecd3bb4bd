using System.Collections.Generic;
using Brivizo;
using Brivizo.Text;
using TexturePacker;

namespace LD32
{
	/// <summary>
	/// The animations of a TexturePacker atlas: name.json lists them under "animations", and all
	/// of them are cut from name.png. Loaded once the texture has loaded and the animations are
	/// read.
	/// </summary>
	public class PackedAnimationAtlas : IAsset
	{
		Texture texture;

		public Dictionary<string, UHDPackedAnimation> Animations { get; private set; }

		public string Name { get; private set; }

		public bool Loaded { get; private set; }

		public bool Ready { get { return Loaded; } }

		public event AssetLoadedHandler OnLoad;

		public void Load(ContentManager content, string file, string name, params object[] args)
		{
			Name = name;
			File.Load<TextFile>(file + ".json", f =>
			{
				var json = Brivizo.Serialization.Json.Parse(((FileResult<TextFile>)f).Value.Contents);
				texture = content.LoadTexture(name + ".png");
				JsonValue list;
				if (!json.TryGetValue("animations", out list))
					throw new AnimationDataException("Error deserializing animations: animations section not found.");
				var animations = new Dictionary<string, UHDPackedAnimation>();
				foreach (var item in list.Values)
				{
					var anim = new UHDPackedAnimation(texture);
					anim.Deserialize(item);
					animations[anim.Name] = anim;
				}
				Animations = animations;
			});
		}

		public void FinalizeContent()
		{
			if (Loaded || Animations == null || !texture.Loaded)
				return;
			Loaded = true;
			if (OnLoad != null)
				OnLoad(this);
		}
	}
}
