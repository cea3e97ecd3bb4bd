/*
 * Wraps a value with a Save flag; both constructors leave Save true.
 */
namespace Shards.Entities
{
    public class Saved<T>
    {
        public Saved()
        {
            Save = true;
        }

        public Saved(T value)
            : this()
        {
            Value = value;
        }

        public T Value { get; set; }
        public bool Save { get; set; }
    }
}
