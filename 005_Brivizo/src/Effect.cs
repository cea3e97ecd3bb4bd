using System.Collections.Generic;
using System.Linq;

namespace Brivizo
{
	/// <summary>
	/// A set of named shader programs. A SpriteBatch drawing with the effect runs the program named
	/// by its CurrentProgram, or else every program in ProgramOrder, one pass each.
	/// </summary>
	public class Effect
	{
		public Effect(Dictionary<string, ShaderProgram> programs, List<string> programOrder)
		{
			Programs = programs;
			ProgramOrder = programOrder;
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
	}
}
