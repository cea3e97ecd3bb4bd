using System;
using System.Linq.Expressions;
using Microsoft.ClearScript;

namespace DonkeyScript {
    public static class ObjectExtensions{
        /// <summary>
        /// Script-side code tests the JavaScript undefined type instead of running this body.
        /// </summary>
        [System.Runtime.CompilerServices.InlineCode("(typeof {o} === 'undefined')")]
        public static bool IsUndefined(this Object o) {
            return o is Microsoft.ClearScript.Undefined || o is Microsoft.ClearScript.VoidResult;
        }

        public static bool IsScriptItem(this Object o) {
            var type = o.GetType();
            // Matches by type name because ClearScript script-object types are checked by name and
            // namespace here. ClearScript 7 nests them in its ScriptItem class (V8ScriptItem+V8ScriptObject).
            return (type.Name.EndsWith("ScriptItem") || (type.DeclaringType != null && type.DeclaringType.Name.EndsWith("ScriptItem")))
                && type.Namespace.StartsWith("Microsoft.ClearScript");
        }

        public static string ToStringJS(this Object o, bool invariant = true) {
			if(o.IsScriptItem()) {
                dynamic d = o;
                // Calls the script object's own toString so output matches script code.
                return d.toString();
            }
            if(!invariant)
                return o.ToString();
            return System.ObjectExtensions.ToStringInvariant(o);
        }
    }
}
