/*
 * Splits a sequence into consecutive, non-overlapping chunks that all read from one shared
 * enumerator.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torvavel.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<IEnumerable<T>> Window<T>(this IEnumerable<T> source, int size)
        {
            var enumerator = source.GetEnumerator();
            while (enumerator.MoveNext())
                yield return EnumerateWindow(enumerator, size).ToList();
        }

        private static IEnumerable<T> EnumerateWindow<T>(IEnumerator<T> e, int size)
        {
            var count = 0;
            do
            {
                yield return e.Current;
                count++;
            } while (count < size && e.MoveNext());
        }
    }
}
