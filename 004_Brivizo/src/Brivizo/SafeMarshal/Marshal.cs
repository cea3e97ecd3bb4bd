/*
 * Exposes a subset of System.Runtime.InteropServices.Marshal under the same names, forwarding each
 * call directly. The one added rule is an optional check in GetFunctionPointerForDelegate that
 * rejects delegates bound to an instance. Two framework methods are exposed as readonly delegate
 * fields, typed by the nested Delegates signatures, instead of as wrapper methods. Warning 0618 is
 * suppressed for the file so that its use of obsolete members compiles without those warnings.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 0618

namespace Brivizo.SafeMarshal
{
    /// <summary>
    /// Cross-platform replacements for a few <see cref="Marshal"/> methods.
    /// </summary>
    /// <remarks>
    /// It doesn't make a great deal of sense to inherit or partial this class (since the
    /// way it has to work is quite different from the source class) and its members cannot
    /// be constants with compilation warnings.
    /// </remarks>
    public static class Marshal
    {
        /// <summary>
        /// Calls the checked overload with safeForConsole false, so the delegate's target is never
        /// checked. It is marked Obsolete so that callers are warned to pass true.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Obsolete("Potentially unsafe for consoles! Use GetFunctionPointerForDelegate(d, true).")]
        public static IntPtr GetFunctionPointerForDelegate(Delegate d)
        {
            return GetFunctionPointerForDelegate(d, false);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IntPtr GetFunctionPointerForDelegate(Delegate d, bool safeForConsole)
        {
            // When safeForConsole is true, a delegate with a non-null Target, such as one bound to
            // an instance method, is rejected. A delegate for a static method has no Target and
            // passes.
            if(safeForConsole && d.Target != null)
            {
                throw new ArgumentException("Delegate passed to Marshal.GetFunctionPointerForDelegate " +
                    "must be a static function for console compatibility, or safeForConsole must be false.", "d");
            }
            return System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(d);
        }

        /// <summary>
        /// The Copy overloads, SizeOf, StructureToPtr, PtrToStructure and AllocHGlobal all pass
        /// their arguments unchanged to the framework method of the same name.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Copy(IntPtr source, byte[] destination, int startIndex, int length)
        {
            System.Runtime.InteropServices.Marshal.Copy(source, destination, startIndex, length);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Copy(byte[] source, int startIndex, IntPtr destination, int length)
        {
            System.Runtime.InteropServices.Marshal.Copy(source, startIndex, destination, length);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int SizeOf(object structure)
        {
            return System.Runtime.InteropServices.Marshal.SizeOf(structure);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int SizeOf(Type type)
        {
            return System.Runtime.InteropServices.Marshal.SizeOf(type);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void StructureToPtr(object structure, IntPtr ptr, bool fDeleteOld)
        {
            System.Runtime.InteropServices.Marshal.StructureToPtr(structure, ptr, fDeleteOld);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static object PtrToStructure(IntPtr ptr, Type structureType)
        {
            return System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, structureType);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void PtrToStructure(IntPtr ptr, object structure)
        {
            System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, structure);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IntPtr AllocHGlobal(int cb)
        {
            return System.Runtime.InteropServices.Marshal.AllocHGlobal(cb);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IntPtr AllocHGlobal(IntPtr cb)
        {
            return System.Runtime.InteropServices.Marshal.AllocHGlobal(cb);
        }
        /// <summary>
        /// Signatures for the delegate fields below, matching the framework methods they are
        /// created from.
        /// </summary>
        public static class Delegates
        {
            public delegate void FreeHGlobal(IntPtr hglobal);
            public delegate Delegate GetDelegateForFunctionPointer(IntPtr ptr, Type t);
        }
        /// <summary>
        /// Assigned once by method group conversion when the type is initialized, so callers invoke
        /// the field as they would a method.
        /// </summary>
        public static readonly Delegates.GetDelegateForFunctionPointer GetDelegateForFunctionPointer =
            System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer;
        public static readonly Delegates.FreeHGlobal FreeHGlobal = System.Runtime.InteropServices.Marshal.FreeHGlobal;
    }
}
