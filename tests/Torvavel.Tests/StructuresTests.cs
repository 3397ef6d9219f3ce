/*
 * Checks the Torvavel.Structures value types by asserting their visible results. It covers parsing
 * and formatting of a user@host:port/sid database address and the connection string built from it,
 * and date ranges that include their start but exclude their end. It also covers their equality,
 * joining of single days into ranges and splitting back, and ordering of time-stamped values. Each
 * test builds its own inputs, so no state is shared and the tests can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvavel.Structures;
using Xunit;

namespace Torvavel.Tests
{
    public class StructuresTests
    {
        [Fact]
        public void DatabaseUrlParsesFormatsAndConnects()
        {
            var url = DatabaseUrl.Parse("app@dbhost:1521/svc");
            Assert.Equal("app", url.Username);
            Assert.Equal("dbhost", url.Host);
            Assert.Equal(1521, url.Port);
            Assert.Equal("svc", url.Sid);
            Assert.Equal("app@dbhost:1521/svc", url.ToString());
            Assert.Equal("Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=dbhost)(PORT=1521))(CONNECT_DATA=(SID=svc)));User Id=app;Password=secret;",
                url.CreateConnectionString("secret"));
            // Separators in the wrong places must raise FormatException and must not yield a
            // partly filled url.
            Assert.Throws<FormatException>(() => DatabaseUrl.Parse("app/dbhost:svc"));
        }

        [Fact]
        public void DateTimeRangeContainsAndIntersects()
        {
            var jan1 = new DateTime(2024, 1, 1);
            var first = new DateTimeRange(jan1, jan1.AddDays(2));
            var touching = new DateTimeRange(jan1.AddDays(2), jan1.AddDays(4));
            var overlapping = new DateTimeRange(jan1.AddDays(1), jan1.AddDays(3));

            // The first range runs from Jan 1 to Jan 3, and Contains counts the start but not the
            // end, so Jan 1 is inside and Jan 3 is not.
            Assert.True(first.Contains(jan1));
            Assert.False(first.Contains(jan1.AddDays(2)));
            // The touching range shares only the instant Jan 3. Intersects ignores a shared
            // endpoint, while IntersectsInclusive counts it.
            Assert.False(first.Intersects(touching));
            Assert.True(first.IntersectsInclusive(touching));
            Assert.True(first.Intersects(overlapping));
            // A range that starts on Jan 4 leaves a gap after Jan 3, so even the inclusive check
            // is false.
            Assert.False(first.IntersectsInclusive(new DateTimeRange(jan1.AddDays(3), jan1.AddDays(4))));
            // A start later than the end is rejected.
            Assert.Throws<ArgumentException>(() => new DateTimeRange(jan1.AddDays(1), jan1));
        }

        [Fact]
        public void DateTimeRangeEquality()
        {
            var jan1 = new DateTime(2024, 1, 1);
            var a = new DateTimeRange(jan1, jan1.AddDays(1));
            var b = new DateTimeRange(jan1, jan1.AddDays(1));
            Assert.True(a == b);
            Assert.False(a != b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.True(a != new DateTimeRange(jan1, jan1.AddDays(2)));
            // Comparing with an object of another type returns false and does not throw.
            Assert.False(a.Equals("range"));
            Assert.Equal(new DateTimeRange(), DateTimeRange.Empty);
        }

        [Fact]
        public void DateTimeRangeJoinsConsecutiveDaysAndSplitsBack()
        {
            var jan1 = new DateTime(2024, 1, 1);
            // The input is unsorted and Jan 2 appears twice. The expected result is Jan 1–Jan 2
            // plus Jan 4–Jan 4, so duplicates collapse, consecutive days join, and a range's end
            // is its last day.
            var ranges = DateTimeRange.ToRanges(new[] { jan1.AddDays(3), jan1, jan1.AddDays(1), jan1.AddDays(1) }).ToList();
            Assert.Equal(new[] { new DateTimeRange(jan1, jan1.AddDays(1)), new DateTimeRange(jan1.AddDays(3), jan1.AddDays(3)) }, ranges);
            Assert.Empty(DateTimeRange.ToRanges(new DateTime[0]));
            // ToList forces enumeration, so the null check is reached even if ToRanges yields
            // lazily.
            Assert.Throws<ArgumentNullException>(() => DateTimeRange.ToRanges(null).ToList());

            // Splitting Jan 1–Jan 2 gives both days, so here the end day is included.
            Assert.Equal(new[] { jan1, jan1.AddDays(1) }, ranges[0].ToDates());
            // The dates step one day from 10:00 on Jan 1 and keep that time of day. Jan 3 10:00 is
            // past the 09:00 end, so only two dates come out.
            var partial = new DateTimeRange(jan1.AddHours(10), jan1.AddDays(2).AddHours(9));
            Assert.Equal(new[] { jan1.AddHours(10), jan1.AddDays(1).AddHours(10) }, partial.ToDates());
        }

        [Fact]
        public void TimeStampValueComparerOrdersByTime()
        {
            var jan1 = new DateTime(2024, 1, 1);
            var points = new List<TimeStampValue> { new TimeStampValue(jan1.AddHours(2), 1), new TimeStampValue(jan1, 3), new TimeStampValue(jan1.AddHours(1), 2) };
            // Sorting with this comparer puts the points in time order, so their values read 3, 2,
            // 1.
            points.Sort(TimeStampValue.Comparer);
            Assert.Equal(new[] { 3m, 2m, 1m }, points.Select(p => p.Value));
            // Equal times compare as 0 even when the values differ.
            Assert.Equal(0, TimeStampValue.Comparer.Compare(new TimeStampValue(jan1, 1), new TimeStampValue(jan1, 2)));
        }
    }
}
