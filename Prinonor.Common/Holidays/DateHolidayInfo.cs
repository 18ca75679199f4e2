/*
 * Describes one date as filled in by HolidaysProvider.GetHolidayInfo. HolidayName stays null when
 * the date is no holiday.
 */
using System;

namespace Prinonor.Common.Holidays
{
    public struct DateHolidayInfo
    {
        public DateTime Date;

        public bool IsWeekendDay;

        public bool IsHoliday;

        public string HolidayName;

        public DateHolidayInfo(DateTime date) : this()
        {
            Date = date;
        }
    }
}
