using System.Text;
using WidgetGenerator.Parsing;

namespace WidgetGenerator
{
    /// <summary>
    /// Writes one widget class in the layout of CodeGenerator.fmtMain: a property per child widget,
    /// the constants, a constructor that adds the children and registers their callbacks, and
    /// Layout and Render overrides that cast the context to Context. Layout sets the root's own
    /// properties, then runs the base layout, which lays out the children; each child calls back
    /// into its Layout_ and Render_ method, written after the constants.
    /// </summary>
    public class WidgetTemplate
    {
        private const string fmtCallback = "\n        private void {0}_{1}({2} context) {{\n{3}        }}\n";

        public string Context { get; set; }
        public string Manifest { get; set; }
        public string Usings { get; set; }
        public string Namespace { get; set; }
        public string ClassName { get; set; }
        public string BaseClass { get; set; }
        public UiWidget Widget { get; set; }

        public string TransformText()
        {
            var constants = new StringBuilder();
            // This overload includes the root, whose own properties Layout assigns too.
            CodeGenerator.GenConstants(Widget, constants);
            foreach (var child in Widget.FlattenedChildren)
            {
                constants.AppendFormat(fmtCallback, "Layout", child.RandomId, Context, CodeGenerator.GenWidgetLayout(child));
                constants.AppendFormat(fmtCallback, "Render", child.RandomId, Context, CodeGenerator.GenWidgetRender(child));
            }

            return string.Format(CodeGenerator.fmtMain,
                Namespace,
                ClassName,
                BaseClass,
                CodeGenerator.GenMembers(Widget),
                CodeGenerator.GenChildren(Widget, Context),
                CodeGenerator.GenWidgetLayout(Widget) + "            base.Layout(context);\n",
                CodeGenerator.GenWidgetRender(Widget) + "            base.Render(context);\n",
                Usings,
                Context,
                constants,
                Manifest);
        }
    }
}
