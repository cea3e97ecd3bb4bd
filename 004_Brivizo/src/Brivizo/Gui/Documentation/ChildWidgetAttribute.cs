using System;

namespace Brivizo.Gui.Documentation
{
    /// <summary>
    /// Represents a "child widget" to be documented. This attribute "adds" child traits, that are accessible via
    /// name member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class ChildWidgetAttribute : Attribute
    {
        /// <summary>
        /// This constructor creates a new attribute that will be searched by documentation builder.
        /// </summary>
        /// <param name="name">Name of child trait</param>
        /// <param name="type">Name of child type.</param>
        public ChildWidgetAttribute(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        /// <summary>
        /// Gets or sets name of this child widget,
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets type of this widget.
        /// </summary>
        public Type Type
        {
            get;
            private set;
        }
    }
}
