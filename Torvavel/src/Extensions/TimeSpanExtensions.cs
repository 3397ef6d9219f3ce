/*
 * Builds time-of-day spans and scales spans by whole numbers through their tick counts.
 */
using System;

namespace Torvavel.Extensions
{
    public static class TimeSpanExtensions
    {
        public static TimeSpan FromTime(int hour, int minute)
        {
            return new TimeSpan(hour, minute, 0);
        }

        public static TimeSpan Multiply(this TimeSpan ts, long value)
        {
            return TimeSpan.FromTicks(ts.Ticks * value);
        }

        public static TimeSpan Divide(this TimeSpan ts, long value)
        {
            // Integer division truncates, so 10 ticks divided by 3 gives 3 ticks; zero throws
            // DivideByZeroException.
            return TimeSpan.FromTicks(ts.Ticks / value);
        }
    }
}
