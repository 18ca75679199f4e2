/*
 * Keeps the app's language state as a ReactiveUI object, so Languages and CurrentLanguage raise
 * change notifications through [Reactive]. InitLanguages must run with the available languages
 * before a real selection exists: it replaces the collection, then picks the current language
 * using the code saved under the "language" preference. If a code is saved and the list is not
 * empty, the matching entry is used, or else the first entry; otherwise German "de" is taken from
 * the list or newly created. SetLanguage changes the selection and saves its code, which the next
 * InitLanguages reads back.
 */
using System.Collections.ObjectModel;
using TalroVia.Core.Shared.Constants;
using TalroVia.Core.Shared.Settings;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace TalroVia.Core.Pages.AppStore
{
    public class AppStore : ReactiveObject, IAppStore
    {
        private readonly IAppSettings _appSettings;
        private const string LanguagePreferenceKey = "language";
        [Reactive] public Language CurrentLanguage { get; set; }
        [Reactive] public ObservableCollection<Language> Languages { get; private set; }

        public AppStore(IAppSettings appSettings)
        {
            // Starts empty so bindings see a collection before InitLanguages replaces it.
            Languages = new ObservableCollection<Language>();
            _appSettings = appSettings;
        }

        public void SetLanguage(Language language)
        {
            CurrentLanguage = language;
            _appSettings.SavePreferenceByKey(LanguagePreferenceKey, language.LanguageCode);
        }

        public void InitLanguages(List<Language> languages)
        {
            // Must be assigned before the selection is resolved, because the German fallback reads
            // the Languages property rather than its argument.
            Languages = new ObservableCollection<Language>(languages);
            CurrentLanguage = SetLanguageToPreferenceKeyIfExistsOrGerman(Languages);
        }

        Language SetLanguageToPreferenceKeyIfExistsOrGerman(ObservableCollection<Language> languages)
        {
            var savedLanguage = _appSettings.GetPreferenceByKey(LanguagePreferenceKey);
            // For example, saved "en" with [de, en] gives en, and saved "fr" gives de as the first
            // entry; an empty saved value or an empty list goes to the German fallback.
            if (!string.IsNullOrEmpty(savedLanguage) && languages.Count > 0)
            {
                return GetSavedLanguageIfExistsOrFirstLanguageInList(languages, savedLanguage);
            }
            else
                return GetGermanLanguageFromListOrNewLanguageSetToGerman(languages);
        }

        Language GetSavedLanguageIfExistsOrFirstLanguageInList(ObservableCollection<Language> languages, string savedLanguageCode)
        {
            // SingleOrDefault throws if two entries share the saved code.
            var savedLanguageExistingInLanguages = languages.SingleOrDefault(x => x.LanguageCode == savedLanguageCode);
            return savedLanguageExistingInLanguages ?? languages.First();
        }

        Language GetGermanLanguageFromListOrNewLanguageSetToGerman(ObservableCollection<Language> languages)
        {
            var germanLanguage = Languages.SingleOrDefault(x => x.LanguageCode == "de");
            // A created fallback gets a fresh Guid on each call and is not added to Languages.
            return germanLanguage ?? new Language("de", "Deutsch", Guid.NewGuid());
        }
    }
}
