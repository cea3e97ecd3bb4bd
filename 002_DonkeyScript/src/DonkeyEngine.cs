using System;
using System.Collections.Generic;
using System.Reflection;
using Brivizo;
using Microsoft.ClearScript;
using Microsoft.ClearScript.V8;

namespace DonkeyScript {
    /// <summary>
    /// Abstract implementation based on Google's V8 Javascript engine.
    /// </summary>
    public abstract class DonkeyEngine {

        #region protected members

        // core engine instance
        protected V8ScriptEngine engine;

        #endregion



        #region private members

        // root directory path for all scripts
        private string scriptPath;
        private bool closed = false;


        // initialize internal engine
        private void Init() {
            // use custom console implementation for logging
            engine = new V8ScriptEngine(V8ScriptEngineFlags.DisableGlobalMembers);
            engine.Execute("var console = {}");
            // The console object must exist before a member can be set on it, because
            // DisableGlobalMembers exposes no host globals.
            engine.Script.console.writeLine = new DonkeyOutputDelegate(DonkeyOutput.writeLine);

            // use custom debug implementation for debug purposes
            engine.Execute("var debug = {}");
            engine.Script.debug.writeLine = new DonkeyOutputDelegate(DonkeyOutput.debugWriteLine);
        }

        #endregion



        #region public methods

        /// <summary>
        /// Directly evaluate javascript code.
        /// </summary>
        public void Execute(string code) {
            engine.Execute(code);
        }

        /// <summary>
        /// Evaluate javascript code and return its result.
        /// </summary>
        public object Evaluate(string code) {
            return engine.Evaluate(code);
        }

        /// <summary>
        /// Import script from a file.
        /// </summary>
        /// <param name="file">a file name of the file to import</param>
        public object Import(string file, bool unsafeImport = false) {
            // get the script's importScript() function
            dynamic require = engine.Script.importScript;

            // use it for importing scripts
            return require(file, unsafeImport);
        }

        /// <summary>
        /// Manually invokes the garbage collector of the script engine.
        /// </summary>
        public void CollectGarbage(bool exhaustive) {
            engine.CollectGarbage(exhaustive);
        }

        /// <summary>
        /// Adds a .NET type to the script.
        /// </summary>
        public void AddHostType(Type type) {
            // The type is registered under its short name without the namespace, so scripts refer
            // to it by Type.Name.
            engine.AddHostType(type.Name, type);
        }

        #endregion

        #region transform

        // all types already known to be marked as scriptable
        private static HashSet<Type> scriptableTypes = new HashSet<Type>();

        /// <summary>
        /// Mark object arguments as scriptable when passing them to script.
        /// </summary>
        public static object[] TransformArguments(params object[] args) {
            for (int i = 0; i < args.Length; i++) {
                object v = args[i];

                // if are value type, do not transform
                if (v is double || v is int || v is Boolean || v is string || v is float || v is Int64 || v is Int16 || v is byte || v is UInt32 || v is UInt16 || v is sbyte) {
                    // These primitives pass through without the attribute check.
                    continue;
                }

                TransformArgument(v);
            }
            // The same array comes back, and its elements are left unchanged.
            return args;
        }

        /// <summary>
        /// Mark object as scriptable when passing it to script.
        /// </summary>
        public static object TransformArgument(object obj) {
            // get type of object
            Type type = obj.GetType();

            // has already been registered as scriptable type
            if (scriptableTypes.Contains(type)) {
                return obj;
            }

            // it is marked as scriptable type, remember it
            if (type.GetCustomAttribute<DonkeyTypeAttribute>(false) != null) {
                // The attribute lookup ignores inheritance, so a subclass of a marked type needs
                // its own DonkeyTypeAttribute. This cache is static and shared by every engine
                // instance.
                scriptableTypes.Add(type);
                return obj;
            }

            // Any other type fails here, including decimal, char and structs. A null argument
            // fails earlier, at GetType, with a NullReferenceException.
            throw new Exception("Type " + type.Name + " is not marked with DonkeyTypeAttribute");
        }

        #endregion

        #region notifications

        /// <summary>
        /// Notify all handlers that the engine has been closed.
        /// </summary>
        public event DonkeyEngineCloseHandler OnClose;

        #endregion


        #region constructor and close

        public DonkeyEngine() {
            Init();
        }


        /// <summary>
        /// Unregister and dispose of Script Engine when close.
        /// </summary>
        public void Close() {
            // call on close handler
            DonkeyEngineCloseHandler handler = OnClose;

            // The handler is copied to a local first, so a listener removed between the null check
            // and the call cannot leave a null delegate to invoke.
            if (handler != null) {
                handler(this);
            }

            // close internal engine
            engine.Dispose();
            // The flag is set only after the handlers have run and the engine is disposed, so
            // handlers still see Closed as false.
            closed = true;
        }

        #endregion

        #region public members

        /// <summary>
        /// Root directory under which must be all scripts of the project.
        /// All scripts of one project must have the same root directory.
        /// </summary>
        public string ScriptPath {
            get {
                if (scriptPath == null) {
                    scriptPath = "";
                }

                return scriptPath;
            }
            set {
                if (value == null) {
                    scriptPath = "";
                    return;
                }

                scriptPath = value;

                // For example, "lib" becomes "lib" plus the separator, and "" becomes the
                // separator alone. Only null leaves the path empty.
                if (!scriptPath.EndsWith(Platform.PathSeparator)) {
                    scriptPath += Platform.PathSeparator;
                }
            }
        }

        /// <summary>
        /// Has this script engine been closed.
        /// </summary>
        public bool Closed {
            get {
                return closed;
            }
        }

        #endregion
    }

}
