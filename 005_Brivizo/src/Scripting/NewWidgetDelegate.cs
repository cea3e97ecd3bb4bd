/*
 * Declares a callback taking an engine, a type string and a parent, which can set the widget
 * passed by ref.
 */
using Brivizo.Gui;

namespace Brivizo.Scripting
{
    public delegate void NewWidgetDelegate(LunaEngine luna, string type, IWidget parent, ref IWidget widget);
}
