/*
 * Exercises GermanNationwideHolidaysProvider. One year's nationwide holidays, both fixed dates and
 * ones relative to Easter, must all be reported, and a name lookup must return the English holiday
 * name. A plain weekday must count as a business day and a weekend day as a non-business day. A
 * theory then compares computed Easter Sundays for years spread over several centuries.
 */
using System;
using Prinonor.Common.Holidays;
using Xunit;

namespace TalroVia.Tests.Common
{
    public class HolidaysTests
    {
        private readonly GermanNationwideHolidaysProvider _provider = new GermanNationwideHolidaysProvider();

        [Fact]
        public void GermanNationwideHolidaysOf2024AreFixedAndEasterRelativeDates()
        {
            var holidays = new[]
            {
                new DateTime(2024, 1, 1), new DateTime(2024, 3, 29), new DateTime(2024, 3, 31), new DateTime(2024, 4, 1),
                new DateTime(2024, 5, 1), new DateTime(2024, 5, 9), new DateTime(2024, 5, 20), new DateTime(2024, 10, 3),
                new DateTime(2024, 12, 25), new DateTime(2024, 12, 26)
            };
            foreach (var day in holidays)
            {
                // The date's short string is passed as the failure message, so a failing run names
                // the missing holiday.
                Assert.True(_provider.IsHoliday(day), day.ToShortDateString());
            }

            Assert.Equal("Whit Monday", _provider.GetHolidayInfo(new DateTime(2024, 5, 20)).HolidayName);
            Assert.False(_provider.IsHoliday(new DateTime(2024, 4, 2)));
            Assert.True(_provider.IsBusinessDay(new DateTime(2024, 4, 2)));
            Assert.True(_provider.IsNonBusinessDay(new DateTime(2024, 4, 6)));
        }

        [Theory]
        [InlineData(1954, 4, 18)]
        [InlineData(1981, 4, 19)]
        [InlineData(2008, 3, 23)]
        [InlineData(2019, 4, 21)]
        [InlineData(2038, 4, 25)]
        [InlineData(2285, 3, 22)]
        public void EasterDateIsRightAcrossYearsAndItsExceptionRules(int year, int month, int day)
        {
            // The comparison is exact, so GetEasterDate must return midnight of the day, with no
            // time part.
            Assert.Equal(new DateTime(year, month, day), _provider.GetEasterDate(year));
        }
    }
}
