using System;

namespace Brivizo.Gui.Documentation
{
    /// <summary>
    /// Defines that this API member may be documented by documentation builder. Without this attribute the traits are not
    /// included
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
    public class GenerateDocsAttribute : Attribute
    {
    }
}
