/*
 * Represents a span between two DateTime values, with tests for containment and intersection,
 * value equality, and conversion between sets of calendar days and runs of consecutive days.
 * ToRanges removes duplicate dates, sorts them, and joins each date that falls exactly one day
 * after the current run's end onto that run. ToDates turns a range back into one DateTime per day,
 * from Begin through End inclusive. Begin and End are readonly fields set at construction, and the
 * constructor rejects a begin after the end, so every range built through it is ordered.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torvavel.Structures
{
    /// <summary>Represents a Range in time between to DateTimes.</summary>
    public struct DateTimeRange
    {
        /// <summary>
        /// Built without the constructor, so Begin and End are both default(DateTime), and it
        /// equals any other default DateTimeRange.
        /// </summary>
        public static DateTimeRange Empty = new DateTimeRange();

        /// <summary>Initializes a new instance of the <see cref="DateTimeRange"/> struct.</summary>
        /// <param name="begin">The begin of the range.</param>
        /// <param name="end">The end of the range.</param>
        /// <exception cref="System.ArgumentException">Throws exception when the begin is after end.</exception>
        public DateTimeRange(DateTime begin, DateTime end)
        {
            // Equal begin and end are allowed, which gives the zero-length single-day ranges that
            // ToRanges starts every run with.
            if (begin > end) throw new ArgumentException("begin should be before end.");

            Begin = begin;
            End = end;
        }

        /// <summary>Gets the end of the Range.</summary>
        public readonly DateTime End;

        /// <summary>Gets the begin of the Range.</summary>
        public readonly DateTime Begin;

        /// <summary>
        /// Unlike Intersects, ranges that only touch count here, e.g. Jan 1–Jan 3 and Jan 3–Jan 5
        /// give true here but false from Intersects, which uses strict comparisons.
        /// </summary>
        public bool IntersectsInclusive(DateTimeRange second) { return (Begin <= second.End && End >= second.Begin); }

        /// <summary>Check if two ranges Intersects in time.</summary>
        /// <param name="second">The second DateTimeRange to test intersection for.</param>
        /// <returns>True if the two Ranges intersects else false.</returns>
        public bool Intersects(DateTimeRange second) { return (Begin < second.End && End > second.Begin); }

        /// <summary>Check if the range contains the specified date.</summary>
        /// <param name="date">The date to check.</param>
        /// <returns>True if the range contains the specified date else false.</returns>
        public bool Contains(DateTime date) { return date >= Begin && date < End; }

        public override string ToString() { return string.Format("{0}-{1}", Begin, End); }

        #region Equality

        /// <summary>Is this DateTimeRanges Equal to another DateTimeRange.</summary>
        /// <param name="other">The other DateTimeRange to test equality for.</param>
        /// <returns>True if Equal else false.</returns>
        public bool Equals(DateTimeRange other) { return Begin.Equals(other.Begin) && End.Equals(other.End); }

        /// <summary>Is this DateTimeRanges Equal another object.</summary>
        /// <param name="obj">The other object to test equality for.</param>
        /// <returns>True if Equal else false.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is DateTimeRange && Equals((DateTimeRange)obj);
        }

        /// <summary>
        /// Uses the same two fields as Equals, so ranges that are equal always produce the same
        /// hash.
        /// </summary>
        public override int GetHashCode() { return (Begin.GetHashCode() * 397) ^ End.GetHashCode(); }
        /// <summary>
        /// With two arguments this resolves to the static object.Equals, which boxes both structs
        /// and reaches Equals(DateTimeRange) through the override.
        /// </summary>
        public static bool operator ==(DateTimeRange first, DateTimeRange second) { return Equals(first, second); }
        public static bool operator !=(DateTimeRange first, DateTimeRange second) { return !(first == second); }

        #endregion

        /// <summary>
        /// Being an iterator, nothing runs, not even the null check, until the first MoveNext.
        /// Example: {Jan 1, Jan 2, Jan 2, Jan 4} yields Jan 1–Jan 2 and then Jan 4–Jan 4; empty
        /// input yields nothing.
        /// </summary>
        public static IEnumerable<DateTimeRange> ToRanges(IEnumerable<DateTime> dates)
        {
            if (dates == null) throw new ArgumentNullException("dates");

            using (var dateEnumerator = dates.Distinct().OrderBy(d => d).GetEnumerator())
            {
                if (dateEnumerator.MoveNext())
                {
                    var current = new DateTimeRange(dateEnumerator.Current, dateEnumerator.Current);

                    while (dateEnumerator.MoveNext())
                    {
                        // The test needs an exact match, time of day included, so dates carrying
                        // different times are never merged into one run.
                        if (dateEnumerator.Current == current.End.AddDays(1))
                        {
                            current = new DateTimeRange(current.Begin, dateEnumerator.Current);
                        }
                        else
                        {
                            yield return current;

                            current = new DateTimeRange(dateEnumerator.Current, dateEnumerator.Current);
                        }
                    }

                    // The run still open when the input ends is emitted here.
                    yield return current;
                }
            }
        }

        /// <summary>
        /// Steps in whole days from Begin while the value is at most End, e.g. Begin Jan 1 10:00
        /// and End Jan 3 09:00 yield Jan 1 10:00 and Jan 2 10:00; a zero-length range yields one
        /// value.
        /// </summary>
        public IEnumerable<DateTime> ToDates()
        {
            for (var d = Begin; d <= End; d = d.AddDays(1))
            {
                yield return d;
            }
        }
    }
}
