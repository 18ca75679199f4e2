/*
 * Looks up the bound string as a key through the language binder passed as the converter
 * parameter. Any other parameter yields null.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.Localization;

namespace Prinonor.MvvmCross.Plugins.Localisation.Converters
{
    public class TranslateTextConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return (parameter as IMvxLanguageBinder)?.GetText(value);
        }
    }
}
