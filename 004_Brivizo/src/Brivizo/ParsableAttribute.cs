using System;

namespace Brivizo
{
	/// <summary>
	/// Marks a type whose values can be read from text by name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Class | AttributeTargets.Struct)]
	public class ParsableAttribute : Attribute
	{
	}
}
