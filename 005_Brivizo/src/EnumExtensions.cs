namespace Brivizo
{
	public static class EnumExtensions
	{
		/// <summary>
		/// The name of an enum value; for a value with several names, one of them.
		/// </summary>
		public static string GetName<T>(T value) where T : struct
		{
			return value.ToString();
		}
	}
}
