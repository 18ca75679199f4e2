/*
 * Contract for the shared language state: the available languages, the current selection, and
 * methods to initialise and change it.
 */
using System.Collections.ObjectModel;

namespace TalroVia.Core.Pages.AppStore
{
    public interface IAppStore
    {
        public Language CurrentLanguage { get; set; }

        public ObservableCollection<Language> Languages { get; }
        public void SetLanguage(Language language);

        public void InitLanguages(List<Language> languages);
    }
}
