/*
 * Holds, for each time range, whether PrettyDateTime uses that range's own key or the generic
 * default text. Field initializers copy the static defaults when an instance is constructed.
 * Changing a default later therefore affects only configurations created afterwards, and changing
 * an instance field affects only that instance.
 */
namespace Prinonor.MvvmCross.Plugins.Localisation.DateTimePrettifier
{
	public class PrettyDateTimeTranslationConfiguration
	{
		/// <summary>
		/// The weeks, months and years settings, and both minutes-left and hours-left, each govern
		/// a one-unit key and a several-units key.
		/// </summary>
		public DateTimePrettifierState YearsAgo = PrettyDateTimeTranslationDefaults.Years;
		public DateTimePrettifierState MonthsAgo = PrettyDateTimeTranslationDefaults.Months;
		public DateTimePrettifierState WeeksAgo = PrettyDateTimeTranslationDefaults.Weeks;
		public DateTimePrettifierState DaysAgo = PrettyDateTimeTranslationDefaults.Days;
		public DateTimePrettifierState Yesterday = PrettyDateTimeTranslationDefaults.Yesterday;
		public DateTimePrettifierState HoursAgo = PrettyDateTimeTranslationDefaults.Hours;
		public DateTimePrettifierState MinutesAgo = PrettyDateTimeTranslationDefaults.Minutes;
		public DateTimePrettifierState JustNow = PrettyDateTimeTranslationDefaults.JustNow;

		public DateTimePrettifierState MinutesLeft = PrettyDateTimeTranslationDefaults.MinutesLeft;
		public DateTimePrettifierState HoursLeft = PrettyDateTimeTranslationDefaults.HoursLeft;
		public DateTimePrettifierState Tomorrow = PrettyDateTimeTranslationDefaults.Tomorrow;
		public DateTimePrettifierState DaysLeft = PrettyDateTimeTranslationDefaults.DaysLeft;
		public DateTimePrettifierState WeeksLeft = PrettyDateTimeTranslationDefaults.WeeksLeft;
		public DateTimePrettifierState MonthsLeft = PrettyDateTimeTranslationDefaults.MonthsLeft;
		public DateTimePrettifierState YearsLeft = PrettyDateTimeTranslationDefaults.YearsLeft;
	}

	/// <summary>
	/// Static values that every new configuration copies. They can be reassigned before
	/// configurations are created.
	/// </summary>
	public class PrettyDateTimeTranslationDefaults
	{
		/// <summary>
		/// Fields without an initializer hold the enum's zero value, Translate, so every default
		/// starts as Translate.
		/// </summary>
		public static DateTimePrettifierState Minutes;
		public static DateTimePrettifierState Hours;
		public static DateTimePrettifierState Yesterday;
		public static DateTimePrettifierState Days;
		public static DateTimePrettifierState Weeks = DateTimePrettifierState.Translate;
		public static DateTimePrettifierState Months = DateTimePrettifierState.Translate;
		public static DateTimePrettifierState Years = DateTimePrettifierState.Translate;
		public static DateTimePrettifierState JustNow = DateTimePrettifierState.Translate;

		public static DateTimePrettifierState MinutesLeft = DateTimePrettifierState.Translate;
		public static DateTimePrettifierState HoursLeft = DateTimePrettifierState.Translate;
		public static DateTimePrettifierState Tomorrow = DateTimePrettifierState.Translate;
		public static DateTimePrettifierState DaysLeft = DateTimePrettifierState.Translate;
		public static DateTimePrettifierState WeeksLeft = DateTimePrettifierState.Translate;
		public static DateTimePrettifierState MonthsLeft = DateTimePrettifierState.Translate;
		public static DateTimePrettifierState YearsLeft = DateTimePrettifierState.Translate;
	}
}
