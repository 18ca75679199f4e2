/*
 * Culture names in language-region form for German, British English and Russian.
 */
namespace TalroVia.Core.Shared.Constants
{
    public static class LanguageConst
    {
        public const string DE = "de-DE";
        public const string EN = "en-GB";
        public const string RU = "ru-RU";
    }
}
