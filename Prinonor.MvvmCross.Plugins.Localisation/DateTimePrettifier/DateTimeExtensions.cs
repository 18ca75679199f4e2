using System;
using MvvmCross.Localization;

namespace Prinonor.MvvmCross.Plugins.Localisation.DateTimePrettifier
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Extension method that converts the <see cref="DateTime"/> to a readable string based on how long
        /// ago/left the timestamp is from now.
        /// </summary>
        /// <param name="timestamp">Monday, 9 May 2016 11:05:00</param>
        /// <param name="languageBinder">MvvmCross language binder, tested and works with JsonTranslations</param>
        public static String Prettify(this DateTime timestamp, IMvxLanguageBinder languageBinder)
        {
            // No reference timestamp is set, so the text is measured against DateTime.Now at the
            // moment of this call.
            return new PrettyDateTime(timestamp, languageBinder).ToString();
        }
    }
}
