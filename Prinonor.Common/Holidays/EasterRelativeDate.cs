/*
 * Names a holiday by its distance in days from Easter Sunday, negative before it. HolidaysProvider
 * adds this offset to Easter Sunday of the checked year.
 */
namespace Prinonor.Common.Holidays
{
    public struct EasterRelativeDate
    {
        public string Name;

        public int DaysToEaster;

        public EasterRelativeDate(string name, int daysToEaster)
        {
            Name = name;
            DaysToEaster = daysToEaster;
        }
    }
}
