namespace Prinonor.MvvmCross.Plugins.Localisation.DateTimePrettifier
{
	public class TextConstants
	{
		private const string IdPrefix = "prettydatetime_";
		public static string Default = TextConstants.IdPrefix + "default";

		public const string NotYet = TextConstants.IdPrefix + "notYet";
		public const string JustNow = TextConstants.IdPrefix + "justNow";

		public const string OneMinuteAgo = TextConstants.IdPrefix + "oneMinuteAgo";
		public const string XMinutesAgo = TextConstants.IdPrefix + "xMinutesAgo";

		public const string OneHourAgo = TextConstants.IdPrefix + "oneHourAgo";
		public const string XHoursAgo = TextConstants.IdPrefix + "xHoursAgo";

		public const string Yesterday = TextConstants.IdPrefix + "yesterday";

		public const string XDaysAgo = TextConstants.IdPrefix + "xDaysAgo";
		public const string OneWeekAgo = TextConstants.IdPrefix + "oneWeekAgo";
		public const string XWeeksAgo = TextConstants.IdPrefix + "xWeeksAgo";

		public const string OneMonthAgo = TextConstants.IdPrefix + "oneMonthAgo";
		public const string XMonthsAgo = TextConstants.IdPrefix + "xMonthsAgo";

		public const string OneYearAgo = TextConstants.IdPrefix + "oneYearAgo";
		public const string XYearsAgo = TextConstants.IdPrefix + "xYearsAgo";

		public const string OneMinuteLeft = TextConstants.IdPrefix + "oneMinuteLeft";
		public const string XMinutesLeft = TextConstants.IdPrefix + "xMinutesLeft";

		public const string OneHourLeft = TextConstants.IdPrefix + "oneHourLeft";
		public const string XHoursLeft = TextConstants.IdPrefix + "xHoursLeft";

		public const string Tomorrow = TextConstants.IdPrefix + "tomorrow";

		public const string XDaysLeft = TextConstants.IdPrefix + "xDaysLeft";
		public const string OneWeekLeft = TextConstants.IdPrefix + "oneWeekLeft";
		public const string XWeeksLeft = TextConstants.IdPrefix + "xWeeksLeft";

		public const string OneMonthLeft = TextConstants.IdPrefix + "oneMonthLeft";
		public const string XMonthsLeft = TextConstants.IdPrefix + "xMonthsLeft";

		public const string OneYearLeft = TextConstants.IdPrefix + "oneYearLeft";
		public const string XYearsLeft = TextConstants.IdPrefix + "xYearsLeft";
	}
}
