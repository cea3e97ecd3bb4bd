using System;

namespace Brivizo.Gui.Documentation
{
    /// <summary>
    /// Represents an attribute that defines that the documentation builder may create documentation for the annotated
    /// trait.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum |
        AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    public class GuiSupportAttribute : Attribute
    {
    }
}
