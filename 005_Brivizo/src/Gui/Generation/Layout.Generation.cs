/*
 * Turns a tree of widget descriptions into the pieces of Lua text that a layout script is built
 * from. UiWidget holds a widget's type, name, properties and children, with links to its parent
 * and its previous sibling. UiProperty lowercases the first letter of a property name and wraps
 * its text in a UiPropertyValue. UiPropertyValue picks a token type from the text's prefix or
 * shape and converts the text into a Lua expression: a parent or sibling reference, raw Lua, a
 * quoted string, a number or a colour. UiLayoutException reports a property that cannot be used,
 * naming the widget by type and dotted full name.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Brivizo.Gui.Generation
{
	public class UiLayoutException : Luna.LuaException
	{
		/// <summary>
		/// Produces text such as "Invalid property 'width' in widget 'Rectangle:panel.box' with
		/// value '...': reason"; the type (slot 2) is printed before the full name (slot 1), and
		/// reading the full name can assign generated names to the widget and its ancestors.
		/// </summary>
		public UiLayoutException(UiWidget widget, UiProperty prop, string reason)
			: this(string.Format("Invalid property '{0}' in widget '{2}:{1}' with value '{3}': {4}",
				prop.Name, widget.GetFullName("."), widget.Type, prop.Value, reason))
		{
		}

		public UiLayoutException() : base() { }
		public UiLayoutException(string message) : base(message) { }
		public UiLayoutException(string message, Exception innerException) : base(message, innerException) { }
		public UiLayoutException(string message, string traceback) : base(message, traceback) { }
		public UiLayoutException(string message, string traceback, Exception innerException) : base(message, traceback, innerException) { }
	}

	public class UiProperty
	{
		public string Name;
		public UiPropertyValue Value;

		/// <summary>
		/// Only the first character is lowercased, so "Width" becomes "width" and "BackColor"
		/// becomes "backColor"; an empty name makes Substring throw, so names need at least one
		/// character.
		/// </summary>
		public UiProperty(string name, string value)
		{
			name = name.ToLowerInvariant().Substring(0, 1) + name.Substring(1);
			Name = name;
			Value = new UiPropertyValue(value);
		}

		public override string ToString()
		{
			return Name + ": " + Value;
		}
	}

	public struct UiPropertyValue
	{
		public readonly string RawValue;
		public readonly UiTokenType Type;

		/// <summary>
		/// Lua expression produced from RawValue by ParseValue, for example "this.parent.width *
		/// 0.5" for the raw text "pw:0.5".
		/// </summary>
		public readonly string Value;

		public UiPropertyValue(string value)
		{
			// Type is worked out before Value because ParseValue chooses its conversion by type.
			RawValue = value;
			Type = ParseType(value);
			Value = ParseValue(value, Type);
		}

		public UiPropertyValue(string value, UiTokenType type)
		{
			this.RawValue = value;
			this.Type = type;
			Value = ParseValue(value, type);
		}

		public override string ToString()
		{
			return Value;
		}

		/// <summary>
		/// Each prefixed case cuts its prefix off by length before converting, so the prefix checks
		/// in ParseType must match the lengths used here; String and any unknown type are quoted
		/// and escaped.
		/// </summary>
		public static string ParseValue(string value, UiTokenType type)
		{
			switch (type)
			{
				case UiTokenType.ParentX:
					return TransformReference(value, "px:", "this.parent.x");
				case UiTokenType.ParentY:
					return TransformReference(value, "py:", "this.parent.y");
				case UiTokenType.ParentRight:
					return TransformReference(value, "pr:", "(this.parent.x + this.parent.width)");
				case UiTokenType.ParentBottom:
					return TransformReference(value, "pb:", "(this.parent.y + this.parent.height)");
				case UiTokenType.ParentWidth:
					return TransformReference(value, "pw:", "this.parent.width");
				case UiTokenType.ParentHeight:
					return TransformReference(value, "ph:", "this.parent.height");
				case UiTokenType.PrevWidth:
					return TransformReference(value, "prevw:", "this.prev.width");
				case UiTokenType.PrevHeight:
					return TransformReference(value, "prevh:", "this.prev.height");
				case UiTokenType.PrevX:
					return TransformReference(value, "prevx:", "this.prev.x");
				case UiTokenType.PrevY:
					return TransformReference(value, "prevy:", "this.prev.y");
				case UiTokenType.PrevRight:
					return TransformReference(value, "prevr:", "(this.prev.x + this.prev.width)");
				case UiTokenType.PrevBottom:
					return TransformReference(value, "prevb:", "(this.prev.y + this.prev.height)");
				case UiTokenType.Lua:
					// Drops the four characters of "lua:" and inserts the rest verbatim, so "lua:
					// x + 1" becomes "x + 1".
					return value.Substring(4).Trim();
				case UiTokenType.RawString:
					return "\"" + EscapeQuotes(value.Substring(1)) + "\"";
				case UiTokenType.Color:
					// "color:red" passes "red" to GetColor and emits the packed colour as
					// invariant text.
					return GetColor(value.Substring(6)).ToStringInvariant();
				case UiTokenType.MultiColor:
					return GetColors(value.Substring(7));
				case UiTokenType.Value:
					// Text that GetValue rejects ends up as 0 here.
					return GetValue(value).ToStringInvariant();
				case UiTokenType.String:
				default:
					return "\"" + EscapeQuotes(value) + "\"";
			}
		}

		public static double GetValue(string value)
		{
			double num;
			GetValue(value, out num);
			return num;
		}

		/// <summary>
		/// Accepts 0x hex, #hex colours, integers and decimals. Text that does not match gives 0,
		/// while a # form of disallowed length or any hex that fails to parse gives packed black;
		/// both return false.
		/// </summary>
		public static bool GetValue(string value, out double number)
		{
			var numberRegex = new Text.Regex(@"^((0[xX][0-9a-fA-F]+)|(#[0-9a-fA-F]+)|(\d+)|(\d+\.\d+))$");

			// Lowercasing lets "0X1F" and "#ABC" match the same way as their lowercase forms.
			string val = @value.ToLowerInvariant().Trim();

			Text.Match m = numberRegex.Exec(val);
			if (!m.Success)
			{
				number = 0;
				return false;
			}

			if (m.Value.StartsWith("#") || m.Value.StartsWith("0x"))
			{
				string hexStr;
				bool hasHash = m.Value.StartsWith("#");
				if (hasHash)
				{
					var str = m.Value.Substring(1);
					// Only 3, 4, 6 or 8 hex digits are accepted after "#".
					if (str.Length < 3 ||
						str.Length == 5 || str.Length == 7 || // the others are not
						str.Length > 8) // we only permit a single alpha byte as well
					{
						number = Color.Black.Packed;
						return false;
					}

					hexStr = "";
					// Mimic CSS
					if (str.Length <= 4)
					{
						// Short forms double each digit and reverse the order: "#abc" gives
						// "ccbbaa", and the alpha step below makes it "ffccbbaa".
						for (int i = str.Length - 1; i >= 0; i--)
						{
							hexStr += new string(str[i], 2);
						}
					}
					else
					{
						// Long forms reverse the byte pairs: "#112233" gives "332211", which
						// becomes "ff332211"; "#11223344" gives "44332211".
						for (int i = str.Length - 2; i >= 0; i -= 2)
						{
							hexStr += str.Substring(i, 2);
						}
					}
					// Only the 3- and 6-digit forms come out as six characters, and they get "ff"
					// as the leading byte.
					if (hexStr.Length == 6)
					{
						hexStr = "ff" + hexStr;
					}
				}
				else
				{
					// "0x" values are taken as written, with no reordering and no alpha added.
					hexStr = m.Value.Substring(2);
				}

				try
				{
					// Hex parsing keeps the bit pattern, so eight digits with the top bit set give
					// a negative int; more than eight digits overflow and are caught below.
					number = int.Parse(hexStr, System.Globalization.NumberStyles.HexNumber);
					return true;
				}
				catch
				{
					number = Color.Black.Packed;
					return false;
				}
			}
			else
			{
				try
				{
					// The invariant culture makes "1.5" read the same on every system locale.
					number = double.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
					return true;
				}
				catch
				{
					number = 0;
					return false;
				}
			}
		}

		public static string GetColors(string value)
		{
			var segments = value.Split(',');
			int[] parts;
			// Anything other than exactly four comma-separated colours collapses to a single black
			// entry passed to Brivizo.Colors.new.
			if (segments.Length != 4)
				parts = new[] { Color.Black.Packed };
			else
			{
				parts = new int[segments.Length];
				for (int i = 0; i < segments.Length; i++)
				{
					parts[i] = GetColor(segments[i]);
				}
			}
			var sb = new StringBuilder();
			foreach (var part in parts)
			{
				// Joins the packed values with ", ", so four colours produce
				// "Brivizo.Colors.new(a, b, c, d)".
				sb.Append(sb.Length > 0 ? ", " + part.ToStringInvariant() : part.ToStringInvariant());
			}
			return "Brivizo.Colors.new(" + sb.ToStringInvariant() + ")";
		}

		/// <summary>
		/// Tries a colour name first, then a number, then falls back to packed black; for example
		/// "0x10" gives 16.
		/// </summary>
		public static int GetColor(string value)
		{
			Color? color = Color.FromName(value.Trim());
			double num;
			if (color.HasValue)
			{
				var c = color.Value;
				return c.Packed;
			}
			else if (GetValue(value, out num))
			{
				// The cast drops any fraction, so "12.7" gives 12.
				return (int)num;
			}
			else
			{
				return Color.Black.Packed;
			}
		}

		/// <summary>
		/// Turns an optional trailing operand into arithmetic on the reference. "pw:0.5" gives
		/// "this.parent.width * 0.5", "pw:+10" gives "this.parent.width +10", and "pw:%3" gives
		/// "math.fmod(this.parent.width, 3)".
		/// </summary>
		public static string TransformReference(string value, string prefix, string reference)
		{
			var r = new Text.Regex("^(?:" + prefix + "\\s*)([*/+%\\-]?\\s*((\\d+)|(\\d+\\.\\d+)))$");

			Text.Match m = r.Exec(value);
			if (m.Success && m.Groups.Length > 2)
			{
				// A bare number with no operator scales the reference.
				if (m.Groups[1][0].IsDigit())
				{
					return reference + " * " + m.Groups[1];
				}
				else if (m.Groups[1][0] == '%')
				{
					// "%" is mapped to math.fmod, with the operator dropped and the operand
					// trimmed.
					return "math.fmod(" + reference + ", " + m.Groups[1].Substring(1).Trim() + ")";
				}
				else
				{
					// Any other operator is copied as written, including its spacing.
					return reference + " " + m.Groups[1];
				}
			}

			// A bare prefix, or an operand the pattern rejects, gives the reference scaled by 1.0.
			return reference + " * 1.0";
		}

		/// <summary>
		/// Adds a backslash before every double quote that does not already have one, so say "hi"
		/// becomes say \"hi\", while a\"b is left as it is.
		/// </summary>
		public static string EscapeQuotes(string value)
		{
			StringBuilder sb = new StringBuilder();
			int start = 0;
			int searchStart = 0;
			int index;
			int len;
			while ((index = value.IndexOf('"', searchStart)) > -1)
			{
				bool insertEscape = true;
				if (index > 0)
				{
					insertEscape = value[index - 1] != '\\';
				}

				if (insertEscape)
				{
					len = index - start;
					if (len > 0)
					{
						sb.Append(value.Substring(start, len));
					}
					sb.Append("\\\"");
					start = index + 1;
				}
				// The search moves past every quote, escaped or not, so the loop always advances
				// and ends.
				searchStart = index + 1;
			}
			len = value.Length - start;
			if (len > 0)
			{
				sb.Append(value.Substring(start, len));
			}
			return sb.ToString();
		}

		public static UiTokenType ParseType(string value)
		{
			// Prefixes are compared in lowercase, so "PW:" is typed the same as "pw:".
			value = value.ToLowerInvariant();

			if (value.StartsWith("pw:")) return UiTokenType.ParentWidth;
			if (value.StartsWith("ph:")) return UiTokenType.ParentHeight;
			if (value.StartsWith("px:")) return UiTokenType.ParentX;
			if (value.StartsWith("py:")) return UiTokenType.ParentY;
			if (value.StartsWith("pr:")) return UiTokenType.ParentRight;
			if (value.StartsWith("pb:")) return UiTokenType.ParentBottom;

			if (value.StartsWith("prevw:")) return UiTokenType.PrevWidth;
			if (value.StartsWith("prevh:")) return UiTokenType.PrevHeight;
			if (value.StartsWith("prevx:")) return UiTokenType.PrevX;
			if (value.StartsWith("prevy:")) return UiTokenType.PrevY;
			if (value.StartsWith("prevr:")) return UiTokenType.PrevRight;
			if (value.StartsWith("prevb:")) return UiTokenType.PrevBottom;

			if (value.StartsWith("lua:")) return UiTokenType.Lua;
			if (value.StartsWith("color:")) return UiTokenType.Color;
			if (value.StartsWith("colors:")) return UiTokenType.MultiColor;

			if (value.StartsWith("@")) return UiTokenType.RawString;

			// Uses the same pattern as GetValue, so a value typed Value here is one that GetValue
			// accepts.
			var numberRegex = new Text.Regex(@"^((0[xX][0-9a-fA-F]+)|(#[0-9a-fA-F]+)|(\d+)|(\d+\.\d+))$");
			Text.Match m = numberRegex.Exec(value.Trim());
			if (m.Success)
			{
				return UiTokenType.Value;
			}

			return UiTokenType.String;
		}
	}

	public class UiWidget
	{
		/// <summary>
		/// Shared by all UiWidget instances, so every generated name draws from one sequence.
		/// </summary>
		static IDGenerator idGen = new IDGenerator();
		string name;
		/// <summary>
		/// The type of the widget
		/// </summary>
		/// <value>The type.</value>
		public string Type { get; set; }
		/// <summary>
		/// The list of properties on this widget.
		/// </summary>
		/// <value>The properties.</value>
		public List<UiProperty> Properties { get; set; }
		/// <summary>
		/// The child widgets.
		/// </summary>
		/// <value>The children.</value>
		public List<UiWidget> Children { get; set; }
		/// <summary>
		/// The parent widget.
		/// </summary>
		/// <value>The parent.</value>
		public UiWidget Parent { get; set; }
		/// <summary>
		/// The previous widget that was layed out.
		/// </summary>
		/// <value>The previous.</value>
		public UiWidget Prev { get; set; }

		/// <summary>
		/// Set from EmptyMethodAttribute on a built-in type's Layout or Render; when set, the
		/// generated Lua leaves out the matching call.
		/// </summary>
		public bool SkipLayout { get; set; }
		public bool SkipRender { get; set; }

		public UiWidget(string type, UiWidget parent, UiWidget prev)
		{
			this.Type = type;
			Properties = new List<UiProperty>();
			Children = new List<UiWidget>();
			this.Parent = parent;
			this.Prev = prev;
		}

		public override string ToString()
		{
			return Type + ": " + Name;
		}

		public string GetFullName(string seperator)
		{
			StringBuilder sb = new StringBuilder();
			UiWidget widget = this;
			// Parent names are added outermost first, so for a grandchild the result reads
			// grandparent.parent.self.
			var ancestors = new Stack<UiWidget>();
			while ((widget = widget.Parent) != null)
				ancestors.Push(widget);
			while (ancestors.Count > 0)
			{
				widget = ancestors.Pop();
				if (sb.Length > 0)
				{
					sb.Append(seperator);
				}
				sb.Append(widget.Name);
			}

			if (sb.Length > 0)
			{
				sb.Append(seperator);
			}
			sb.Append(Name);
			return sb.ToString();
		}

		/// <summary>
		/// A name is generated the first time it is read, for example "RectangleID3", and then
		/// stays fixed unless it is assigned.
		/// </summary>
		public string Name
		{
			get
			{
				if (name == null)
				{
					name = Type + "ID" + idGen.GetID();
				}
				return name;
			}

			set
			{
				name = value;
			}
		}
	}
}
