/*
 * Marker attribute for methods only; it holds no data and cannot repeat.
 */
using System;

namespace Brivizo.Gui
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class EmptyMethodAttribute : Attribute
    { }

}
