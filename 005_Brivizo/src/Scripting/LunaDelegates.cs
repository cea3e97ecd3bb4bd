/*
 * Delegate types for callbacks that are handed a LunaEngine.
 */
namespace Brivizo.Scripting
{
    /// <summary>
    /// script is passed by ref, so a handler can replace it for the caller.
    /// </summary>
    public delegate void GenerateWidgetDelegate(LunaEngine luna, Luna.LuaTable table, string file, string ns, ref string script);
    public delegate void LunaLoadDelegate(LunaEngine luna);
}
