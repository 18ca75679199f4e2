/*
 * Pairs a holiday name with a date. HolidaysProvider matches only the day and month, so the year
 * has no effect.
 */
using System;

namespace Prinonor.Common.Holidays
{
    public struct NamedDate
    {
        public string Name;

        public DateTime Date;

        public NamedDate(string name, DateTime date)
        {
            Name = name;
            Date = date;
        }
    }
}
