/*
 * Defines the value, property and error types used when a widget layout is read from dictionaries
 * of loose values. UiProperty uppercases the first letter of a key and wraps the raw value in a
 * UiPropertyValue together with its path and name. Localizable values read name, text, description
 * and allowmarkup keys, handing type detection and conversion of the text to UiPropertyValue.
 * UiPropertyValueType converts implicitly to and from string, so a plain string becomes a
 * UiPropertyValueString.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;

namespace WidgetGenerator.Parsing
{
    public class UiPropertyValueLocalizable : UiPropertyValueType
    {
        public string Name;
        public string Text;
        public string Description;
        public bool AllowMarkup;
        private UiTokenType type;

        public UiPropertyValueLocalizable(string propName, Dictionary<string, object> dict)
        {
            // Copying with a case-insensitive comparer lets "Text" and "text" both match, and
            // leaves the caller's dictionary unchanged.
            dict = new Dictionary<string,object>(dict, StringHelper.CaseInsensitiveComparer);

            if (dict.ContainsKey("name"))
            {
                Name = dict["name"].ToStringInvariant().Trim();
            }
            else
            {
                // With no explicit name key, the owning property's name is used.
                Name = propName; 
            }
            if (dict.ContainsKey("text"))
            {
                string str = UiPropertyValue.GetString(dict["text"]);
                this.type = UiPropertyValue.ParseType(dict["text"], null, str);
                switch (this.type)
                {
                    case UiTokenType.String:
                        break;
                    case UiTokenType.PragmaMemberPath:
                    case UiTokenType.PragmaLocPath:
                        this.AllowMarkup = true;
                        break;
                    default:
                        throw new FormatException("Invalid property type for text in property " + propName + ": " + this.type);
                }
                this.Text = (string)UiPropertyValue.ParseValue(str, null, this.type);
            }
            if (dict.ContainsKey("description"))
            {
                // The description is always parsed as a String, with "@" put before the trimmed
                // value.
                this.Description = (string)UiPropertyValue.ParseValue("@" + (dict["description"]).ToStringInvariant().Trim(), null, UiTokenType.String);
            }
            bool ao;
            if(dict.ContainsKey("allowmarkup") && bool.TryParse(dict["allowmarkup"].ToStringInvariant(), out ao ))
            {
                this.AllowMarkup = ao || this.AllowMarkup;
            }
        }

        public override String ToString()
        {
            return Text;
        }
    }

    public class UiPropertyValueString : UiPropertyValueType
    {
        public readonly string String;

        public UiPropertyValueString(string s)
        {
            this.String = s;
        }

        public override string ToString()
        {
            return String;
        }
    }

    public class UiPropertyValueType
    {
        public static implicit operator string(UiPropertyValueType vt)
        {
            // Uses the subclass ToString, so a localizable value converts to its Text.
            return vt.ToString();
        }
        public static implicit operator UiPropertyValueType(String s)
        {
            return new UiPropertyValueString(s);
        }
    }

    public class UiLayoutException : Exception
    {
        /// <summary>
        /// Format arguments are ordered so the widget shows as "Type:FullName", with UnknownType
        /// when the type is null.
        /// </summary>
        public UiLayoutException(UiWidget widget, UiProperty prop, string reason) : this(string.Format("Invalid property '{0}' in widget '{2}:{1}' with value '{3}': {4}", prop.Name, widget.GetFullName("."), widget.Type ?? "UnknownType", prop.Value, reason)) { }

        public UiLayoutException() { }

        public UiLayoutException(string message) : base(message) { }

        public UiLayoutException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class UiProperty
    {
		public string Name;

        public UiPropertyValue Value;

		public UiProperty(string name, object value, string path)
		{
			// UI names should be uppercase
			name = name.Substring(0, 1).ToUpperInvariant() + name.Substring(1);
			// Only the first character changes, so "width" becomes "Width" and the rest keeps its
			// case.
			this.Name = name;

            this.Value = new UiPropertyValue(value, path, this.Name);
		}

		public override string ToString() 
        {
			return Name + ": " + Value;
		}
	}
}
