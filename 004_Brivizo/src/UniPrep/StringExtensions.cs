/*
 * Extension form of string.IsNullOrWhiteSpace, callable on null references too.
 */
namespace UniPrep
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }
    }
}
