/*
 * Tests the MvvmCross localisation plugin with a TextProviderBuilder limited to German and English
 * resources from the test assembly, with German as default. The first two tests register the
 * builder and its text provider as MvvmCross singletons before creating binders or view models;
 * these registrations are global, so each test replaces what another one registered. Covered are
 * binder lookups and change events, a view model choosing the user's language and detaching when
 * destroyed, and relative date text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Plugin.JsonLocalization;
using Prinonor.MvvmCross.Plugins.Localisation;
using Prinonor.MvvmCross.Plugins.Localisation.Converters;
using Prinonor.MvvmCross.Plugins.Localisation.DateTimePrettifier;
using Xunit;

namespace TalroVia.Tests.Localisation
{
    public class LocalisationTests
    {
        private const string AssemblyName = "TalroVia.Tests";

        private class GermanEnglishTexts : TextProviderBuilder
        {
            public GermanEnglishTexts() : base(AssemblyName)
            {
            }

            public override IList<string> LanguageFolder => new List<string> {"de", "en"};
            /// <summary>
            /// Because the default is "de", lookups made before any LoadResources call return
            /// German text.
            /// </summary>
            public override string DefaultLanguage => "de";
        }

        [Fact]
        public void LanguageBindersServeTheLoadedLanguageAndFollowAChange()
        {
            var builder = new GermanEnglishTexts();
            Mvx.RegisterSingleton<IMvxTextProviderBuilder>(builder);
            Mvx.RegisterSingleton(builder.TextProvider);
            var binder = new EventedLanguageBinder(AssemblyName);
            var changes = 0;
            binder.ResourcesChanged += _ => changes++;

            Assert.Equal("Hallo", binder.GetText("hello"));
            // The converter's value "title" goes through PrefixingLanguageBinder, which looks it
            // up as "menu_title".
            Assert.Equal("Menü", new TranslateTextConverter().Convert("title", typeof(string), new PrefixingLanguageBinder("menu_", binder), CultureInfo.InvariantCulture));
            // An unknown key comes back as the key itself.
            Assert.Equal("missing_key", binder.GetText("missing_key"));

            builder.LoadResources("en");

            // Switching to English raises ResourcesChanged exactly once and changes the language
            // tag.
            Assert.Equal(1, changes);
            Assert.Equal("en", builder.GetLanguageTag());
            Assert.Equal("Hello", binder.GetText("hello"));
        }

        private class Screen : Prinonor.MvvmCross.Plugins.Localisation.ViewModels.LocalizedViewModel
        {
            public int TextSourceChanges;

            protected override void RaiseTextSourceChanged(object sender) => TextSourceChanges++;
        }

        [Fact]
        public async Task AScreenLoadsTheTextsOfTheUserLanguageAndLetsGoOfItsBinderWhenDestroyed()
        {
            var builder = new GermanEnglishTexts();
            Mvx.RegisterSingleton<IMvxTextProviderBuilder>(builder);
            Mvx.RegisterSingleton(builder.TextProvider);
            var culture = CultureInfo.CurrentCulture;
            var uiCulture = CultureInfo.CurrentUICulture;
            // Both cultures are set to en-US only around Initialize and restored in finally so
            // later code sees the originals; the screen is expected to pick English from them.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            var screen = new Screen();
            try
            {
                await screen.Initialize();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = uiCulture;
            }
            Assert.Equal("en", builder.GetLanguageTag());
            Assert.Equal("Hello", screen.TextSource.GetText("hello"));

            // After ViewDestroy, a later language change must not reach the screen, which
            // RaiseTextSourceChanged counting zero shows.
            screen.ViewDestroy();
            builder.LoadResources("de");

            Assert.Equal(0, screen.TextSourceChanges);
        }

        [Fact]
        public void PrettyDatesTellHowLongAgo()
        {
            var texts = new GermanEnglishTexts();
            var binder = new Binder(texts.TextProvider);
            var now = new DateTime(2026, 12, 10, 9, 30, 0);
            // A fixed ReferenceTimestamp makes the output independent of the clock; the results
            // are German, the builder's default language.
            string Pretty(DateTime timestamp) => new PrettyDateTime(timestamp, binder) {ReferenceTimestamp = now}.ToString();

            Assert.Equal("vor 5 Minuten", Pretty(now.AddMinutes(-5)));
            Assert.Equal("gestern um 20:15", Pretty(new DateTime(2026, 12, 9, 20, 15, 0)));
            Assert.Equal("vor 2 Wochen", Pretty(now.AddDays(-16)));
        }

        private class Binder : MvxLanguageBinder
        {
            private readonly IMvxTextProvider _provider;

            public Binder(IMvxTextProvider provider) : base(AssemblyName, Prinonor.MvvmCross.Plugins.Localisation.Localisation.GeneralTranslations)
            {
                _provider = provider;
            }

            /// <summary>
            /// Lookups go straight to the provider passed in.
            /// </summary>
            protected override IMvxTextProvider TextProvider => _provider;
        }
    }
}
