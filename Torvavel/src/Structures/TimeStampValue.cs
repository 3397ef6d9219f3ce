/*
 * Two immutable carriers for a value at a point in time: TimeStampValue pairs a DateTime with a
 * decimal, and ValuePoint also holds a TimeSpan duration. TimeStampValue exposes one shared
 * comparer that orders points by time alone.
 */
using System;
using System.Collections.Generic;

namespace Torvavel.Structures
{
    /// <summary>Represents a value at time point.</summary>
    public struct TimeStampValue
    {
        /// <summary>Initializes a new instance of the <see cref="TimeStampValue"/> struct.</summary>
        /// <param name="dateTime">The datetime for the value.</param>
        /// <param name="value">The value at this time.</param>
        public TimeStampValue(DateTime dateTime, decimal value)
        {
            // Both fields are readonly, so a point cannot change after it is built.
            DateTime = dateTime;
            Value = value;
        }

        /// <summary>Gets the comparer all points should be sorted by.</summary>
        public static readonly IComparer<TimeStampValue> Comparer = new PointComparer();

        /// <summary>Gets the DateTime for the this point.</summary>
        public readonly DateTime DateTime;

        /// <summary>Gets the value for the point.</summary>
        public readonly decimal Value;

        public override string ToString() { return string.Format("({0}, {1})", DateTime, Value); }

        /// <summary>
        /// Compares only the timestamps, so two points at the same instant compare as 0 whatever
        /// their values, and an unstable sort such as List.Sort keeps no fixed order between them.
        /// </summary>
        private class PointComparer : IComparer<TimeStampValue>
        {
            /// <summary>
            /// Delegates to DateTime.CompareTo, which orders by ticks and does not look at
            /// DateTimeKind.
            /// </summary>
            public int Compare(TimeStampValue x, TimeStampValue y) { return x.DateTime.CompareTo(y.DateTime); }
        }
    }

    /// <summary>Represents a value at time point.</summary>
    public class ValuePoint
    {
        /// <summary>Initializes a new instance of the <see cref="ValuePoint"/> class.</summary>
        /// <param name="dateTime">The datetime for the value.</param>
        /// <param name="value">The value at this time.</param>
        public ValuePoint(DateTime dateTime, TimeSpan duration, decimal value)
        {
            DateTime = dateTime;
            // The duration is stored as given, with no check of its sign against dateTime.
            Duration = duration;
            Value = value;
        }

        /// <summary>Gets the DateTime for the this point.</summary>
        public readonly DateTime DateTime;

        /// <summary>Gets the duration.</summary>
        public readonly TimeSpan Duration;

        /// <summary>Gets the value for the point.</summary>
        public readonly decimal Value;
    }
}
