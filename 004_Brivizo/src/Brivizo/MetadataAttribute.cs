/*
 * Defines an attribute that can be placed several times on one struct, each instance recording a
 * member's name, kind, static flag, script name, return type and parameter types.
 */
using System;
using System.Runtime.CompilerServices;

namespace Brivizo
{
    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = true)]
    public class MetadataAttribute : Attribute
    {
        public string Name
        {
            get;
            protected set;
        }

        public MetadataType Type
        {
            get;
            protected set;
        }

        public bool IsStatic
        {
            get;
            protected set;
        }

        public string ScriptName
        {
            get;
            protected set;
        }

        public Type ReturnType
        {
            get;
            protected set;
        }

        public Type[] Parameters
        {
            get;
            protected set;
        }

        /// <summary>
        /// Each argument is stored in the matching property, and the setters are protected, so only
        /// subclasses can change values after construction. With no trailing types, Parameters is
        /// an empty array.
        /// </summary>
        public MetadataAttribute(string name, MetadataType type, bool isStatic, string sname, Type returnType, params Type[] parameters)
        {
            Name = name;
            Type = type;
            IsStatic = isStatic;
            ScriptName = sname;
            ReturnType = returnType;
            Parameters = parameters;
        }

        [InlineCode("eval.call(window, {code})")]
        private static object Eval(string code) { return null; }

        public static void SetMetadata(Type type)
        {
        }
    }
}
