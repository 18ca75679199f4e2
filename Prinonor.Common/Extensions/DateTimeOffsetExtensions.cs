/*
 * Computes the ISO 8601 week number by moving to the Thursday of the date's Monday-based week and
 * dividing that day's day-of-year into sevens.
 */
using System;

namespace Prinonor.Common.Extensions
{
    public static class DateTimeOffsetExtensions
    {
        public static int ToIso8601Weeknumber(this DateTimeOffset date)
        {
            return (date.AddDays(3 - date.DayOfWeek.DayOffset()).DayOfYear - 1) / 7 + 1;
        }

        private static int DayOffset(this DayOfWeek weekDay)
        {
            return ((int)weekDay + 6) % 7;
        }
    }
}
