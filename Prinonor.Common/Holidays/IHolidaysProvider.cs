/*
 * Calendar queries for a date: business day or not, holiday, weekend, holiday details, and
 * Easter's date in a year.
 */
using System;

namespace Prinonor.Common.Holidays
{
    public interface IHolidaysProvider
    {
        bool IsBusinessDay(DateTime date);
        bool IsNonBusinessDay(DateTime date);
        bool IsHoliday(DateTime date);
        bool IsWeekend(DateTime date);
        DateTime GetEasterDate(int year);
        DateHolidayInfo GetHolidayInfo(DateTime date);
    }
}
