/*
 * Base view model that creates its language binder on first use and loads translations for the UI
 * language on the first Initialize. The binder forwards resource reloads to RaiseTextSourceChanged
 * and is disposed when the view is destroyed.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.ViewModels;

namespace Prinonor.MvvmCross.Plugins.Localisation.ViewModels
{
    public abstract class LocalizedViewModel : MvxViewModel
    {
        private IMvxLanguageBinder _textSource;
        private static bool _languageInitialized;

        /// <summary>
        /// The language binder used to translate references in a language file to text in the current Language.
        /// </summary>
        /// <value>The text source.</value>
        public IMvxLanguageBinder TextSource => _textSource ?? (_textSource = CreateLanguageBinder());

        protected virtual string LanguageBinderNamespaceName => Localisation.GeneralNamespace;
        protected virtual string LanguageBinderTypeName => Localisation.GeneralTranslations;

        protected virtual IMvxLanguageBinder CreateLanguageBinder()
        {
            // Overriding RaiseTextSourceChanged lets a subclass react when the builder reloads its
            // resources.
            return new EventedLanguageBinder(RaiseTextSourceChanged, LanguageBinderNamespaceName, LanguageBinderTypeName);
        }

        protected virtual void RaiseTextSourceChanged(object sender)
        {
            
        }


        public override Task Initialize()
        {
            UpdateTranslationLanguage();

            return base.Initialize();
        }

        /// <summary>
        /// Disposing unbinds the cached binder from the builder's event; that binder binds again on
        /// its next lookup.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            (_textSource as IDisposable)?.Dispose();
            base.ViewDestroy(viewFinishing);
        }

        private static void UpdateTranslationLanguage()
        {
            // Only the first call that finds a registered builder loads anything, for example
            // "de". Without a builder the flag stays false, so a later Initialize tries again.
            if (_languageInitialized) return;

            if (Mvx.TryResolve<IMvxTextProviderBuilder>(out var textProviderBuilder))
            {
                var userLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower();

                textProviderBuilder.LoadResources(userLanguage);
                _languageInitialized = true;
            }
        }
    }
}
