/*
 * Turns one property value from a UI description into C# source text for generated code. The
 * constructor runs three steps in order. First, GetString flattens the value to text; for file:,
 * fileraw: and filemarkup: strings it reads the file under path and records the name in
 * ExternalFiles. Next, ParseType picks a UiTokenType from prefixes and patterns in that text, and
 * then ParseValue renders the text according to that type. Number and color parsing is shared by
 * GetValue, GetColor and GetColors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Brivizo;

namespace WidgetGenerator.Parsing
{
    /// <summary>
    /// The kind of a property value as chosen by ParseType, which decides how ParseValue renders
    /// it; most members match a text prefix such as pw: or color:.
    /// </summary>
    public enum UiTokenType
    {
        Value,
        String,
        CSharp,
        Markup,
        HTML,
        Localizable,
        Color,
        MultiColor,
        File,
        FileMarkup,
        FileRaw,
        ParentX,
        ParentY,
        ParentRight,
        ParentBottom,
        ParentWidth,
        ParentHeight,
        ScreenX,
        ScreenY,
        ScreenRight,
        ScreenBottom,
        ScreenWidth,
        ScreenHeight,
        PrevX,
        PrevY,
        PrevRight,
        PrevBottom,
        PrevWidth,
        PrevHeight,
        PragmaMemberPath,
        PragmaLocPath
    }

    public struct UiPropertyValue
    {
        /// <summary>
        /// Fallback from GetValue, GetColor and GetColors when a color can't be read; unchecked
        /// lets the hex literal, which exceeds int.MaxValue, be stored as a negative int.
        /// </summary>
        const int defaultColor = unchecked((int)0xff000000);

        /// <summary>
        /// The value as text after any file reference is replaced by the file's content; ParseType
        /// and ParseValue both work on it.
        /// </summary>
        public readonly string RawValue;
        public readonly UiTokenType Type;
        public readonly UiPropertyValueType Value;
        /// <summary>
        /// File names read while building RawValue, as written after the prefix, not joined with
        /// path.
        /// </summary>
        public readonly HashSet<string> ExternalFiles;

        /// <summary>
        /// Fills the fields in dependency order: ExternalFiles must exist before GetString adds to
        /// it, and RawValue before ParseType and ParseValue read it. A file reference is combined
        /// with path, so path must not be null when value is such a string.
        /// </summary>
        public UiPropertyValue(object value, string path, string propName)
        {
            ExternalFiles = new HashSet<string>();

            RawValue = GetString(value, ExternalFiles, path);
            Type = ParseType(value, path, RawValue, ExternalFiles);
            // The original value is passed as well, since the Localizable case needs the
            // dictionary itself rather than its text.
            Value = ParseValue(RawValue, value, Type, propName);
        }

        /// <summary>
        /// null and bools become the keywords that ParseType and GetKeywordValue recognize; a list
        /// becomes its items' strings joined by line breaks with none after the last. Files are
        /// only read when extFiles is given, and list items are converted with extFiles null, so a
        /// file reference inside a list stays literal text.
        /// </summary>
        public static string GetString(object obj, HashSet<string> extFiles = null, string path = null)
        {
            if (obj == null)
            {
                return "null";
            }

            if (obj is bool)
            {
                return (bool)obj ? "true" : "false";
            }

            if (obj is System.Collections.IList)
            {
                var sb = new StringBuilder();
                var objs = (System.Collections.IList)obj;
                var i = 0;
                var count = objs.Count;
                foreach (var x in objs)
                {
                    var val = GetString(x, null, path);
                    if (i == count - 1)
                    {
                        sb.Append(val);
                    }
                    else
                    {
                        sb.AppendLine(val);
                    }
                    i++;
                }

                return sb.ToString();
            }

            var sVal = obj as string;

            if (sVal != null && extFiles != null)
            {
                if (sVal.StartsWith("file:") || sVal.StartsWith("fileraw:") || sVal.StartsWith("filemarkup:"))
                {
                    string file;
                    var result = GetFileValue(obj.ToStringInvariant(), path, out file);
                    extFiles.Add(file);
                    return result;
                }
            }

            return obj.ToStringInvariant();
        }

        public override string ToString()
        {
            return (string)Value;
        }


        /// <summary>
        /// Strips the prefix (5, 11 or 8 characters), trims the name, joins it to path and turns
        /// both slash kinds into the platform separator before reading the whole file. Markup
        /// content gets "m:" in front so the Markup case of ParseValue, which drops two characters,
        /// gets the content back intact. Any other prefix throws FormatException.
        /// </summary>
        public static string GetFileValue(string value, string path, out string file)
        {
            var markup = false;
            file = null;

            if (value.StartsWith("file:"))
            {
                file = value.Substring(5).Trim();
            }
            else if (value.StartsWith("filemarkup:"))
            {
                file = value.Substring(11).Trim();
                markup = true;
            }
            else if (value.StartsWith("fileraw:"))
            {
                file = value.Substring(8).Trim();
            }

            if (file == null)
            {
                throw new FormatException("Unknown file syntax: " + value);
            }

            var content = System.IO.File.ReadAllText(System.IO.Path.Combine(path, file).Replace("/", Platform.PathSeparator).Replace("\\", Platform.PathSeparator));

            if (!markup)
            {
                return content;
            }
            else
            {
                return "m:" + content;
            }
        }

        /// <summary>
        /// Each prefixed type removes its prefix by length, so value must still carry the prefix
        /// ParseType found; "color:red" has six characters cut. Results are C# source text, except
        /// Localizable, which builds its own object from the original dictionary.
        /// </summary>
        public static UiPropertyValueType ParseValue(string value, object obj, UiTokenType type,
                                                     string propName = null)
        {
            switch (type)
            {
                case UiTokenType.Value:
                    {
                        // Keywords and lambdas pass through; numbers, hex colors included, come
                        // back as a double rendered with ToStringInvariant.
                        return GetKeywordValue(value).ToStringInvariant();
                    }

                case UiTokenType.Markup:
                    {
                        // Skips the "m:" marker and emits a call that receives the escaped markup
                        // as a string literal.
                        return "Brivizo.Text.Markup.ToCode(\"" + Escape(value.Substring(2)) + "\")";
                    }

                case UiTokenType.HTML:
                    {
                        return "Brivizo.Text.Markup.ToCode(\"" + Escape(HtmlToMarkup(value.Substring(5))) + "\")";
                    }

                // Example: "pw:0.5" becomes "$PARENT.Width * 0.5"; TransformReference handles the
                // operator forms.
                case UiTokenType.ParentWidth:
                    {
                        return TransformReference(value, "pw:", "$PARENT.Width");
                    }

                case UiTokenType.ParentHeight:
                    {
                        return TransformReference(value, "ph:", "$PARENT.Height");
                    }

                case UiTokenType.ParentX:
                    {
                        return TransformReference(value, "px:", "$PARENT.X");
                    }

                case UiTokenType.ParentY:
                    {
                        return TransformReference(value, "py:", "$PARENT.Y");
                    }

                case UiTokenType.ParentRight:
                    {
                        return TransformReference(value, "pr:", "$PARENT.Right");
                    }

                case UiTokenType.ParentBottom:
                    {
                        return TransformReference(value, "pb:", "$PARENT.Bottom");
                    }

                case UiTokenType.ScreenWidth:
                    {
                        return TransformReference(value, "sw:", "Screen.Width");
                    }

                case UiTokenType.ScreenHeight:
                    {
                        return TransformReference(value, "sh:", "Screen.Height");
                    }

                case UiTokenType.ScreenX:
                    {
                        return TransformReference(value, "sx:", "Screen.X");
                    }

                case UiTokenType.ScreenY:
                    {
                        return TransformReference(value, "sy:", "Screen.Y");
                    }

                case UiTokenType.ScreenRight:
                    {
                        return TransformReference(value, "sr:", "Screen.Right");
                    }

                case UiTokenType.ScreenBottom:
                    {
                        return TransformReference(value, "sb:", "Screen.Bottom");
                    }

                case UiTokenType.PrevWidth:
                    {
                        return TransformReference(value, "prevw:", "$PREVIOUS.Width");
                    }

                case UiTokenType.PrevHeight:
                    {
                        return TransformReference(value, "prevh:", "$PREVIOUS.Height");
                    }

                case UiTokenType.PrevX:
                    {
                        return TransformReference(value, "prevx:", "$PREVIOUS.X");
                    }

                case UiTokenType.PrevY:
                    {
                        return TransformReference(value, "prevy:", "$PREVIOUS.Y");
                    }

                case UiTokenType.PrevRight:
                    {
                        return TransformReference(value, "prevr:", "$PREVIOUS.Right");
                    }

                case UiTokenType.PrevBottom:
                    {
                        return TransformReference(value, "prevb:", "$PREVIOUS.Bottom");
                    }

                case UiTokenType.CSharp:
                    {
                        {
                            // Drops "cs:" and surrounding spaces; PreprocessCode returns its
                            // input, so the code is emitted as written.
                            return PreprocessCode(value.Substring(3).Trim());
                        }
                    }

                case UiTokenType.Color:
                    {
                        return "new Color(" + GetColor(value.Substring(6)).ToStringInvariant() + ")";
                    }

                case UiTokenType.MultiColor:
                    {
                        return GetColors(value.Substring(7));
                    }

                case UiTokenType.Localizable:
                    // obj must be the original Dictionary<string, object>; ParseType only yields
                    // this type for such a dictionary, so the cast holds when both get the same
                    // value.
                    return new UiPropertyValueLocalizable(propName, (Dictionary<string, object>)obj);

                case UiTokenType.String:
                case UiTokenType.File:
                case UiTokenType.FileMarkup:
                case UiTokenType.FileRaw:
                default:
                    {
                        // A leading '@' is the marker ParseType uses to force String, so it is
                        // removed: "@true" gives the literal "true", not the keyword. This also
                        // removes a leading '@' from fileraw: content.
                        if (value.Length > 0 && value[0] == '@')
                        {
                            return '"' + Escape(value.Substring(1)) + '"';
                        }
                        else
                        {
                            return '"' + Escape(value) + '"';
                        }
                    }
            }
        }

        public static string PreprocessCode(string code)
        {
            return code;
        }

        /// <summary>
        /// Returns true, false and null as strings and keeps text shaped like "( ... }" as written,
        /// which covers the lambdas ParseType accepts. Anything else goes to GetValue, so
        /// unparsable text yields 0 rather than an error.
        /// </summary>
        public static object GetKeywordValue(string value)
        {
            switch (value.Trim())
            {
                case "true":
                    {
                        return "true";
                    }
                case "false":
                    {
                        return "false";
                    }
                case "null":
                    {
                        return "null";
                    }

                default:
                    {
                        if (value.Trim().StartsWith("(") && value.Trim().EndsWith("}"))
                        {
                            return value.Trim();
                        }
                        else
                        {
                            return GetValue(value);
                        }
                    }
            }
        }

        /// <summary>
        /// Ignores the success flag: a failed parse gives 0, or defaultColor for a bad hex color.
        /// </summary>
        public static double GetValue(string value)
        {
            double number;
            GetValue(value, out number);
            return number;
        }

        /// <summary>
        /// Accepts only #hex, 0x hex, or a plain or decimal number after trimming and lowercasing;
        /// no exponent, plus sign or leading dot. Hex results are 32-bit ints held in the double,
        /// so a top bit set comes out negative. Non-matching text gives false and 0.
        /// </summary>
        public static bool GetValue(string value, out double number, bool premultiply = false)
        {
            var re = new Brivizo.Text.Regex("^((0[xX][0-9a-fA-F]+)|(#[0-9a-fA-F]+)|(-?\\d+)|(-?\\d+\\.\\d+))$");
            var lower = value.ToLowerInvariant().Trim();
            var match = re.Exec(lower);
            if (!match.Success)
            {
                number = 0;
                return false;
            }

            var isHex = match.Value.StartsWith("#");
            if (isHex || match.Value.StartsWith("0x"))
            {
                string val;
                if (isHex)
                {
                    var str = match.Value.Substring(1);
                    // Only 3, 4, 6 or 8 digits are accepted; any other length gives false with
                    // defaultColor.
                    if (str.Length < 3 || str.Length == 5 || str.Length == 7 || str.Length > 8)
                    {
                        number = defaultColor;
                        return false;
                    }
                    val = "";
                    // Short form: each digit is doubled and their order reversed, so "#f80" yields
                    // "00", "88", "ff", giving val "0088ff".
                    if (str.Length <= 4)
                    {
                        for (int i = str.Length - 1; i >= 0; i--)
                        {
                            val += new String(str[i], 2);
                        }
                    }
                    else
                    {
                        // Full form: two-digit pairs are taken from the end, so "#112233" gives
                        // "332211" and "#11223344" gives "44332211".
                        for (int i = str.Length - 2; i >= 0; i -= 2)
                        {
                            val += str.Substring(i, 2);
                        }
                    }
                    // Forms without a fourth component get "ff" as the top byte: "0088ff" becomes
                    // "ff0088ff".
                    if (val.Length == 6)
                    {
                        val = "ff" + val;
                    }
                }
                else
                {
                    // 0x values are used as written, with no reordering and no added byte.
                    val = match.Value.Substring(2);
                }
                try
                {
                    // HexNumber reads eight digits as a 32-bit pattern, so "ff0088ff" parses to a
                    // negative int; more than eight digits overflow and fall to the catch.
                    number = Int32.Parse(val, NumberStyles.HexNumber);
                    if (premultiply)
                    {
                        // With premultiply set, the parsed int is replaced by the Packed value of
                        // a Color built from it with false as second argument.
                        var c = new Color((int)number, false);
                        number = c.Packed;
                    }
                    return true;
                }
                catch
                {
                    number = defaultColor;
                    return false;
                }
            }
            else
            {
                try
                {
                    // Uses the invariant culture, so the decimal point is always '.'.
                    number = Double.Parse(lower, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
                catch
                {
                    number = 0;
                    return false;
                }
            }
        }

        /// <summary>
        /// Needs exactly four comma-separated colors; any other count yields a single defaultColor
        /// entry. Each entry goes through GetColor, so names and hex forms can be mixed, and the
        /// result reads "new Colors(a, b, c, d)" with four ints.
        /// </summary>
        public static string GetColors(string value)
        {
            int[] colors;
            var split = value.Split(',');
            if (split.Length != 4)
            {
                colors = new[] { defaultColor };
            }
            else
            {
                colors = new int[split.Length];
                for (int i = 0; i < split.Length; i++)
                {
                    colors[i] = GetColor(split[i]);
                }
            }
            var result = new StringBuilder();
            foreach (var color in colors)
            {
                result.Append(result.Length > 0 ? ", " + color.ToStringInvariant() : color.ToStringInvariant());
            }
            return "new Colors(" + result + ")";
        }

        /// <summary>
        /// Tries a color name first, then a number parsed with premultiply set, and returns
        /// defaultColor when both fail. A decimal such as "12.7" is also accepted and truncated to
        /// 12.
        /// </summary>
        public static int GetColor(string value)
        {
            var c = Color.FromName(value.Trim());
            if (c != null)
            {
                return ((Color)c).Packed;
            }
            else
            {
                double val;
                if (GetValue(value, out val, true))
                {
                    return (int)val;
                }
            }
            return defaultColor;
        }

        /// <summary>
        /// Matches the prefix, optional spaces, an optional operator from * / + % - and an unsigned
        /// number, then appends that to reference: "pw:0.5" gives "$PARENT.Width * 0.5", "pw:+10"
        /// gives "$PARENT.Width +10". An empty rest, other text or trailing spaces give reference
        /// times 1.0.
        /// </summary>
        public static string TransformReference(string value, string prefix, string reference)
        {
            var re = new Brivizo.Text.Regex("^(?:" + prefix + "\\s*)([*/+%\\-]?\\s*((\\d+)|(\\d+\\.\\d+)))$");
            var match = re.Exec(value);
            if (match.Success && match.Groups.Length > 2)
            {
                // Groups[1] holds operator and number together, so its first character shows
                // whether an operator was written.
                if (match.Groups[1][0].IsDigit())
                {
                    return reference + " * " + match.Groups[1];
                }
                else
                {
                    return reference + " " + match.Groups[1];
                }
            }
            else
            {
                return reference + " * 1.0";
            }
        }

        public static string Escape(string value)
        {
            return StringExtensions.Escape(value);
        }

        /// <summary>
        /// Order of checks matters: dictionaries and the fileraw:/filemarkup: prefixes are tested
        /// on the original value, then prefixes on the text, then keywords and patterns; anything
        /// left is String. A file: reference is judged by its content, so a file starting with
        /// "cs:" becomes code.
        /// </summary>
        public static UiTokenType ParseType(object val, string path, string strVal = null, HashSet<string> extFiles = null)
        {
            if (val == null)
                return UiTokenType.Value;

            if (typeof(double).IsAssignableFrom(val.GetType()))
                return UiTokenType.Value;

            if (typeof(bool).IsAssignableFrom(val.GetType()))
                return UiTokenType.Value;

            var obj = val as Dictionary<string, object>;
            if (obj != null)
            {
                // Copies with a case-insensitive comparer so "Type" or "TYPE" also count as the
                // type key.
                obj = new Dictionary<string, object>(obj, Brivizo.StringHelper.CaseInsensitiveComparer);

                if (!obj.ContainsKey("type"))
                {
                    throw new FormatException("Object value in UI JSON did not include 'type' property.");
                }

                var val2 = obj["type"].ToStringInvariant().Trim().ToLowerInvariant();
                if (val2 == "localizable")
                {
                    return UiTokenType.Localizable;
                }

                // Any object type other than localizable is rejected.
                throw new FormatException($"Object value in UI JSON had an unrecognized 'type' property: '{val2}'.");
            }
            else if (val is String && ((string)val).StartsWith("filemarkup:"))
            {
                return UiTokenType.Markup;
            }
            else if (val is String && ((string)val).StartsWith("fileraw:"))
            {
                return UiTokenType.String;
            }

            // Reuses the caller's text when given; otherwise builds it here, reading files only if
            // extFiles is passed.
            var strVal2 = (strVal != null) ? strVal : GetString(val, extFiles, path);

            if (strVal2.StartsWith("pw:"))
                return UiTokenType.ParentWidth;

            if (strVal2.StartsWith("ph:"))
                return UiTokenType.ParentHeight;

            if (strVal2.StartsWith("px:"))
                return UiTokenType.ParentX;

            if (strVal2.StartsWith("py:"))
                return UiTokenType.ParentY;

            if (strVal2.StartsWith("pr:"))
                return UiTokenType.ParentRight;

            if (strVal2.StartsWith("pb:"))
                return UiTokenType.ParentBottom;

            if (strVal2.StartsWith("sw:"))
                return UiTokenType.ScreenWidth;

            if (strVal2.StartsWith("sh:"))
                return UiTokenType.ScreenHeight;

            if (strVal2.StartsWith("sx:"))
                return UiTokenType.ScreenX;

            if (strVal2.StartsWith("sy:"))
                return UiTokenType.ScreenY;

            if (strVal2.StartsWith("sr:"))
                return UiTokenType.ScreenRight;

            if (strVal2.StartsWith("sb:"))
                return UiTokenType.ScreenBottom;

            if (strVal2.StartsWith("prevw:"))
                return UiTokenType.PrevWidth;

            if (strVal2.StartsWith("prevh:"))
                return UiTokenType.PrevHeight;

            if (strVal2.StartsWith("prevx:"))
                return UiTokenType.PrevX;

            if (strVal2.StartsWith("prevy:"))
                return UiTokenType.PrevY;

            if (strVal2.StartsWith("prevr:"))
                return UiTokenType.PrevRight;

            if (strVal2.StartsWith("prevb:"))
                return UiTokenType.PrevBottom;

            if (strVal2.StartsWith("cs:"))
            {
                return UiTokenType.CSharp;
            }

            if (strVal2.StartsWith("color:"))
            {
                return UiTokenType.Color;
            }

            if (strVal2.StartsWith("colors:"))
            {
                return UiTokenType.MultiColor;
            }

            // A leading '@' forces a plain string even when the rest would match a keyword, number
            // or lambda below.
            if (strVal2.StartsWith("@"))
            {
                return UiTokenType.String;
            }

            if (strVal2.StartsWith("m:"))
            {
                return UiTokenType.Markup;
            }

            if (strVal2.StartsWith("html:"))
            {
                return UiTokenType.HTML;
            }


            // Keywords must match exactly, without surrounding spaces, whereas the patterns below
            // run on trimmed text.
            if (strVal2 == "true")
                return UiTokenType.Value;

            if (strVal2 == "false")
                return UiTokenType.Value;

            if (strVal2 == "null")
                return UiTokenType.Value;

            // Same number pattern as GetValue, so anything matched here can be parsed there.
            if (new Brivizo.Text.Regex("^((0[xX][0-9a-fA-F]+)|(#[0-9a-fA-F]+)|(-?\\d+)|(-?\\d+\\.\\d+))$").Exec(strVal2.Trim()).Success)
                return UiTokenType.Value;

            // A lambda such as "(x) => { Foo(x); }" passes as a Value; its parameters can't
            // contain ')' and its body can't contain '}'.
            if (new Brivizo.Text.Regex("^\\s*\\([^\\)]*\\)\\s*=>\\s*{[^}]*}\\s*$").Exec(strVal2.Trim()).Success)
                return UiTokenType.Value;

            return UiTokenType.String;
        }

        public static string HtmlToMarkup(string html)
        {
            return Brivizo.Text.Markup.FromLocalizableHtml(html);
        }
    }
}
