using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo.DrawBucketing;
using Brivizo.OpenGL.WebGL;
using Brivizo.Serialization;

namespace Brivizo
{
	/// <summary>
	/// A set of named shader programs. A SpriteBatch drawing with the effect runs the program named
	/// by its CurrentProgram, or else every program in ProgramOrder, one pass each.
	/// As content, an effect is a JSON file: {"programs": [{"name": "default", "fragment": [lines],
	/// "vertex": [lines]}, ...]}, the programs in their order, each with the lines of its GLSL
	/// sources; without "vertex" a program draws with SpriteBatch's own vertex shader.
	/// </summary>
	public class Effect : IAsset
	{
		public Effect(Dictionary<string, ShaderProgram> programs, List<string> programOrder)
		{
			Programs = programs;
			ProgramOrder = programOrder;
			Loaded = true;
		}

		Effect()
			: this(new Dictionary<string, ShaderProgram>(), new List<string>())
		{
			Loaded = false;
		}

		public Dictionary<string, ShaderProgram> Programs { get; private set; }

		public List<string> ProgramOrder { get; private set; }

		/// <summary>
		/// The uniform of that name in every program that has it.
		/// </summary>
		public ShaderParameter this[string name]
		{
			get { return new ShaderParameter(Programs.Values.Select(p => p.GetUniform(name)).Where(p => p.IsValid).ToArray()); }
		}

		/// <summary>
		/// Binds a texture to a texture unit for the sampler uniform of that name in every program,
		/// for the draws that follow.
		/// </summary>
		public void SetSampler(int unit, Texture texture, string name, TextureFilter filter = TextureFilter.Linear, TextureWrap wrap = TextureWrap.Clamp)
		{
			new SamplerState(new Sampler(name, unit), texture, filter, wrap).Set(this);
			GL.ActiveTexture(GL.TEXTURE0);
		}

		#region Asset

		public event AssetLoadedHandler OnLoad;

		public string Name { get; private set; }

		public bool Loaded { get; private set; }

		public bool Ready
		{
			get { return Loaded; }
		}

		/// <summary>
		/// Reads the file and compiles its programs when File hands it over, on the game's thread.
		/// </summary>
		public void Load(ContentManager content, string file, string name, params object[] args)
		{
			Name = name;
			File.Load<Text.TextFile>(file, result =>
			{
				var device = content.GraphicsDevice;
				foreach (var program in Json.Parse(((FileResult<Text.TextFile>)result).Value.Contents)["programs"])
				{
					string programName = program["name"];
					var fragment = new Shader(device, GL.FRAGMENT_SHADER, programName, Source(program["fragment"]));
					var vertex = program.ContainsKey("vertex") ? new Shader(device, GL.VERTEX_SHADER, programName, Source(program["vertex"]))
						: device.BuiltinAssets.Shaders[BuiltinShader.SpriteVertex];
					Programs[programName] = new ShaderProgram(name + ":" + programName, vertex, fragment);
					ProgramOrder.Add(programName);
				}
				Loaded = true;
				if (OnLoad != null)
					OnLoad(this);
			});
		}

		static string Source(JsonValue lines)
		{
			return string.Join("\n", lines.Values.Select(line => (string)line)) + "\n";
		}

		public void FinalizeContent()
		{
		}

		#endregion
	}
}
