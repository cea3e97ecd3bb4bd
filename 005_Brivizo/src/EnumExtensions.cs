namespace Brivizo
{
	/// <summary>
	/// The static form of the enum helpers some callers name by class; the work is done by
	/// System.ObjectExtensions.
	/// </summary>
	public static class EnumExtensions
	{
		/// <summary>
		/// The name of an enum value; for a value with several names, one of them.
		/// </summary>
		public static string GetName<T>(T value) where T : struct
		{
			return System.ObjectExtensions.GetName(value);
		}
	}
}
