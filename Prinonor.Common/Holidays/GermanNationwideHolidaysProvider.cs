/*
 * Sets up the base HolidaysProvider with a fixed list of five day-and-month holidays and five
 * holidays defined by their offset from Easter Sunday. Weekend handling is inherited unchanged.
 */
using System;
using System.Collections.Generic;

namespace Prinonor.Common.Holidays
{
    public class GermanNationwideHolidaysProvider : HolidaysProvider
    {
        public GermanNationwideHolidaysProvider()
        {
            // HolidaysProvider compares only day and month, so the year 2000 in these dates does
            // not limit the years they apply to.
            FixedHolidays = new List<NamedDate>
            {
                new NamedDate("News Year's Day", new DateTime(2000, 1, 1)),
                new NamedDate("Labor Day", new DateTime(2000, 5, 1)),
                new NamedDate("Day of German Unity", new DateTime(2000, 10, 3)),
                new NamedDate("1. Day of Christmas", new DateTime(2000, 12, 25)),
                new NamedDate("2. Day of Christmas", new DateTime(2000, 12, 26))
            };

            // Offsets count days from Easter Sunday. -2 lands on the Friday before it, 39 on a
            // Thursday and 50 on a Monday.
            EasterRelativeHolidays = new List<EasterRelativeDate>
            {
                new EasterRelativeDate("Good Day", -2),
                new EasterRelativeDate("Easter Sunday", 0),
                new EasterRelativeDate("Easter Monday", +1),
                new EasterRelativeDate("Ascension Day", 39),
                new EasterRelativeDate("Whit Monday", 50)
            };
        }
    }
}
