/*
 * Holds one shared UndefinedValue instance and tests whether a value counts as undefined.
 */
namespace DonkeyScript
{
    public static class Undefined
    {
        private static readonly UndefinedValue value = new UndefinedValue();

        public static bool Is(dynamic obj)
        {
            // Either the extension check or an UndefinedValue type match is enough to return true.
            return (ObjectExtensions.IsUndefined(obj) || (obj is UndefinedValue));
        }

        public static UndefinedValue Value { get { return value; } }
    }

    public sealed class UndefinedValue
    {

    }
}
