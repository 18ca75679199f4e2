/*
 * Turns a timestamp into relative text, such as yesterday or a number of weeks ago, by comparing
 * it with a reference time that defaults to the current local time. ToString picks one of three
 * paths: the same calendar day is measured in seconds, an earlier day in whole days, and a later
 * day in negative whole days. Each range reads its state from TranslationConfiguration, and
 * Translate then fetches either that range's key or the generic default key. Every lookup passes
 * the timestamp as the second format argument.
 */
using System;
using MvvmCross.Localization;

namespace Prinonor.MvvmCross.Plugins.Localisation.DateTimePrettifier
{
	public class PrettyDateTime
	{
		private DateTime? _referenceTimestamp;

		public DateTime ReferenceTimestamp
		{
			// Until a value is assigned, each read returns DateTime.Now; assigning one fixes the
			// point of comparison.
			get { return _referenceTimestamp ?? DateTime.Now; }
			set { _referenceTimestamp = value; }
		}

		public DateTime Timestamp { get; }

		public IMvxLanguageBinder LanguageBinder { get; set; }

		public PrettyDateTimeTranslationConfiguration TranslationConfiguration { get; }

		public PrettyDateTime(DateTime timestamp, IMvxLanguageBinder binder, 
		                      PrettyDateTimeTranslationConfiguration configuration = null)
		{
			Timestamp = timestamp;
			LanguageBinder = binder;
			// A null configuration gets a new instance, which copies the static defaults as they
			// stand now.
			TranslationConfiguration = configuration ?? new PrettyDateTimeTranslationConfiguration();
		}

		public override string ToString()
		{
			var currentTime = Timestamp;
			var now = ReferenceTimestamp;
			// A positive difference means the timestamp lies before the reference: 9 May 12:00
			// against 7 May 12:00 gives two days.
			var difference = now.Subtract(currentTime);

			var isToday = now.Date == currentTime.Date;

			// Earlier or later times on the same date take the seconds branch. An earlier date
			// goes to WasInPast, and a later date goes to IsInFuture.
			if (difference > TimeSpan.Zero || isToday)
			{
				return isToday ? IsReferenceDay(difference) : WasInPast(difference);
			}
			return IsInFuture(difference);
		}

		private string WasInPast(TimeSpan diff)
		{
			var currentTime = Timestamp;
			var now = ReferenceTimestamp;
			// The cast truncates, so 1 day 14 hours becomes 1.
			var dayDiff = (int)diff.TotalDays;

			if (dayDiff <= 1)
			{
				// Only the day of month is compared. With now at 9 May 01:00 and the timestamp at
				// 8 May 23:00, dayDiff is 0 and both days are 8, so Yesterday is chosen.
				if (now.AddDays(-1).Day == currentTime.Day)
				{
					return Translate(TranslationConfiguration.Yesterday, currentTime, b => b.GetText(TextConstants.Yesterday, diff, currentTime));
				}
				// A day boundary that does not match yesterday adds one day: 9 May 10:00 against 7
				// May 20:00 gives 1, which becomes 2 days ago.
				dayDiff += 1;
			}

			if (dayDiff < Calendar.DaysInAWeek)
			{
				return Translate(TranslationConfiguration.DaysAgo, currentTime, b => b.GetText(TextConstants.XDaysAgo, dayDiff, currentTime));
			}

			// Differences of 7 to 13 days use the one-week key and pass the raw day count.
			if (dayDiff < Calendar.DaysInAWeek*2)
			{
				return Translate(TranslationConfiguration.WeeksAgo, currentTime, b => b.GetText(TextConstants.OneWeekAgo, dayDiff, currentTime));
			}

			if (dayDiff < Calendar.DaysInAMonth)
			{
				// Weeks are rounded down, so 20 days gives 2.
				return Translate(TranslationConfiguration.WeeksAgo, currentTime, b => b.GetText(TextConstants.XWeeksAgo, Math.Floor(((double)dayDiff) / Calendar.DaysInAWeek), currentTime));
			}

			// Months use a fixed length of 31 days, so 40 days gives 1, and 100 days gives 3 in
			// the next branch.
			if (dayDiff < Calendar.DaysInAMonth*2)
			{
				return Translate(TranslationConfiguration.MonthsAgo, currentTime, b => b.GetText(TextConstants.OneMonthAgo, Math.Floor(((double)dayDiff) / Calendar.DaysInAMonth), currentTime));
			}

			if (dayDiff < Calendar.DaysInAYear)
			{
				return Translate(TranslationConfiguration.MonthsAgo, currentTime, b => b.GetText(TextConstants.XMonthsAgo, Math.Floor(((double)dayDiff) / Calendar.DaysInAMonth), currentTime));
			}

			if (dayDiff < Calendar.DaysInAYear*2)
			{
				return Translate(TranslationConfiguration.YearsAgo, currentTime, b => b.GetText(TextConstants.OneYearAgo, Math.Floor(((double)dayDiff) / Calendar.DaysInAYear), currentTime));
			}

			if (dayDiff >= Calendar.DaysInAYear*2)
			{
				return Translate(TranslationConfiguration.YearsAgo, currentTime, b => b.GetText(TextConstants.XYearsAgo, Math.Floor(((double)dayDiff) / Calendar.DaysInAYear), currentTime));
			}

			return DefaultTranslate(currentTime);
		}

