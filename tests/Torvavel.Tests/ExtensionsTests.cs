/*
 * xUnit tests that pin down the behaviour of the shared extension methods: date ranges and week
 * bounds, Unix timestamps, dictionary fallbacks, chunking, TimeSpan arithmetic, XML attribute
 * checks, recursive file and directory enumeration with relative paths, and phone number cleanup.
 * Each test calls the extensions directly on literal values, except the path test, which builds a
 * throwaway directory tree and always deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Torvavel.Extensions;
using Torvavel.SolarWeb.Infrastructure;
using Torvavel.Structures;
using Xunit;

namespace Torvavel.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void DateTimeRangesOfDayMonthYearAndWeek()
        {
            // A mid-afternoon time on the last day of a month, so the day range ends at the next
            // month's first midnight and the month range crosses into the following month.
            var date = new DateTime(2024, 1, 31, 13, 45, 0);
            // Ranges are half-open: the end is the next midnight, while GetEndOfDay below stops
            // one second earlier at 23:59:59.
            Assert.Equal(new DateTimeRange(new DateTime(2024, 1, 31), new DateTime(2024, 2, 1)), date.GetDayRange());
            Assert.Equal(new DateTimeRange(new DateTime(2024, 1, 1), new DateTime(2024, 2, 1)), date.GetMonthRange());
            Assert.Equal(new DateTimeRange(new DateTime(2024, 1, 1), new DateTime(2025, 1, 1)), date.GetYearRange());
            Assert.Equal(new DateTime(2024, 1, 1), date.TruncToYear());
            Assert.Equal(new DateTime(2024, 1, 31, 23, 59, 59), date.GetEndOfDay());

            var wednesday = new DateTime(2024, 3, 13, 10, 0, 0);
            // The default week starts on Monday, so a Wednesday goes back two days. The Sunday
            // overload goes back three.
            Assert.Equal(new DateTime(2024, 3, 11), wednesday.GetWeekBegin());
            Assert.Equal(new DateTime(2024, 3, 17, 23, 59, 59), wednesday.GetWeekEnd());
            Assert.Equal(new DateTime(2024, 3, 10), wednesday.GetWeekBegin(DayOfWeek.Sunday));

            Assert.True(wednesday.Between(new DateTime(2024, 3, 13), new DateTime(2024, 3, 14)));
            // The bounds are accepted in either order, so reversed bounds give the same answer.
            Assert.True(wednesday.Between(new DateTime(2024, 3, 14), new DateTime(2024, 3, 13)));
            // A range that starts the day after the value's own day does not contain it.
            Assert.False(wednesday.Between(new DateTime(2024, 3, 14), new DateTime(2024, 3, 15)));
            // The Wednesday lies later than the first date, so Max returns it and Min returns the
            // other.
            Assert.Equal(wednesday, wednesday.Max(date));
            Assert.Equal(date, wednesday.Min(date));
        }

        [Fact]
        public void UnixTimestampRoundTrip()
        {
            var value = new DateTimeOffset(2024, 1, 1, 1, 0, 0, TimeSpan.FromHours(1));
            // 01:00 at UTC+1 is midnight UTC, so the offset is removed before counting seconds.
            Assert.Equal(1704067200L, value.ToUnixTimestamp());
            // The round trip compares equal because DateTimeOffset equality compares instants,
            // even though the decoded value carries a zero offset.
            Assert.Equal(value, value.ToUnixTimestamp().FromUnixTimestamp());
            Assert.Equal(TimeSpan.Zero, 0L.FromUnixTimestamp().Offset);
        }

        [Fact]
        public void DictionaryFallbacks()
        {
            IDictionary<string, int> dict = new Dictionary<string, int> { { "a", 1 } };
            Assert.Equal(1, dict.GetValueOrDefault("a"));
            Assert.Equal(7, dict.GetValueOrDefault("b", 7));
            var calls = 0;
            // The factory runs only when the key is missing. The second call finds "c" and never
            // invokes its lambda, which keeps calls at 1.
            Assert.Equal(5, dict.GetOrAdd("c", () => { calls++; return 5; }));
            Assert.Equal(5, dict.GetOrAdd("c", () => { calls++; return 6; }));
            Assert.Equal(1, calls);
            // An existing key wins over the supplied value.
            Assert.Equal(1, dict.GetOrAdd("a", 9));
        }

        [Fact]
        public void WindowSplitsIntoConsecutiveChunks()
        {
            // Seven items in windows of three give two full chunks and a final chunk holding the
            // single leftover item.
            var windows = Enumerable.Range(1, 7).Window(3).Select(w => w.ToArray()).ToArray();
            Assert.Equal(new[] { new[] { 1, 2, 3 }, new[] { 4, 5, 6 }, new[] { 7 } }, windows);
        }

        [Fact]
        public void TimeSpanArithmetic()
        {
            Assert.Equal(TimeSpan.FromMinutes(90), TimeSpanExtensions.FromTime(1, 30));
            Assert.Equal(TimeSpan.FromMinutes(30), TimeSpan.FromMinutes(10).Multiply(3));
            // Division works on whole ticks: 10 / 3 truncates to 3 ticks.
            Assert.Equal(TimeSpan.FromTicks(3), TimeSpan.FromTicks(10).Divide(3));
            // Dividing by zero surfaces as an integer DivideByZeroException rather than an
            // infinite span.
            Assert.Throws<DivideByZeroException>(() => TimeSpan.FromTicks(10).Divide(0));
        }

        [Fact]
        public void HasAttributeComparesValues()
        {
            var element = new XElement("e", new XAttribute("a", "x"));
            Assert.True(element.HasAttribute("a", "x"));
            // The value comparison is case-sensitive.
            Assert.False(element.HasAttribute("a", "X"));
            Assert.False(element.HasAttribute("b", "x"));
            // A null element is rejected with ArgumentNullException instead of returning false.
            Assert.Throws<ArgumentNullException>(() => ((XElement)null).HasAttribute("a", "x"));
        }

        [Fact]
        public void PathExtensionsEnumerateAndRelate()
        {
            // A unique folder under the temp path keeps parallel or repeated runs apart.
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var sub = PathExtensions.Combine(root, "d1", "d2");
            Directory.CreateDirectory(sub);
            try
            {
                var a = Path.Combine(root, "a.txt");
                var b = Path.Combine(root, "d1", "b.txt");
                var c = Path.Combine(sub, "c.log");
                // One file at the root, one in d1 and one in d1/d2, so every depth of the
                // recursive enumeration is covered.
                foreach (var file in new[] { a, b, c }) File.WriteAllText(file, "x");

                // Enumeration is recursive and, as asserted, yields shallower files before deeper
                // ones.
                Assert.Equal(new[] { a, b, c }, root.EnumerateFiles().ToArray());
                Assert.Equal(new[] { a, b }, root.EnumerateFiles(p => p.EndsWith(".txt")).ToArray());
                var seen = new List<string>();
                // This overload hands each match to the callback instead of returning a sequence.
                root.EnumerateFiles(p => p.EndsWith(".log"), seen.Add);
                Assert.Equal(new[] { c }, seen);
                // Only the deepest directory is expected, not its parent d1, both with and without
                // the "d*" pattern.
                Assert.Equal(new[] { sub }, root.EnumerateDirectories().ToArray());
                Assert.Equal(new[] { sub }, root.EnumerateDirectories("d*").ToArray());
                Assert.Equal(new[] { c }, root.EnumerateFldFilesInSpecificSubDirs(p => true, "d2").ToArray());
                // A subdirectory pattern that matches nothing gives an empty result, not an
                // exception.
                Assert.Empty(root.EnumerateFldFilesInSpecificSubDirs(p => true, "x*"));

                Assert.Equal(Path.Combine("d1", "d2", "c.log"), c.GetRelativePathTo(root));
                // A path relative to itself is the empty string.
                Assert.Equal("", root.GetRelativePathTo(root));
                // A trailing separator on the base path does not change the result.
                Assert.Equal(Path.Combine("d1", "d2", "c.log"), c.GetRelativePathTo(root + Path.DirectorySeparatorChar));
                // A base that does not contain the path, a relative input path and a null base are
                // each rejected.
                Assert.Throws<ArgumentException>(() => c.GetRelativePathTo(Path.Combine(root, "d3")));
                Assert.Throws<ArgumentException>(() => "d1".GetRelativePathTo(root));
                Assert.Throws<ArgumentNullException>(() => c.GetRelativePathTo(null));
            }
            finally
            {
                // Recursive delete removes the whole tree even when an assertion above has failed.
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void SendablePhoneNumberKeepsDigitsAndPlus()
        {
            // Spaces, parentheses and dashes are dropped. Only digits and the leading plus
            // survive.
            Assert.Equal("+1234567", "+12 (34) 56-7".GetSendablePhoneNumber());
        }
    }
}
