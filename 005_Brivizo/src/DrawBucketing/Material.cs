using System.Collections.Generic;

namespace Brivizo.DrawBucketing
{
	/// <summary>
	/// What a mesh is drawn with: the names of the shader programs it runs, the texture bound to
	/// each sampler, and its opacity. A material made from another starts with its programs.
	/// </summary>
	public class Material
	{
		public Material(Material baseMaterial, double opacity, params KeyValuePair<Sampler, Texture>[] samplers)
		{
			Programs = baseMaterial != null ? new List<string>(baseMaterial.Programs) : new List<string>();
			Opacity = opacity;
			Samplers = new Dictionary<Sampler, Texture>();
			foreach (var sampler in samplers)
				Samplers[sampler.Key] = sampler.Value;
		}

		public List<string> Programs { get; set; }

		public double Opacity { get; private set; }

		public Dictionary<Sampler, Texture> Samplers { get; private set; }
	}
}
