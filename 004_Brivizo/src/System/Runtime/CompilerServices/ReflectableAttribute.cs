using System;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Apply to a type or member of a type to selectively enable (or pardon :P) reflection. 
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class ReflectableAttribute : Attribute
    {
        /// <summary>
        /// AttributeUsage allows every target. It leaves AllowMultiple at its default of false and
        /// Inherited at its default of true.
        /// </summary>
        public bool Reflectable { get; private set; }

        /// <summary>
        /// The target type or member is to be eligible for reflection.
        /// </summary>
        public ReflectableAttribute()
        {
            this.Reflectable = true;
        }

        /// <summary>
        /// Mark members as reflectable, or not.
        /// </summary>
        /// <param name="reflectable">Is the target type or member to be available to reflection at run-time?</param>
        public ReflectableAttribute(bool reflectable)
        {
            this.Reflectable = reflectable;
        }
    }
}
