/*
 * Adds a ForEach extension that calls the given action on each item of any sequence, in
 * enumeration order.
 */
using System;
using System.Collections.Generic;

namespace branelor.Collections
{
    public static class IEnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
