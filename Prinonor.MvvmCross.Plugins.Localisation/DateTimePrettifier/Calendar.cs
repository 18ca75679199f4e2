namespace Prinonor.MvvmCross.Plugins.Localisation.DateTimePrettifier
{
    /// <summary>
    /// Fixed counts: every month is taken as 31 days and every year as 365.
    /// </summary>
    public static class Calendar
    {
        /// <summary>
        /// The days in a week.
        /// </summary>
        public const int DaysInAWeek = 7;

        /// <summary>
        /// The days in a month.
        /// </summary>
        public const int DaysInAMonth = 31;

        /// <summary>
        /// The days in a year.
        /// </summary>
        public const int DaysInAYear = 365;
    }
}
