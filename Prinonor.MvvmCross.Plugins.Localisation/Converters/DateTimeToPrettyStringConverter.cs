/*
 * Turns a DateTime into relative-time text through Prettify, which builds a PrettyDateTime with
 * the binder. If the converter parameter is not an IMvxLanguageBinder, the result is an empty
 * string.
 */
using System;
using System.Globalization;
using Prinonor.MvvmCross.Plugins.Localisation.DateTimePrettifier;
using MvvmCross.Converters;
using MvvmCross.Localization;

namespace Prinonor.MvvmCross.Plugins.Localisation.Converters
{
    public class DateTimeToPrettyStringConverter : MvxValueConverter<DateTime, string>
    {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(parameter is IMvxLanguageBinder languageBinder)) return string.Empty;

            return value.Prettify(languageBinder);
        }
    }
}
