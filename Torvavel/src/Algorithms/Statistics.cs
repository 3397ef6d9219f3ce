/*
 * Order statistics over sequences of doubles.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torvavel.Algorithms
{
    public static class Statistics
    {
        /// <summary>
        /// The middle value, or the mean of the two middle values for an even count; an empty
        /// sequence gives double.NaN.
        /// </summary>
        public static double Median(this IEnumerable<double> values)
        {
            var sorted = values.OrderBy(x => x).ToArray();
            if (sorted.Length == 0) return double.NaN;
            var middle = sorted.Length / 2;
            return sorted.Length % 2 == 1 ? sorted[middle] : (sorted[middle - 1] + sorted[middle]) / 2;
        }
    }
}
