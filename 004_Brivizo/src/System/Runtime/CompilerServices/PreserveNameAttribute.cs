using System;
using System.Runtime.CompilerServices;
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Place this attribute on a type or a type member to prevent its name from 
    /// being mangled/minimized (possibly without its case )
    /// </summary>
    /// <example>
    /// public static int ModuleProps { get; set; } // This get minimized to some other js symbol
    /// [PreserveName]
    /// public static int ModuleProps { get; set; } // This is not minimized, and can be accessed by other JS modules
    /// </example>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event, Inherited = true, AllowMultiple = false)]
    public sealed class PreserveNameAttribute : Attribute
    {
        /// <summary>
        /// Marker only; its presence is the whole signal. Unlike ScriptNameAttribute, it cannot be
        /// applied to structs, enums, interfaces or constructors.
        /// </summary>
        public PreserveNameAttribute()
        {
        }
    }




    /// <summary>
    /// Specifies the name of a type or type member in the generated script.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface, Inherited = false, AllowMultiple = false)]
    public sealed class ScriptNameAttribute : Attribute
    {
        /// <summary>
        /// Creates new instance
        /// </summary>
        /// <param name="name">The name to substitute in the generated script for the entity to which the System.Runtime.CompilerServices.ScriptNameAttribute is applied.</param>
        public ScriptNameAttribute(string name)
        {
            // Inherited is false, so a derived class does not pick up a base class script name and
            // must declare its own. The name is stored without any check.
            this.Name = name;
        }

        /// <summary>
        /// Gets the name to substitute in the generated script for the entity 
        /// to which the attribute is applied. 
        /// </summary>
        public string Name { get; private set; }
    }
}
