/*
 * Covers the property-change chain. SyncStateController raises PropertyChanged only when a value
 * really changes. MainViewModel takes its language from the AppStore after InitLanguages has read
 * the saved preference. The second test saves the preference before InitLanguages and resolves
 * MainViewModel only afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalroVia.Core.Pages;
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Shared.Services.Sync;
using TalroVia.Tests.Synchronization;
using Xunit;

namespace TalroVia.Tests.App
{
    [Collection(nameof(AppHost))]
    public class ReactiveChainTests
    {
        [Fact]
        public void AWovenReactivePropertyNotifiesOnlyWhenItsValueChanges()
        {
            var controller = new SyncStateController();
            var changed = new List<string>();
            controller.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            controller.Description = "Tabellen werden synchronisiert";
            // Assigning the same text again raises nothing, so Description appears in the list
            // only once.
            controller.Description = "Tabellen werden synchronisiert";
            controller.Progress = 50;

            Assert.Equal(new[] {nameof(SyncStateController.Description), nameof(SyncStateController.Progress)}, changed);
            Assert.Equal("Tabellen werden synchronisiert", controller.Description);
        }

        [Fact]
        public async Task TheMainPageFollowsTheLanguageTheAppStoreInitialisesFromThePreference()
        {
            using var server = new ContentServer();
            var host = new AppHost(server.BaseUrl);
            await host.SetupSync();
            host.Settings.SavePreferenceByKey("language", "en");
            var appStore = host.Get<IAppStore>();

            // The saved "en" is in this list, so it is chosen over the first entry "de".
            appStore.InitLanguages(new List<Language> {new Language("de", "Deutsch", Guid.NewGuid()), new Language("en", "English", Guid.NewGuid())});
            var main = host.Get<MainViewModel>();

            Assert.Equal("en", appStore.CurrentLanguage.LanguageCode);
            Assert.Equal("en", main.CurrentLanguage.LanguageCode);
            Assert.Equal(2, main.AvailableLanguages.Count);
        }
    }
}
