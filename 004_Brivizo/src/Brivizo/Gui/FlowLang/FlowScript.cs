/*
 * Turns a parsed flow script into C# source text. CompileScript reads a source file, lexes and
 * parses it into a FlowScript, then streams the generated code into the target file through a
 * FlowCompilerState. FlowScript.Compile emits one static class named after the script. That class
 * holds two context-casting helper factories, an Initialize method that pushes the root view, and
 * one nested FlowItem subclass per view, whose constructor registers its actions through
 * FlowScriptAction.Compile. Every step writes through the shared compiler state, whose Indent and
 * Deindent calls are issued in matching pairs around each emitted block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Brivizo.Gui.FlowLang.Lexing;
using Brivizo.Gui.FlowLang.Parsing;

namespace Brivizo.Gui.FlowLang {
    /// <summary>
    /// Parsed form of one script: Name becomes the generated class name, Root is the view
    /// Initialize starts from, and Views is keyed by view name.
    /// </summary>
    public class FlowScript {
        public string Root;
        public Dictionary<string, FlowScriptView> Views;
        public string Name;

        /// <summary>
        /// A null argument or a missing source file fails before anything is read or written;
        /// contextType is pasted verbatim into the generated code as the C# type actions cast their
        /// context to.
        /// </summary>
        public static void CompileScript(string fromFile, string toFile, string contextType) {
            if (fromFile == null)
                throw new ArgumentNullException("fromFile");
            if (toFile == null)
                throw new ArgumentNullException("toFile");
            if (contextType == null)
                throw new ArgumentNullException("contextType");
            if (!File.Exists(fromFile))
                throw new FileNotFoundException("Couldn't find flow source file", fromFile);

            var lexer = new Lexer(File.ReadAllText(fromFile));
            var parser = new Parser(lexer.ReadTokens());
            var tree = parser.Parse();

            // FileMode.Create creates or truncates the target, and disposing the writer at the end
            // of the block flushes the generated text to disk.
            using (var sw = new StreamWriter(File.Open(toFile, FileMode.Create))) {
                var compiler = new FlowCompilerState(contextType) { Writer = sw };
                tree.Compile(compiler);
            }
        }

        public FlowScript() {
            Views = new Dictionary<string, FlowScriptView>();
        }

        public void Compile(FlowCompilerState compiler) {
            // Storing the script on the compiler lets actions build fully qualified view names
            // from Script.Name while they compile.
            compiler.Script = this;

            // All views get their prepass before the first line of output is emitted.
            foreach (var view in Views.Values)
                view.Prepass(compiler);

            compiler.WriteLine("using System;");
            compiler.WriteLine("using Brivizo.Gui.FlowLang;");
            compiler.WriteLine("");
            compiler.WriteLine("namespace FlowLang.Generated {");
            compiler.Indent();

            compiler.WriteLine("public static class {0} {{", Name);
            compiler.Indent();
            // The emitted helper wraps a typed action as one taking object so FlowAction can hold
            // it; at call time it throws ArgumentNullException for a null context and
            // InvalidCastException when the context is not the configured type.
            compiler.WriteLine("public static Action<FlowState, object> MakeContextualFunc(Action<FlowState, {0}> func, string actionName, string viewName) {{", compiler.ContextType);
            compiler.Indent();
            compiler.WriteLine("return (state, oContext) => {");
            compiler.Indent();
            compiler.WriteLine("if (oContext == null) {");
            compiler.Indent();
            compiler.WriteLine("throw new ArgumentNullException(\"context\", string.Format(\"The context provided to Flow action '{0}' in view '{1}' was null\", actionName, viewName));");
            compiler.Deindent();
            compiler.WriteLine("}");
            compiler.WriteLine("var context = oContext as {0};", compiler.ContextType);
            compiler.WriteLine("if (context == null) {");
            compiler.Indent();
            // With a format argument supplied, the doubled braces come out as the placeholders of
            // the emitted string.Format call, while the single {0} is replaced by the context
            // type.
            compiler.WriteLine("throw new InvalidCastException(string.Format(\"Couldn't cast context of type {{0}} to expected context type of {{1}} for Flow action '{{2}}' in view '{{3}}'\", oContext.GetType().FullName, typeof({0}).FullName, actionName, viewName));", compiler.ContextType);
            compiler.Deindent();
            compiler.WriteLine("}");
            compiler.WriteLine("func(state, context);");
            compiler.Deindent();
            compiler.WriteLine("};");
            compiler.Deindent();
            compiler.WriteLine("}");

            compiler.WriteLine("");

            // Same wrapping as above for view setup callbacks, which also receive the FlowItem
            // being configured.
            compiler.WriteLine("public static Action<FlowItem, FlowState, object> MakeContextualView(Action<FlowItem, FlowState, {0}> func, string actionName, string viewName) {{", compiler.ContextType);
            compiler.Indent();
            compiler.WriteLine("return (view, state, oContext) => {");
            compiler.Indent();
            compiler.WriteLine("if (oContext == null) {");
            compiler.Indent();
            compiler.WriteLine("throw new ArgumentNullException(\"context\", string.Format(\"The context provided to Flow action '{0}' in view '{1}' was null\", actionName, viewName));");
            compiler.Deindent();
            compiler.WriteLine("}");
            compiler.WriteLine("var context = oContext as {0};", compiler.ContextType);
            compiler.WriteLine("if (context == null) {");
            compiler.Indent();
            compiler.WriteLine("throw new InvalidCastException(string.Format(\"Couldn't cast context of type {{0}} to expected context type of {{1}} for Flow action '{{2}}' in view '{{3}}'\", oContext.GetType().FullName, typeof({0}).FullName, actionName, viewName));", compiler.ContextType);
            compiler.Deindent();
            compiler.WriteLine("}");
            compiler.WriteLine("func(view, state, context);");
            compiler.Deindent();
            compiler.WriteLine("};");
            compiler.Deindent();
            compiler.WriteLine("}");

            compiler.WriteLine("");

            compiler.WriteLine("public static void Initialize(FlowState state, object context) {");
            compiler.Indent();
            // Root names a view class nested in this same generated class, so the bare name
            // resolves; the second FlowAction argument is the dialog flag, false for the root.
            compiler.WriteLine("var action = new FlowAction(typeof({0}), false);", Root);
            compiler.WriteLine("var view = action.CreateView(state, context);");
            compiler.WriteLine("state.Push(view);");
            compiler.Deindent();
            compiler.WriteLine("}");

            // View classes are written before the static class closes, so they become nested
            // types; FlowScriptActionView relies on this when it builds
            // FlowLang.Generated.<script>.<view> names.
            foreach (var view in Views.Values)
                view.Compile(compiler);

            if (compiler.ValidateWidgetTypes) {
                compiler.WriteLine("");
                compiler.WriteLine("// these functions exists only to cause compile-time errors for missing widget types");
                compiler.WriteLine("private static void Noop(Type t) { }");
                compiler.WriteLine("private static void ValidateTypes() {");
                compiler.Indent();
                // Each distinct ClassName is referenced once through typeof, so the generated
                // source only compiles if every widget class named by a view exists.
                var validateTypes =
                    (from undef in
                         (from v in Views.Values where v != null select v.ClassName).Distinct()
                     select undef).ToList();
                foreach (var type in validateTypes)
                    compiler.WriteLine("Noop(typeof({0}));", type);

                compiler.Deindent();
                compiler.WriteLine("}");
            }

            // These two closers end the static class and then the namespace opened at the top.
            compiler.Deindent();
            compiler.WriteLine("}");

            compiler.Deindent();
            compiler.WriteLine("}");
        }
    }

    /// <summary>
    /// One view: Name becomes a generated class deriving from FlowItem, and ClassName, already
    /// namespace-qualified by the parser, names the widget it creates.
    /// </summary>
    public class FlowScriptView {
        public string Name;
        public string ClassName;
        public Dictionary<string, FlowScriptAction> Actions;

        public FlowScriptView() {
            Actions = new Dictionary<string, FlowScriptAction>();
        }

        public FlowScriptView(string name, string clsName)
            : this() {
            Name = name;
            ClassName = clsName;
        }

        public void Prepass(FlowCompilerState compiler) {
            foreach (var action in Actions.Values)
                action.Prepass(compiler);
        }

        /// <summary>
        /// Action registrations are written inside the constructor body opened by the base-call
        /// line, so each Actions.Add runs when the view is instantiated; the two deindent and brace
        /// pairs close that constructor and then the class.
        /// </summary>
        public void Compile(FlowCompilerState compiler) {
            compiler.WriteLine("");
            compiler.WriteLine("public class {0} : FlowItem {{", Name);
            compiler.Indent();
            compiler.WriteLine("public {0}()", Name);
            compiler.Indent();
            // For view Main with class Ui.MainWindow this emits : base("Main",
            // Brivizo.Gui.Widget.Create("Ui.MainWindow", null)) {.
            compiler.WriteLine(": base(\"{0}\", Brivizo.Gui.Widget.Create(\"{1}\", null)) {{", Name, ClassName);

            foreach (var a in Actions.Values)
                a.Compile(compiler);

            compiler.Deindent();
            compiler.WriteLine("}");
            compiler.Deindent();
            compiler.WriteLine("}");
        }
    }

    /// <summary>
    /// Base for entries of a view's action table; Name is the key the generated code registers the
    /// action under.
    /// </summary>
    public abstract class FlowScriptAction {
        public string Name;

        public abstract void Prepass(FlowCompilerState compiler);
        public abstract void Compile(FlowCompilerState compiler);

        public FlowScriptAction(string name) {
            Name = name;
        }
    }

    /// <summary>
    /// Action that opens another view of the same script, as a dialog when IsDialog is set;
    /// Attributes maps attribute names to C# expression text assigned on the new view.
    /// </summary>
    public class FlowScriptActionView : FlowScriptAction {
        public bool IsDialog;
        public string ViewName;
        public Dictionary<string, string> Attributes;

        public FlowScriptActionView(string name)
            : base(name) {
            Attributes = new Dictionary<string, string>();
        }

        public FlowScriptActionView(string name, string viewName, bool isDialog)
            : this(name) {
            ViewName = viewName;
            IsDialog = isDialog;
        }

        public override void Prepass(FlowCompilerState compiler) {
        }

        public override void Compile(FlowCompilerState compiler) {
            // Example: script Main, action Open, target Settings, no attributes, not a dialog
            // emits Actions.Add("Open", new FlowAction(typeof(FlowLang.Generated.Main.Settings),
            // false));.
            var fqn = string.Format("FlowLang.Generated.{0}.{1}", compiler.Script.Name, ViewName);
            if (Attributes.Count == 0) {
                // Lowercasing turns the bool's text into the C# literal true or false.
                compiler.WriteLine("Actions.Add(\"{0}\", new FlowAction(typeof({1}), {2}));", Name, fqn, IsDialog.ToStringInvariant().ToLowerInvariant());
            } else {
                // With attributes, a setup lambda is added whose body assigns each expression,
                // copied unchanged into the generated code, to view.Attributes under its name.
                compiler.WriteLine("Actions.Add(\"{0}\", new FlowAction(typeof({1}), {2}, MakeContextualView((view, state, context) => {{", Name, fqn, IsDialog.ToStringInvariant().ToLowerInvariant());
                compiler.Indent();
                foreach (var kvp in Attributes)
                    compiler.WriteLine(string.Format("view.Attributes[\"{0}\"] = {1};", kvp.Key, kvp.Value.Trim()));
                compiler.Deindent();
                // GetType().Name is evaluated in the generated constructor, so error messages
                // report the runtime name of the view class.
                compiler.WriteLine("}}, \"{0}\", GetType().Name)));", Name);
            }
        }
    }

    /// <summary>
    /// Action that runs inline C# code against the flow state and the typed context.
    /// </summary>
    public class FlowScriptActionFunc : FlowScriptAction {
        public string Code;

        public FlowScriptActionFunc(string name)
            : base(name) {
        }

        public FlowScriptActionFunc(string name, string code)
            : this(name) {
            // Trimming and adding a missing ';' lets a single expression such as Close() be
            // written without a terminator, since the code is placed as a statement inside a block
            // lambda.
            Code = code.Trim();
            if (!Code.EndsWith(";"))
                Code += ";";
        }

        public override void Prepass(FlowCompilerState compiler) {
        }

        public override void Compile(FlowCompilerState compiler) {
            // The code becomes the body of a lambda with parameters state and context, so script
            // code refers to those names.
            compiler.WriteLine("Actions.Add(\"{0}\", new FlowAction(MakeContextualFunc((state, context) => {{ {1} }}, \"{2}\", GetType().Name)));", Name, Code, Name);
        }
    }
}
