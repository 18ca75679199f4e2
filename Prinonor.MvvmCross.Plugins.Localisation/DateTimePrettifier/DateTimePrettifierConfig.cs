/*
 * An empty subclass of PrettyDateTimeTranslationDefaults that adds no members of its own.
 */
using System;

namespace Prinonor.MvvmCross.Plugins.Localisation.DateTimePrettifier
{
    [Obsolete("Use the PrettyDateTime class or at least the PrettyDateTimeTranslationDefaults instead")]
	public class DateTimePrettifierConfig : PrettyDateTimeTranslationDefaults{}
}
