/*
 * Converts o to T with Convert.ChangeType, then casts the result.
 */
namespace Brivizo
{
	public static class TypeHelper
	{
		public static T Convert<T>(object o)
		{
			return (T)System.Convert.ChangeType(o, typeof(T));
		}
	}
}
