/*
 * Holds one node of a parsed widget tree: its properties, children, and links to its parent and to
 * the previous and next widget, plus lazily filled name, type and random id. The widget with no
 * Parent is the root and always reads as "this". The naming members build paths from the root for
 * generated code, either with a separator or with a prefix and suffix around each name. Default
 * names draw on one ID generator shared by all instances, only when Name is read without having
 * been set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brivizo;

namespace WidgetGenerator.Parsing
{
    public class UiWidget
    {
        /// <summary>
        /// Shared by every instance; Name draws an ID from it only when no name was set.
        /// </summary>
        static IDGenerator idGen = new IDGenerator();

        private string name;
        private string type;
        private string guid;

        public List<UiProperty> Properties { get; set; }
        public List<UiWidget> Children { get; set; }
        public UiWidget Parent { get; set; }
        public UiWidget Prev { get; set; }
        public UiWidget Next { get; set; }

        /// <summary>
        /// Only stores the links; it does not add this widget to the parent's Children or set Next
        /// on prev.
        /// </summary>
        public UiWidget(string type = null, string baseCls = null, UiWidget parent = null, UiWidget prev = null)
        {
            this.type = type;
            Properties = new List<UiProperty>();
            Children = new List<UiWidget>();
            Parent = parent;
            Prev = prev;
        }

        public override string ToString()
        {
            return (Type ?? "UnknownType") + ": " + Name;
        }

        /// <summary>
        /// Builds the dotted path from the outermost ancestor inwards, then this widget's own name.
        /// The root's name is "this" and is skipped unless includeThis is set.
        /// </summary>
        public string GetFullName(string seperator, bool includeThis = true, string namePrefix = null)
        {
            // For root, A, B with "." and namePrefix "m_": includeThis false gives "m_A.B", true
            // gives "this.A.B"; the prefix goes only before the first written segment and never
            // before "this".
            var result = new StringBuilder();

            var widget = this;
            var ancestors = new Stack<UiWidget>();
            while ((widget = widget.Parent) != null)
                ancestors.Push(widget);

            while (ancestors.Count > 0)
            {
                widget = ancestors.Pop();
                if (widget.RelativeName != "this" | includeThis)
                {
                    if (result.Length > 0)
                    {
                        result.Append(seperator);
                    }
                    else if (namePrefix != null && widget.RelativeName != "this")
                    {
                        result.Append(namePrefix);
                    }
                    result.Append(widget.RelativeName);
                }
            }

            // The widget's own name is always added, so calling this on the root returns "this"
            // even with includeThis false.
            if (result.Length > 0)
            {
                result.Append(seperator);
            }
            else if (namePrefix != null && RelativeName != "this")
            {
                result.Append(namePrefix);
            }
            result.Append(RelativeName);
            return result.ToString();
        }

        /// <summary>
        /// Unlike the overload above, namePrefix is written first in every case, and each segment,
        /// this widget's own included, is wrapped as prefix + name + suffix: for root, A, B with
        /// "[" and "]" this gives "[this][A][B]", or "[A][B]" with includeThis false.
        /// </summary>
        public string GetFullName(string prefix, string suffix, bool includeThis = true, string namePrefix = null)
        {
            var result = new StringBuilder();
            var widget = this;

            if (namePrefix != null)
            {
                result.Append(namePrefix);
            }

            // Each ancestor goes in front of the nearer ones, so the path runs from the outermost.
            int start = result.Length;
            while ((widget = widget.Parent) != null)
            {
                if (widget.RelativeName != "this" | includeThis)
                {
                    result.Insert(start, prefix + widget.RelativeName + suffix);
                }
            }
            result.Append(prefix);
            result.Append(RelativeName);
            result.Append(suffix);
            return result.ToString();
        }

        /// <summary>
        /// Same conventions as ParentName, but gives the parent's full path without the root: for
        /// root, A, B, C, calling it on C with "." gives "A.B".
        /// </summary>
        public string GetFullParentName(string seperator, string namePrefix = null)
        {
            if (Parent == null)
            {
                return "null";
            }
            if (Parent.Parent == null)
            {
                return "this";
            }

            return Parent.GetFullName(seperator, false, namePrefix);
        }

        /// <summary>
        /// The root is always "this", whatever its Name.
        /// </summary>
        public string RelativeName
        {
            get
            {
                if (Parent == null)
                {
                    return "this";
                }
                else
                {
                    return Name;
                }
            }
        }

        /// <summary>
        /// "null" for the root and "this" for its direct children; otherwise the parent's Name
        /// only, not its path.
        /// </summary>
        public string ParentName
        {
            get
            {
                if (Parent == null)
                {
                    return "null";
                }

                if (Parent.Parent == null)
                {
                    return "this";
                }
                else
                {
                    return Parent.Name;
                }
            }
        }

        /// <summary>
        ///     Get/Set the Name property.
        /// </summary>
        public string Name
        {
            // Generated once on first read and then kept, as "_" + Type + the next ID; setting
            // null makes the next read generate a new one.
            get
            {
                if (name == null)
                {
                    name = "_" + (Type ?? "Unknown") + idGen.GetID();
                }

                return name;
            }
            set { name = value; }
        }

        /// <summary>
        ///     Get/Set the Type property.
        /// </summary>
        public string Type
        {
            // Never returns null: a missing or null type reads as "Widget".
            get
            {
                if (type == null)
                {
                    type = "Widget";
                }

                return type;
            }
            set { type = value; }
        }

        /// <summary>
        ///     Get/Set the Predefined property.
        /// </summary>
        public bool Predefined { get; set; }

        public string RandomId
        {
            get
            {
                // Created on first read from a new GUID with hyphens removed, then kept for the
                // widget's lifetime.
                if (guid == null)
                {
                    guid = Guid.NewGuid().ToStringInvariant().Replace("-", "");
                }

                return guid;
            }
        }

        public UiWidget BaseWidget
        {
            get
            {
                var widget = this;
                while (widget.Parent != null)
                {
                    widget = widget.Parent;
                }
                return widget;
            }
        }

        public IEnumerable<UiWidget> FlattenedChildren
        {
            // Depth-first, each child before its own descendants, evaluated lazily through nested
            // iterators; changing a Children list while enumerating throws.
            get
            {
                foreach (var child in Children)
                {
                    yield return child;

                    foreach (var grandchild in child.FlattenedChildren)
                    {
                        yield return grandchild;
                    }
                }
            }
        }
    }
}
