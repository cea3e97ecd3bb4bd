/*
 * Adds position lookups to any sequence by walking it once from the start, counting items until
 * one matches and returning -1 when none does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace System.Linq
{
    public static class LinqExtensions
    {
        #region LINQ extensions


        public static int FindIndex<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            if (items == null) throw new ArgumentNullException("items");
            if (predicate == null) throw new ArgumentNullException("predicate");

            // Positions are zero-based: for items {a, b, c} and a predicate matching b, the loop
            // returns 1 on the second item.
            var retVal = 0;
            foreach (var item in items)
            {
                if (predicate(item)) return retVal;
                retVal++;
            }
            return -1;
        }

        public static int IndexOf<T>(this IEnumerable<T> items, T item)
        {
            return items.FindIndex(i => System.Collections.Generic.EqualityComparer<T>.Default.Equals(item, i));
        }

        #endregion
    }



}
