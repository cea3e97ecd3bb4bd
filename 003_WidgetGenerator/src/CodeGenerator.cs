/*
 * Turns a widget description file into the source text of a widget class. CodeFromFile reads the
 * JSON, and ParseWidget builds a UiWidget tree in which siblings are linked through Prev and Next.
 * The tree goes to a WidgetTemplate along with a manifest and a using block. Most of the other Gen
 * methods walk that tree and return one section of generated C#: member declarations, constants,
 * child creation with callback wiring, and per-widget property assignments. Some names are written
 * by one section and read by another, such as the constant names in GenConstants and
 * GenWidgetLayout. Both sides build these names from the same GetFullName call and RandomId, so
 * the two must change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brivizo.Gui;
using WidgetGenerator.Parsing;
using Brivizo.Serialization;
using System.Text;
using System.Threading;
using Brivizo.Text;

namespace WidgetGenerator
{
    public static class CodeGenerator
    {
        /// <summary>
        /// GenUsing always writes these namespaces first and drops them from the caller's list so
        /// they are not written twice.
        /// </summary>
        private static readonly List<string> defaultUsing = new List<string>
        {
            "System",
            "System.Text",
            "System.Collections.Generic"
        };
        private const string fmtUsing = "using {0};\n";
        private const string fmtChildCall = "            {0}.{1}(context);\n";
        private const string fmtProp = "            {0}.{1} = {2};\n";
        private const string fmtPropWithComment = "            {0}.{1} = {2}; // {3}\n";
        /// <summary>
        /// Placeholder 3 is the expression for the parent that receives the child, 0 is the child's
        /// name, 1 its type and 2 the constructor argument. string.Format ignores any further
        /// arguments passed.
        /// </summary>
        private const string fmtChild = "            {3}.AddChild(\"{0}\", new {1}({2}));\n";
        /// <summary>
        /// Reads the child back out of its parent's Children by name and casts it to its declared
        /// type.
        /// </summary>
        private const string fmtChildRef = "            {3} = ({1}){2}.Children[\"{0}\"];\n";
        /// <summary>
        /// Doubled braces are literal braces under string.Format, so this produces a line such as
        /// "private Button x { get; set; }".
        /// </summary>
        private const string fmtMember = "        private {1} {0} {{ get; set; }}\n";
        private const string fmtReadOnly = "        private readonly {1} {0} = {2};\n";
        private const string fmtStaticReadOnly = "        private static readonly {1} {0} = {2};\n";
        private const string fmtPublicStatic = "        public static {1} {0} = {2};\n";
        /// <summary>
        /// Placeholder 0 is a C# bool literal. Placeholder 1 is either the word null or the
        /// description exactly as given, with no quotes added.
        /// </summary>
        private const string fmtLocalizableAttribute = "        [Brivizo.Localization.Localizable({0}, {1})]\n";
        private const string fmtRenderGuardStart = "            if ({0}) {{\n";
        /// <summary>
        /// Formats to a single closing brace.
        /// </summary>
        private const string fmtRenderGuardEnd = "            }}\n";

/// <summary>
/// Placeholder 0 is the namespace, 1 the class and constructor name, 2 the base class, 8 the
/// context type that the typed Layout and Render overloads cast to, and 4, 5 and 6 the constructor,
/// Layout and Render bodies. Doubled braces become literal braces.
/// </summary>
internal const string fmtMain =
@"{10}
{7}
namespace {0} {{
    public class {1} : {2} {{
{3}
{9}
        public {1}(" + "IWidget" + @" parent)
            : base(parent) {{
{4}        }}

        public override void Layout(" + "IGuiContext" + @" context) {{
            Layout(({8})context);
        }}

        public virtual void Layout({8} context) {{
{5}        }}

        public override void Render(" + "IGuiContext" + @" context) {{
            Render(({8})context);
        }}

        public virtual void Render({8} context) {{
{6}        }}
    }}
}}";


        public static string CodeFromFile(string file, string contextType, string ns, List<string> namespaces)
        {
            WidgetJson widgetJson = null;
            // Reading and parsing are tried up to ten times, with a 10 ms pause after each
            // failure, so a failure that does not repeat is tolerated. The tenth failure is
            // rethrown after about 90 ms of waiting in total.
            for (int i = 0, count = 10; i < count; i++)
            {
                try
                {
                    widgetJson = Json.Convert<WidgetJson>(Brivizo.Serialization.Json.Parse(File.ReadAllText(file)));
                    break;
                }
                catch (Exception)
                {
                    if (i == count - 1)
                        throw;
                    System.Threading.Thread.Sleep(10);
                    continue;
                }
            }
            string clazz = widgetJson.Class;
            // A description without a Base gets the Widget class as its base.
            string baseClazz = widgetJson.Base ?? "Widget";
            // The root is parsed with no parent or previous sibling. The file's directory is
            // handed to every UiProperty created anywhere in the tree.
            UiWidget ui = ParseWidget(widgetJson.Properties, null, null, Path.GetDirectoryName(file));
            var template = new WidgetTemplate()
            {
                Context = contextType,
                Manifest = GenManifest(ui),
                Usings = GenUsing(namespaces),
                Namespace = ns,
                Widget = ui,
                ClassName = clazz,
                BaseClass = baseClazz,
            };
            return template.TransformText();
        }

        /// <summary>
        /// Returns comment lines naming every external file referenced by any property in the tree.
        /// Each file appears once because a HashSet gathers them, but HashSet gives no ordering
        /// guarantee, so the line order is not fixed.
        /// </summary>
        public static string GenManifest(UiWidget widget)
        {
            StringBuilder b = new StringBuilder();

            b.AppendLine("// External file manifest:");
            HashSet<string> extFiles = new HashSet<string>();
            GenWidgetManifest(widget, extFiles);
            foreach (var extFile in extFiles)
            {
                b.AppendLine(string.Format("//   File: {0}", extFile));
            }

            return b.ToString();
        }

        /// <summary>
        /// Adds the ExternalFiles of this widget's properties to the shared set, then recurses
        /// depth first into every descendant.
        /// </summary>
        public static void GenWidgetManifest(UiWidget widget, HashSet<string> extFiles)
        {
            foreach (var prop in widget.Properties)
            {
                foreach (var extFile in prop.Value.ExternalFiles)
                {
                    extFiles.Add(extFile);
                }
            }

            foreach (var child in widget.Children)
            {
                GenWidgetManifest(child, extFiles);
            }
        }

        /// <summary>
        /// The defaults are written first, then the remaining caller namespaces in list order. For
        /// example, ["System", "Foo"] yields using lines for System, System.Text,
        /// System.Collections.Generic and then Foo, and leaves the caller's list as ["Foo"].
        /// List.Remove drops only the first occurrence, so a default listed twice by the caller is
        /// written twice.
        /// </summary>
        public static string GenUsing(List<string> namespaces)
        {
            StringBuilder builder = new StringBuilder();

            foreach (var ns in defaultUsing)
            {
                if (namespaces.Contains(ns))
                {
                    namespaces.Remove(ns);
                }

                builder.AppendFormat(fmtUsing, ns);
            }

            foreach (var ns in namespaces)
            {
                builder.AppendFormat(fmtUsing, ns);
            }
            
            return builder.ToString();
        }

        public static string GenWidgetRender(UiWidget widget)
        {
            StringBuilder builder = new StringBuilder();

            return builder.ToString();
        }

        /// <summary>
        /// Emits one assignment per property of this widget, targeting its generated member. How
        /// the right-hand side is built depends on the token type of the value.
        /// </summary>
        public static string GenWidgetLayout(UiWidget widget)
        {
            StringBuilder builder = new StringBuilder();

            string name = widget.GetFullName("_", false, "@");

            foreach (var prop in widget.Properties)
            {
                UiTokenType type = prop.Value.Type;

                switch (type)
                {
                    case UiTokenType.ParentX:
                    case UiTokenType.ParentY:
                    case UiTokenType.ParentRight:
                    case UiTokenType.ParentBottom:
                    case UiTokenType.ParentWidth:
                    case UiTokenType.ParentHeight:
                        // $PARENT in the value becomes the parent's full member name.
                        builder.AppendFormat(fmtProp, name, prop.Name, prop.Value.ToString().Replace("$PARENT", widget.GetFullParentName("_", "@")));
                        break;
                    case UiTokenType.ScreenX:
                    case UiTokenType.ScreenY:
                    case UiTokenType.ScreenRight:
                    case UiTokenType.ScreenBottom:
                    case UiTokenType.ScreenWidth:
                    case UiTokenType.ScreenHeight:
                        builder.AppendFormat(fmtProp, name, prop.Name, prop.Value.ToString());
                        break;
                    case UiTokenType.PrevX:
                    case UiTokenType.PrevY:
                    case UiTokenType.PrevRight:
                    case UiTokenType.PrevBottom:
                    case UiTokenType.PrevWidth:
                    case UiTokenType.PrevHeight:
                        // $PREVIOUS becomes the full member name of the preceding sibling.
                        builder.AppendFormat(fmtProp, name, prop.Name, prop.Value.ToString().Replace("$PREVIOUS", widget.Prev.GetFullName("_", false, "@")));
                        break;
                    case UiTokenType.CSharp:
                        builder.AppendFormat(fmtProp, name, prop.Name, ReplaceCodeReferences(prop.Value.ToString(), widget));
                        break;
                    // A string value wrapped as "(" … "}", such as a lambda with a block body, is
                    // treated as code and has its references rewritten. Any other value is written
                    // as is.
                    case UiTokenType.Value:
                        if (prop.Value.Value is UiPropertyValueString && 
                            prop.Value.Value.ToString().StartsWith("(") && 
                            prop.Value.Value.ToString().EndsWith("}"))
                        {
                            builder.AppendFormat(fmtProp, name, prop.Name, ReplaceCodeReferences(prop.Value.ToString(), widget));
                        }
                        else
                        {
                            builder.AppendFormat(fmtProp, name, prop.Name, prop.Value);
                        }
                        break;
                    case UiTokenType.Markup:
                    case UiTokenType.HTML:
                        // Markup and HTML values are assigned from the static constant that
                        // GenConstants declares under this same name. The raw value is kept only
                        // as a trailing comment.
                        builder.AppendFormat(fmtPropWithComment, name, prop.Name, widget.GetFullName("_", false, "@") + "_Const_" + prop.Name + "_" + widget.RandomId, prop.Value);
                        break;
                    case UiTokenType.Localizable:
                        var lx = (UiPropertyValueLocalizable)prop.Value.Value;
                        // Assigns the public static field that GenConstants declares as the full
                        // name plus "_" plus the localizable's Name.
                        builder.AppendFormat(fmtPropWithComment, name, prop.Name, widget.GetFullName("_", false, "@") + "_" + lx.Name, "[Localizable] " + prop.Value);
                        break;
                    default:
                        builder.AppendFormat(fmtProp, name, prop.Name, prop.Value);
                        break;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Swaps the $self, $prev, $next and $parent tokens for generated member names, then passes
        /// the result through ReplaceNameReferences. A token counts only when it is not preceded by
        /// $ or a word character and not followed by a word character, so "$selfish" is left alone.
        /// </summary>
        public static string ReplaceCodeReferences(this string text, UiWidget widget)
        {
            var regex = new Brivizo.Text.Regex(@"(?:[^$\w]|^)((\$next)|(\$self)|(\$prev)|(\$parent))(?:[^\w]|$)", Brivizo.Text.RegexFlags.Compiled | Brivizo.Text.RegexFlags.IgnoreCase);
            StringBuilder builder = new StringBuilder(text.Length);

            int lastIndex = 0;
            foreach (Brivizo.Text.Match m in regex.Match(text))
            {
                if (!m.Success || m.Groups.Length == 0)
                {
                    continue;
                }

                // Copies the unmatched text between the previous match and this one.
                if (((int)m.Index - lastIndex) > 0)
                {
                    builder.Append(text, lastIndex, (int)m.Index - lastIndex);
                }
                // The matched text includes the boundary characters around the token. Only the
                // token inside it is swapped, so those characters survive. With no previous or
                // next sibling, $prev or $next stays as written.
                builder.Append(
                    m.Groups[0]
                        .Replace("$self", widget.GetFullName("_", false, "@"))
                        .Replace("$prev", widget.Prev != null ? widget.Prev.GetFullName("_", false, "@") : "$prev")
                        .Replace("$next", widget.Next != null ? widget.Next.GetFullName("_", false, "@") : "$next")
                        .Replace("$parent", widget.GetFullParentName("_", "@"))
                );
                lastIndex = (int)m.Index + m.Length;
            }

            if ((text.Length - lastIndex) > 0)
            {
                builder.Append(text, lastIndex, (int)text.Length - lastIndex);
            }

            string tex = builder.ToString();
            // "$$self" is never matched, because its inner "$self" is preceded by "$". Here the
            // doubled form becomes a literal token: "$$prev" in a value ends up as "$prev" in the
            // output.
            tex = tex.Replace("$$self", "$self");
            tex = tex.Replace("$$prev", "$prev");
            tex = tex.Replace("$$next", "$next");
            tex = tex.Replace("$$parent", "$parent");

            return tex.ReplaceNameReferences(widget);
        }

        public static string ReplaceNameReferences(this string text, UiWidget widget)
        {
            var regex = new Brivizo.Text.Regex(@"(?:[^@\w]|^)(@\w+)(?:[^\w]|$)", Brivizo.Text.RegexFlags.Compiled | Brivizo.Text.RegexFlags.IgnoreCase);
            StringBuilder builder = new StringBuilder(text.Length);
            UiWidget baseWidget = widget.BaseWidget;

            int lastIndex = 0;
            foreach (Brivizo.Text.Match m in regex.Match(text))
            {
                if (!m.Success || m.Groups.Length == 0)
                {
                    continue;
                }

                // Group 1 is the @ token alone, and stripping the @ gives the widget name to look
                // up.
                string name = m.Groups[1];
                string modName = name.Substring(1);
                string newName = WidgetNameFromID(modName, widget);

                // prefer the self-widget
                if (newName == null)
                {
                    newName = WidgetNameFromID(modName, baseWidget);
                }

                if (newName != null)
                {
                    if (m.Index - lastIndex > 0)
                    {
                        builder.Append(text, lastIndex, m.Index - lastIndex);
                    }
                    builder.Append(
                        m.Groups[0]
                            .Replace(name, newName)
                    );
                    lastIndex = m.Index + m.Length;
                }
            }

            if ((text.Length - lastIndex) > 0)
            {
                builder.Append(text, lastIndex, text.Length - lastIndex);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Searches the tree pre-order and returns the first widget whose Name equals name, or null
        /// if none does.
        /// </summary>
        public static string WidgetNameFromID(string name, UiWidget baseWidget)
        {
            if (baseWidget.Name == name)
            {
                return baseWidget.GetFullName("_", false, "@");
            }

            foreach (var widget in baseWidget.Children)
            {
                string res = WidgetNameFromID(name, widget);
                if (res != null)
                {
                    return res;
                }
            }

            return null;
        }

        /// <summary>
        /// Starts at the children, so no creation code is produced for the root widget itself.
        /// </summary>
        public static string GenChildren(UiWidget widget, string context)
        {
            StringBuilder builder = new StringBuilder();

            foreach (var child in widget.Children)
            {
                GenChild(child, context, builder);
            }
                
            return builder.ToString();
        }

        public static void GenChild(UiWidget widget, string context, StringBuilder builder)
        {
            builder.Append("\n");

            if (!widget.Predefined)
            {
                // A widget whose parent is the root is added to "this". Deeper widgets are added
                // to a Children[...] chain from "this" down to their parent, built by GetFullName.
                // Predefined widgets get no AddChild.
                builder.AppendFormat(fmtChild, widget.Name, widget.Type, widget.GetFullParentName("_", "@"), widget.Parent.Parent != null ? ("this" + widget.Parent.GetFullName(".Children[\"", "\"]", false)) : "this", widget.GetFullName("_", false, "@"));
            }
            // Every widget, predefined or not, is fetched back into its member, so predefined
            // children also become reachable.
            builder.AppendFormat(fmtChildRef, widget.Name, widget.Type, widget.Parent.Parent != null ? ("this" + widget.Parent.GetFullName(".Children[\"", "\"]", false)) : "this", widget.GetFullName("_", false, "@"));
            // Registers per-widget Layout_ and Render_ callbacks keyed by RandomId, casting the
            // context to the configured context type.
            builder.AppendFormat("            ((ICodeGeneratedWidget){0}).AddLayoutCallback(new DelegateWrapper<Action<IGuiContext>>(ctx => Layout_{1}(({2})ctx), this));\n", widget.GetFullName("_", false, "@"), widget.RandomId, context);
            builder.AppendFormat("            ((ICodeGeneratedWidget){0}).AddRenderCallback(new DelegateWrapper<Action<IGuiContext>>(ctx => Render_{1}(({2})ctx), this));\n", widget.GetFullName("_", false, "@"), widget.RandomId, context);

            // Recursing after the parent's own lines keeps the order pre-order, so each parent is
            // added before the Children chain of any of its children refers to it.
            foreach (var child in widget.Children)
            {
                GenChild(child, context, builder);
            }
        }

        /// <summary>
        /// Declares one private property per descendant, excluding the root.
        /// </summary>
        public static string GenMembers(UiWidget widget)
        {
            StringBuilder builder = new StringBuilder();

            foreach (var child in widget.Children)
            {
                GenMember(child, builder);
            }

            return builder.ToString();
        }

        public static void GenMember(UiWidget widget, StringBuilder builder)
        {
            builder.AppendFormat(fmtMember, widget.GetFullName("_", false, "@"), widget.Type);

            foreach (var child in widget.Children)
            {
                GenMember(child, builder);
            }
        }

        /// <summary>
        /// Covers descendants only, so the root widget's own Markup, HTML and Localizable
        /// properties get no constants here.
        /// </summary>
        public static string GenConstants(UiWidget widget)
        {
            StringBuilder builder = new StringBuilder();

            foreach (var child in widget.Children)
            {
                GenConstants(child, builder);
            }

            return builder.ToString();
        }

        public static void GenConstants(UiWidget widget, StringBuilder builder)
        {
            foreach (var prop in widget.Properties)
            {
                switch (prop.Value.Type)
                {
                    case UiTokenType.Markup:
                    case UiTokenType.HTML:
                        // Declares the static string constant that GenWidgetLayout assigns from,
                        // using the same name pattern.
                        builder.AppendFormat(fmtStaticReadOnly, widget.GetFullName("_", false, "@") + "_Const_" + prop.Name + "_" + widget.RandomId, "string", prop.Value);
                        break;
                    case UiTokenType.Localizable:
                        var lx = (UiPropertyValueLocalizable)prop.Value.Value;
                        // The attribute line lands directly above the field emitted next, so it
                        // applies to that field.
                        builder.AppendFormat(fmtLocalizableAttribute, lx.AllowMarkup ? "true" : "false", lx.Description.IsNullOrEmpty(true) ? "null" : lx.Description);
                        builder.AppendFormat(fmtPublicStatic, widget.GetFullName("_", false, "@") + "_" + lx.Name, "string", lx.Text);
                        break;
                    default:
                        break;
                }
            }

            foreach (var child in widget.Children)
            {
                GenConstants(child, builder);
            }
        }

        /// <summary>
        /// Builds one UiWidget from a JSON object and recurses into its children. Keys other than
        /// predefined, type, name and children become properties carrying the original key and the
        /// path.
        /// </summary>
        public static UiWidget ParseWidget(Dictionary<string, object> layout, UiWidget parent, UiWidget prev, string path)
        {
            UiWidget widget = new UiWidget(
                null,
                null,
                parent,
                prev
            );

            if (prev != null)
            {
                // Links siblings both ways, so $prev and $next can be resolved later.
                prev.Next = widget;
            }

            foreach (var pair in layout)
            {
                // Keys are matched case-insensitively, so "Type" and "TYPE" both set the type.
                switch (pair.Key.ToLowerInvariant())
                {
                    case "predefined":
                        bool pd;
                        // A value that does not parse as a bool leaves Predefined unchanged.
                        if (bool.TryParse(pair.Value.ToStringInvariant(), out pd))
                        {
                            widget.Predefined = pd;
                        }
                        break;
                    case "type":
                        widget.Type = pair.Value.ToStringInvariant();
                        break;
                    case "name":
                        widget.Name = pair.Value.ToStringInvariant();
                        break;
                    case "children":
                        var children = pair.Value as List<object>;
                        if (children != null)
                        {
                            foreach (object child in children)
                            {
                                // Entries of the children list that are not JSON objects are
                                // skipped.
                                var childRaw = child as Dictionary<string, object>;
                                if (childRaw != null)
                                {
                                    // The previous sibling is the last child already added, or
                                    // null for the first child.
                                    widget.Children.Add(
                                        ParseWidget(
                                            childRaw,
                                            widget,
                                            widget.Children.Count > 0 ? widget.Children[widget.Children.Count - 1] : null,
                                            path
                                        )
                                    );
                                }
                            }
                        }
                        break;
                    default:
                        widget.Properties.Add(
                            new UiProperty(
                                pair.Key,
                                pair.Value,
                                path
                            )
                        );
                        break;
                }
            }

            return widget;
        }
    }
}
