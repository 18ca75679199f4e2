/*
 * Keys that PrettyDateTime looks up through the language binder, each built on the same prefix.
 * The language file needs an entry for each key that is in use. The first format argument is a
 * count or a TimeSpan, and the second is the timestamp.
 */
namespace Prinonor.MvvmCross.Plugins.Localisation.DateTimePrettifier
{
	public class TextConstants
	{
		private const string IdPrefix = "prettydatetime_";
		/// <summary>
		/// Default is a static field rather than a constant, so it can be reassigned at runtime and
		/// DefaultTranslate will read the new key. The constants are fixed at compile time.
		/// </summary>
		public static string Default = IdPrefix + "default";

		public const string NotYet = IdPrefix + "notYet";
		public const string JustNow = IdPrefix + "justNow";

		public const string OneMinuteAgo = IdPrefix + "oneMinuteAgo";
		public const string XMinutesAgo = IdPrefix + "xMinutesAgo";

		public const string OneHourAgo = IdPrefix + "oneHourAgo";
		public const string XHoursAgo = IdPrefix + "xHoursAgo";

		public const string Yesterday = IdPrefix + "yesterday";

		public const string XDaysAgo = IdPrefix + "xDaysAgo";
		public const string OneWeekAgo = IdPrefix + "oneWeekAgo";
		public const string XWeeksAgo = IdPrefix + "xWeeksAgo";

		public const string OneMonthAgo = IdPrefix + "oneMonthAgo";
		public const string XMonthsAgo = IdPrefix + "xMonthsAgo";

		public const string OneYearAgo = IdPrefix + "oneYearAgo";
		public const string XYearsAgo = IdPrefix + "xYearsAgo";

		public const string OneMinuteLeft = IdPrefix + "oneMinuteLeft";
		public const string XMinutesLeft = IdPrefix + "xMinutesLeft";

		public const string OneHourLeft = IdPrefix + "oneHourLeft";
		public const string XHoursLeft = IdPrefix + "xHoursLeft";

		public const string Tomorrow = IdPrefix + "tomorrow";

		public const string XDaysLeft = IdPrefix + "xDaysLeft";
		public const string OneWeekLeft = IdPrefix + "oneWeekLeft";
		public const string XWeeksLeft = IdPrefix + "xWeeksLeft";

		public const string OneMonthLeft = IdPrefix + "oneMonthLeft";
		public const string XMonthsLeft = IdPrefix + "xMonthsLeft";

		public const string OneYearLeft = IdPrefix + "oneYearLeft";
		public const string XYearsLeft = IdPrefix + "xYearsLeft";
	}
}
