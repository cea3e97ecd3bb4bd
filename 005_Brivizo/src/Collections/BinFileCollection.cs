using System.Collections.Generic;

namespace Brivizo.Collections
{
	/// <summary>
	/// The entries of a packed archive, which File.AddVirtualFiles serves as files.
	/// </summary>
	public class BinFileCollection : List<BinFileEntry>
	{
	}
}
