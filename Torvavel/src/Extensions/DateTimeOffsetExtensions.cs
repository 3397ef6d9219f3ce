/*
 * Converts between DateTimeOffset values and whole seconds since the Unix epoch in UTC.
 */
using System;

namespace Torvavel.Extensions
{
    public static class DateTimeOffsetExtensions
    {
        private static readonly DateTimeOffset Origin = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);

        public static long ToUnixTimestamp(this DateTimeOffset value)
        {
            // The cast drops fractional seconds toward zero.
            return (long)(value.ToUniversalTime() - Origin).TotalSeconds;
        }

        public static DateTimeOffset FromUnixTimestamp(this long timestamp)
        {
            // The result always has a zero offset.
            return Origin + TimeSpan.FromSeconds(timestamp);
        }
    }
}
