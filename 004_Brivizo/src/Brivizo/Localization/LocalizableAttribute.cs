/*
 * Marks one field, not inherited, as localizable, recording whether its text may contain markup
 * and an optional note.
 */
using System;

namespace Brivizo.Localization {
    [AttributeUsage(AttributeTargets.Field, AllowMultiple=false, Inherited=false)]
    public class LocalizableAttribute : Attribute {
        public string Description { get; protected set; }
        public bool AllowMarkup { get; protected set; }
        
        /// <summary>
        /// Both values are fixed here; the protected setters leave only subclasses able to change
        /// them.
        /// </summary>
        public LocalizableAttribute(bool allowMarkup, string description = null) {
            Description = description;
            AllowMarkup = allowMarkup;
        }

        /// <summary>
        /// Text without markup, with an optional note for translators.
        /// </summary>
        public LocalizableAttribute(string description = null) : this(false, description) {
        }
    }
}