		private string IsInFuture(TimeSpan diff)
		{
			var currentTime = Timestamp;
			var now = ReferenceTimestamp;
			// The difference is negative here, and truncation moves toward zero, so 1.9 days ahead
			// becomes -1.
			var dayDiff = (int)diff.TotalDays;

			if (dayDiff >= (-1))
			{
				// Now at 9 May 10:00 and the timestamp at 10 May 09:00 give dayDiff 0 and a
				// matching day 10, so Tomorrow is used with argument 0.
				if (now.AddDays(1).Day == currentTime.Day)
				{
					return Translate(TranslationConfiguration.Tomorrow, currentTime, b => b.GetText(TextConstants.Tomorrow, -1*dayDiff, currentTime));
				}
				// This moves one day further ahead: 11 May 08:00 against the same now goes from -1
				// to -2 and reads as 2 days left.
				dayDiff -= 1;
			}

			if (dayDiff > -Calendar.DaysInAWeek)
			{
				return Translate(TranslationConfiguration.DaysLeft, currentTime, b => b.GetText(TextConstants.XDaysLeft, -1*dayDiff, currentTime));
			}

			if (dayDiff > -Calendar.DaysInAWeek*2)
			{
				return Translate(TranslationConfiguration.WeeksLeft, currentTime, b => b.GetText(TextConstants.OneWeekLeft, dayDiff*-1, currentTime));
			}

			if (dayDiff > -Calendar.DaysInAMonth)
			{
				return Translate(TranslationConfiguration.WeeksLeft, currentTime, b => b.GetText(TextConstants.XWeeksLeft, Math.Floor((dayDiff*-1.0)/Calendar.DaysInAWeek), currentTime));
			}

			if (dayDiff > -Calendar.DaysInAMonth*2)
			{
				return Translate(TranslationConfiguration.MonthsLeft, currentTime, b => b.GetText(TextConstants.OneMonthLeft, Math.Floor((dayDiff*-1.0)/Calendar.DaysInAMonth), currentTime));
			}

			if (dayDiff > -Calendar.DaysInAYear)
			{
				return Translate(TranslationConfiguration.MonthsLeft, currentTime, b => b.GetText(TextConstants.XMonthsLeft, Math.Floor((dayDiff*-1.0)/Calendar.DaysInAMonth), currentTime));
			}

			if (dayDiff > -Calendar.DaysInAYear*2)
			{
				return Translate(TranslationConfiguration.YearsLeft, currentTime, b => b.GetText(TextConstants.OneYearLeft, Math.Floor((dayDiff*-1.0)/Calendar.DaysInAYear), currentTime));
			}

			return Translate(TranslationConfiguration.YearsLeft, currentTime, b => b.GetText(TextConstants.XYearsLeft, Math.Floor((dayDiff*-1.0)/Calendar.DaysInAYear), currentTime));
		}

		private string IsReferenceDay(TimeSpan diff)
		{
			var currentTime = Timestamp;
			// Counted in whole seconds. The count is negative when the timestamp falls later in
			// the same day.
			var secDiff = (int)diff.TotalSeconds;

			if (secDiff < 0)
			{
				if (secDiff > (-60))
				{
					// These keys receive the raw TimeSpan rather than a count, so the translation
					// text must format it. Later times pass a negative span.
					return Translate(TranslationConfiguration.JustNow, currentTime, b => b.GetText(TextConstants.JustNow, diff, currentTime));
				}

				if (secDiff > (-60*2))
				{
					return Translate(TranslationConfiguration.MinutesLeft, currentTime, b => b.GetText(TextConstants.OneMinuteLeft, diff, currentTime));
				}

				if (secDiff > (-60*60))
				{
					return Translate(TranslationConfiguration.MinutesLeft, currentTime, b => b.GetText(TextConstants.XMinutesLeft, diff, currentTime));
				}

				if (secDiff > (-60*60*2))
				{
					return Translate(TranslationConfiguration.HoursLeft, currentTime, b => b.GetText(TextConstants.OneHourLeft, diff, currentTime));
				}

				return Translate(TranslationConfiguration.HoursLeft, currentTime, b => b.GetText(TextConstants.XHoursLeft, diff, currentTime));
			}

			if (secDiff < 60)
			{
				return Translate(TranslationConfiguration.JustNow, currentTime, b => b.GetText(TextConstants.JustNow, diff, currentTime));
			}

			if (secDiff < 60*2)
			{
				return Translate(TranslationConfiguration.MinutesAgo, currentTime, b => b.GetText(TextConstants.OneMinuteAgo, diff, currentTime));
			}

			if (secDiff < 60*60)
			{
				return Translate(TranslationConfiguration.MinutesAgo, currentTime, b => b.GetText(TextConstants.XMinutesAgo, diff, currentTime));
			}

			if (secDiff < 60*60*2)
			{
				return Translate(TranslationConfiguration.HoursAgo, currentTime, b => b.GetText(TextConstants.OneHourAgo, diff, currentTime));
			}

			return Translate(TranslationConfiguration.HoursAgo, currentTime, b => b.GetText(TextConstants.XHoursAgo, diff, currentTime));
		}

		/// <summary>
		/// The lookup is wrapped in a delegate, so only the chosen branch calls the binder. Any
		/// state other than Translate falls back to the default text.
		/// </summary>
		private string Translate(DateTimePrettifierState translation, DateTime timestamp, Func<IMvxLanguageBinder, string> translator)
		{
			switch (translation)
			{
				case DateTimePrettifierState.Translate:
					{
						return translator(LanguageBinder);
					}
				default:
					{
						return DefaultTranslate(timestamp);
					}
			}
		}

		private string DefaultTranslate(DateTime timestamp)
		{
			// The null first argument keeps the timestamp at format position one, as in every
			// other lookup.
			return LanguageBinder.GetText(TextConstants.Default, null, timestamp);
		}
	}
}
