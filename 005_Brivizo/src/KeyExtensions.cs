/*
 * Turns a Key value into display text, either full or shortened. GetName handles two raw-integer
 * cases itself: undefined values carrying the scan-code bit become formatted numbers, and zero
 * uses the unknown format. All other keys go to KeyToName. It first lets the shared
 * PlatformInputProvider supply a name, then falls back to a fixed table of spellings, and finally
 * to the enum member name.
 */
namespace Brivizo
{
    using System;

    public static class KeyExtensions
    {
        /// <summary>
        /// A single bit (1 &lt;&lt; 22) that marks a value as a raw scan code; GetName masks it off
        /// so only the bare number is shown.
        /// </summary>
        private const int ScanCodeFlag = 4194304;

        /// <summary>
        /// Shared by every call; when it is null, naming uses only the built-in table in KeyToName.
        /// </summary>
        internal static IInputProvider PlatformInputProvider;

        public static string GetName(this Key key, bool shortened, bool physical, string scancodeFormat = null, string unknownFormat = null)
        {
            // Both formats default to the same text, chosen by shortened.
            scancodeFormat = scancodeFormat ?? (shortened ? "#{0}" : "Key {0}");
            unknownFormat = unknownFormat ?? (shortened ? "#{0}" : "Key {0}");
            
            int asInt = (int)key;

            // Both tests are needed: a defined Key that happens to have this bit set is named
            // normally. Example: the value 4194304 | 65 is undefined, so shortened gives "#65" and
            // full gives "Key 65".
            if (!EnumHelper.IsDefined<Key>(asInt) && (asInt & ScanCodeFlag) == ScanCodeFlag)
                return String.Format(scancodeFormat, asInt & ~ScanCodeFlag);
            
            // Zero reaches here only without the scan-code bit, giving "#0" or "Key 0".
            if (asInt == 0)
                return String.Format(unknownFormat, asInt);
            
            return KeyToName(key, shortened, physical);
        }

        private static string KeyToName(Key key, bool shortened, bool physical)
        {
            // give the platform backend a chance to change the name first
            if (PlatformInputProvider != null)
            {
                // this function should operate on the _action_ key, not the
                // _physical_ key that is used on some platforms
                if (!physical)
                    key = PlatformInputProvider.LocationalToActual(key);

                string name2 = PlatformInputProvider.GetKeyNameByPlatform(key, shortened);

                // Null means the provider has no name for this key; any other string, including an
                // empty one, is returned as-is.
                if (name2 != null)
                    return name2;
            }

            // get the name of the key as defined in the enumeration
            string name = EnumExtensions.GetName<Key>(key);

            switch (key)
            {
                // Keys without their own case use the enum name, cut to at most five characters
                // when shortened; an eight-letter name keeps its first five.
                default: return (shortened) ? name.Substring(0, Math.Min(5, name.Length)) : name;

                case Key.N1: case Key.N2: case Key.N3: case Key.N4: case Key.N5:
                case Key.N6: case Key.N7: case Key.N8: case Key.N9: case Key.N0:
                    // Drops the first character of the name, so "N5" becomes "5"; this applies in
                    // both modes.
                    return name.Substring(1);

                case Key.Add: return (shortened) ? "+" : "Numpad +";
                case Key.Backspace: return (shortened) ? "Back" : "Backspace";

                case Key.Equals: return "=";

                case Key.Subtract: return (shortened) ? "-" : "Numpad -";
                case Key.Minus: return "-";

                case Key.Period: return ".";
                case Key.Decimal: return (shortened) ? "." : "Numpad .";
                case Key.Divide: return (shortened) ? "/" : "Numpad /";
                case Key.Escape: return (shortened) ? "Esc" : "Escape";
                case Key.Insert: return (shortened) ? "Ins" : "Insert";
                case Key.Alt: return "Alt";
                case Key.Control: return (shortened) ? "Ctrl" : "Control";
                case Key.Shift: return (shortened) ? "Shft" : "Shift";
                case Key.Multiply: return (shortened) ? "*" : "Numpad *";
                case Key.Unknown: return (shortened) ? "(??)" : "Unknown";

                case Key.Numpad0: return (shortened) ? "NP0" : "Numpad 0";
                case Key.Numpad1: return (shortened) ? "NP1" : "Numpad 1";
                case Key.Numpad2: return (shortened) ? "NP2" : "Numpad 2";
                case Key.Numpad3: return (shortened) ? "NP3" : "Numpad 3";
                case Key.Numpad4: return (shortened) ? "NP4" : "Numpad 4";
                case Key.Numpad5: return (shortened) ? "NP5" : "Numpad 5";
                case Key.Numpad6: return (shortened) ? "NP6" : "Numpad 6";
                case Key.Numpad7: return (shortened) ? "NP7" : "Numpad 7";
                case Key.Numpad8: return (shortened) ? "NP8" : "Numpad 8";
                case Key.Numpad9: return (shortened) ? "NP9" : "Numpad 9";

                case Key.Backslash: return "\\";
                case Key.RBracket: return "]";
                case Key.LBracket: return "[";
                case Key.Comma: return ",";
                case Key.Slash: return "/";
                case Key.Quote: return "'";
                case Key.Semicolon: return ";";
                case Key.Tilde: return "~";

                case Key.PageDown: return (shortened) ? "PgDn" : "Page Down";
                case Key.PageUp: return (shortened) ? "PgUp" : "Page Up";
                case Key.Delete: return (shortened) ? "Del" : "Delete";
                
                case Key.LWin: return (shortened) ? "LWin" : "Left Windows";
                case Key.RWin: return (shortened) ? "RWin" : "Right Windows";

                case Key.NumLock: return (shortened) ? "NumLk" : "Num Lock";
                case Key.ScrollLock: return (shortened) ? "ScrLk" : "Scroll Lock";
            }
        }
    }
}
