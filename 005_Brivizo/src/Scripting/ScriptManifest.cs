/*
 * Holds a list of file strings; public and protected members are reflectable by default.
 */
using System;
using System.Runtime.CompilerServices;

namespace Brivizo.Scripting
{
	[DefaultMemberReflectability(MemberReflectability.PublicAndProtected)]
	public class ScriptManifest
	{
		public ReflectableList<String> Files { get; set; }
	}
}
