/*
 * Holds the built-in shaders, shader programs, basic and font effects, and placeholder textures,
 * all supplied together through the constructor.
 */
using System.Collections.Generic;

namespace Brivizo
{
	public class BuiltinAssets
	{
		public BuiltinAssets(
			Dictionary<BuiltinShader, Shader> shaders,
			Dictionary<BuiltinProgram, ShaderProgram> shaderPrograms,
			Effect basicEffect,
			Effect fontEffect,
			Texture noneTexture,
			Texture whiteTexture
		)
		{
			Shaders = shaders;
			ShaderPrograms = shaderPrograms;
			BasicEffect = basicEffect;
			FontEffect = fontEffect;
			NoneTexture = noneTexture;
			WhiteTexture = whiteTexture;
		}

		public Dictionary<BuiltinShader, Shader> Shaders { get; protected set; }

		public Dictionary<BuiltinProgram, ShaderProgram> ShaderPrograms { get; protected set; }
		
		public Effect BasicEffect  { get; protected set; }
		
		public Effect FontEffect  { get; protected set; }
		
		/// <summary>
		/// The constructor does not set this, and its setter is public, so it stays null until
		/// something assigns it.
		/// </summary>
		public Effect VideoEffect  { get; set; }

		public Texture NoneTexture { get; protected set; }
		
		public Texture WhiteTexture { get; protected set; }
	}
}
