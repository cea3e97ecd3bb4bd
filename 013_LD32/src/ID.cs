using Brivizo;

namespace LD32
{
	/// <summary>
	/// IDs with a meaning of their own.
	/// </summary>
	public static class ID
	{
		/// <summary>
		/// No ID yet; the editor gives the entity one when it places it.
		/// </summary>
		public static readonly IncrementalID None = new IncrementalID();
	}
}
