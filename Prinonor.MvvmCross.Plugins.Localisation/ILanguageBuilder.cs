/*
 * Describes the language folders, the default folder and the current language tag.
 */
using System.Collections.Generic;

namespace Prinonor.MvvmCross.Plugins.Localisation
{
    public interface ILanguageBuilder
    {
        IList<string> LanguageFolder { get; }
        string DefaultLanguage { get; }
        string GetLanguageTag();
    }
}
