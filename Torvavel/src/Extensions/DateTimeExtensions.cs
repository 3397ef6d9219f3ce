/*
 * Date arithmetic helpers for building reporting periods. Day, month and year ranges end
 * exclusively at the next period's midnight, while GetWeekEnd and GetEndOfDay end inclusively at
 * 23:59:59 of the last day. GetWeekBegin and GetWeekEnd step one day at a time from the given date
 * to the requested weekday.
 */
using System;
using System.Linq;
using Torvavel.Structures;

namespace Torvavel.Extensions
{
    public static class DateTimeExtensions
    {
        public static bool Between(this DateTime value, DateTime start, DateTime end)
        {
            // Inclusive at both ends and accepts the bounds in either order, so Between(start,
            // end) and Between(end, start) agree.
            return (start <= end) ? value >= start && value <= end : value >= end && value <= start;
        }

        public static DateTime Min(this DateTime date, params DateTime[] others)
        {
            // date is always part of the sequence, so with no other arguments the call still works
            // and returns date itself.
            return others.Concat(new[] { date }).Min();
        }

        public static DateTime Max(this DateTime date, params DateTime[] others)
        {
            return others.Concat(new[] { date }).Max();
        }

        public static DateTimeRange GetDayRange(this DateTime date)
        {
            return new DateTimeRange(GetDayBegin(date), GetDayEnd(date));
        }

        public static DateTime GetDayBegin(this DateTime date)
        {
            // Keeps the Kind of the input, unlike the methods here that build a new DateTime from
            // year, month and day, which return Kind Unspecified.
            return date.Date;
        }

        public static DateTime GetDayEnd(this DateTime date)
        {
            return date.Date.AddDays(1);
        }

        public static DateTime GetYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        public static DateTime GetMonthBegin(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime GetMonthEnd(this DateTime date)
        {
            // AddMonths clamps to the last valid day: the 31st of a month followed by a 30-day
            // month becomes the 30th, and GetMonthBegin then moves to that month's 1st, the
            // exclusive end.
            return GetMonthBegin(date.AddMonths(1));
        }

        public static DateTimeRange GetMonthRange(this DateTime date)
        {
            return new DateTimeRange(GetMonthBegin(date), GetMonthEnd(date));
        }

        public static DateTime GetYearBegin(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        public static DateTime GetYearEnd(this DateTime date)
        {
            return GetYearBegin(date.AddYears(1));
        }

        public static DateTimeRange GetYearRange(this DateTime date)
        {
            return new DateTimeRange(GetYearBegin(date), GetYearEnd(date));
        }

        public static DateTime GetWeekBegin(this DateTime date, DayOfWeek firstDayOfWeek = DayOfWeek.Monday)
        {
            // Walks back zero to six days; for a Wednesday with a Monday start it steps back two
            // days, then drops the time of day.
            return GetDayBegin(GetPrevious(date, firstDayOfWeek));
        }

        public static DateTime GetWeekEnd(this DateTime date, DayOfWeek lastDayOfWeek = DayOfWeek.Sunday)
        {
            // Values after 23:59:59.000 on that last day compare greater than this end.
            return GetEndOfDay(GetNext(date, lastDayOfWeek));
        }

        private static DateTime GetPrevious(this DateTime date, DayOfWeek day)
        {
            while (date.DayOfWeek != day)
                date = date.AddDays(-1);
            return date;
        }

        private static DateTime GetNext(this DateTime date, DayOfWeek day)
        {
            while (date.DayOfWeek != day)
                date = date.AddDays(1);
            return date;
        }

        public static DateTime GetEndOfDay(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
        }

        public static DateTime TruncToMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime TruncToYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }
    }
}
