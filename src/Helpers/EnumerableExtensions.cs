/*
 * Adds None, the negation of LINQ Any: it is true when the sequence is empty, or when no element
 * matches the predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalmeTra.App.Helpers
{
    public static class EnumerableExtensions
    {
        public static bool None<TSource>(this IEnumerable<TSource> source)
        {
            return !source.Any();
        }

        public static bool None<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            return !source.Any(predicate);
        }
    }
}
