/*
 * Decides for a date whether it is a weekend day, a holiday or a business day. Holidays come from
 * two replaceable lists: fixed entries matched on day and month, and offsets from Easter Sunday,
 * which is computed for each year. The Is* methods and GetHolidayInfo all go through two private
 * lookups that return the first matching entry or null. A null list means there are no holidays of
 * that kind. Sunday is always a weekend day; Saturday is one only while SaturdayIsWeekend is true,
 * which is the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prinonor.Common.Holidays
{
    public class HolidaysProvider : IHolidaysProvider
    {
        private bool _saturdayIsWeekend = true;
        public bool SaturdayIsWeekend
        {
            get { return _saturdayIsWeekend; }
            set { _saturdayIsWeekend = value; }
        }

        /// <summary>
        /// Each lookup reads these properties once per call, so a replaced list takes effect on the
        /// next call.
        /// </summary>
        public IList<NamedDate> FixedHolidays { get; set; }
        public IList<EasterRelativeDate> EasterRelativeHolidays { get; set; }

        public bool IsBusinessDay(DateTime date)
        {
            return !IsNonBusinessDay(date);
        }

        public bool IsNonBusinessDay(DateTime date)
        {
            return IsWeekend(date) || IsHoliday(date);
        }

        public bool IsHoliday(DateTime date)
        {
            return IsFixedHoliday(date) || IsEasterRelativeHoliday(date);
        }

        public bool IsFixedHoliday(DateTime date)
        {
            return GetFixedHoliday(date).HasValue;
        }

        public bool IsEasterRelativeHoliday(DateTime date)
        {
            return GetEasterRelativeHoliday(date).HasValue;
        }

        public bool IsWeekend(DateTime date)
        {
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return true;
                case DayOfWeek.Saturday:
                    return SaturdayIsWeekend;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Computes Gregorian Easter Sunday with integer arithmetic. The final n counts days from
        /// 22 March: n = 1 gives 22 March, n = 10 gives 31 March (n + 21), and n = 11 gives 1 April
        /// (n - 10).
        /// </summary>
        public DateTime GetEasterDate(int year)
        {
            int a = year % 19 + 1;

            int b = ((year + (year / 4)) - (year / 100) + (year / 400)) % 7;
            if (b < 0)
                b += 7;

            int c = (year - 1600) / 100 - (year - 1600) / 400;
            int d = ((year - 1400) / 100 * 8) / 25;
            int e = ((3 - (11 * a) + c - d) % 30);
            // C# % keeps the sign of the dividend, so a negative e is shifted into 0..29. For
            // example, -26 becomes 4.
            if (e < 0)
                e += 30;
            // Lowers e by one when it is 29, or when it is 28 and a exceeds 11. With e at most 28
            // and i at most 6, n stays at most 35, which is 25 April.
            if (e == 29 || ((e == 28) && (a > 11)))
                e--;

            // Normalized in the same way as e, into the range 0..6.
            int i = (4 - e - b) % 7;
            if (i < 0)
                i += 7;

            int n = e + i + 1;

            if (n < 11)
                return new DateTime(year, 3, n + 21);
            else
                return new DateTime(year, 4, n - 10);
        }

        /// <summary>
        /// Fixed holidays take precedence. When a date matches both lists, the fixed entry's name
        /// is returned and the Easter lookup is skipped. IsWeekendDay is set independently, so a
        /// holiday on a weekend has both flags true.
        /// </summary>
        public DateHolidayInfo GetHolidayInfo(DateTime date)
        {
            var info = new DateHolidayInfo(date)
            {
                IsWeekendDay = IsWeekend(date)
            };

            var fixedHoliday = GetFixedHoliday(date);
            if (fixedHoliday.HasValue)
            {
                info.IsHoliday = true;
                info.HolidayName = fixedHoliday.Value.Name;
                return info;
            }

            var easterHoliday = GetEasterRelativeHoliday(date);
            if (easterHoliday.HasValue)
            {
                info.IsHoliday = true;
                info.HolidayName = easterHoliday.Value.Name;
            }

            return info;
        }

        /// <summary>
        /// Ignores the year, so each fixed entry recurs every year. An entry for 29 February
        /// matches only in leap years.
        /// </summary>
        private bool IsSameDay(DateTime a, DateTime b)
        {
            return a.Day == b.Day && a.Month == b.Month;
        }

        private NamedDate? GetFixedHoliday(DateTime date)
        {
            var holidays = FixedHolidays;
            if (holidays == null) return null;

            // Every entry is tested. With duplicates, the first one in list order supplies the
            // name.
            var holiday = holidays.Where(day => IsSameDay(day.Date, date)).ToArray();
            return holiday.Length > 0 ? holiday[0] : default(NamedDate?);
        }

        private EasterRelativeDate? GetEasterRelativeHoliday(DateTime date)
        {
            var holidays = EasterRelativeHolidays;
            if (holidays == null) return null;

            // Easter is recomputed for the checked date's own year on every call. Each entry's
            // offset is added to it and then compared on day and month.
            var easterDate = GetEasterDate(date.Year);
            var holiday = holidays.Where(day => IsSameDay(easterDate.AddDays(day.DaysToEaster), date)).ToArray();
            return holiday.Length > 0 ? holiday[0] : default(EasterRelativeDate?);
        }
    }
}
