/*
 * Loads the JSON translation file into a text provider and tracks which language folder is loaded.
 * The constructor builds a dictionary that gives each known folder a loaded flag, then loads the
 * folder chosen by GetLanguageTag. Later LoadResources calls switch folders: a successful load
 * makes that folder the only flagged one. ResourcesChanged fires after every attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinonor.Common.Debugging;
using MvvmCross.Exceptions;
using MvvmCross.Localization;
using MvvmCross.Plugin.JsonLocalization;

namespace Prinonor.MvvmCross.Plugins.Localisation
{
	public class TextProviderBuilder : IMvxTextProviderBuilder, IResourcesChanged, ILanguageBuilder
	{
		public event ResourcesChangedEventHandler ResourcesChanged;

		public IMvxTextProvider TextProvider { get; }

		private readonly string _generalNamespaceKey;
		private readonly string _rootFolderForResources;
		private readonly IMvxJsonDictionaryTextLoader _textLoader;
        protected Dictionary<string, bool> Languages;

		public TextProviderBuilder(string nameSpaceName) : this(nameSpaceName, Localisation.TextFolder,
			new MvxEmbeddedJsonDictionaryTextProvider(true))
		{
			// This runs after the chained constructor has already loaded the resources, and later
			// reads of Localisation.GeneralNamespace return this value.
			Localisation.GeneralNamespace = nameSpaceName;
		}

		public TextProviderBuilder(string generalNamespaceKey, string rootFolderForResources, MvxJsonDictionaryTextProvider provider) :
			this(generalNamespaceKey, rootFolderForResources, provider, provider)
		{ }

        public TextProviderBuilder(string generalNamespaceKey, string rootFolderForResources, IMvxJsonDictionaryTextLoader textLoader, IMvxTextProvider textProvider)
		{
			_generalNamespaceKey = generalNamespaceKey;
			_rootFolderForResources = rootFolderForResources;
			_textLoader = textLoader;
			TextProvider = textProvider;

            // The virtual LanguageFolder is read during construction, so an override runs before a
            // subclass constructor body and cannot rely on fields set there.
            CreateLanguageDictionary();
			LoadResources(GetLanguageTag());
		}

	    private IEnumerable<KeyValuePair<string, string>> ResourceFiles => new Dictionary<string, string>
	    {
	        {Localisation.GeneralTranslations, Localisation.GeneralTranslations},

	    };

	    public void LoadResources(string whichLocalizationFolder)
		{
			foreach (var it in ResourceFiles)
			{
                try
                {
                    _textLoader.LoadJsonFromResource(_generalNamespaceKey, it.Key, GetResourceFilePath(whichLocalizationFolder, it.Value));
                    // This is reached only if the load does not throw, so a failed load keeps the
                    // previous folder flagged.
                    UpdateLanguage(whichLocalizationFolder);
                }
                catch (Exception e)
                {
                    Logger.Warning($"Language file could not be loaded for {whichLocalizationFolder}.{it.Key} - {e.ToLongString()}");
                }
			}
			// This is raised even when loading failed. During construction no handler is attached
			// yet.
			ResourcesChanged?.Invoke(this);
		}

		private string GetResourceFilePath(string whichLocalisationFolder, string whichFile)
		{
            // With the default root, folder "de" gives
            // LocalisationResources.Text.de.Translations.json. An empty folder drops that path
            // segment.
            if (string.IsNullOrEmpty(whichLocalisationFolder))
                return $"{_rootFolderForResources}.{whichFile}.json";
			return $"{_rootFolderForResources}.{whichLocalisationFolder}.{whichFile}.json";
		}

        public virtual IList<string> LanguageFolder => new List<string>{string.Empty};
	    public virtual string DefaultLanguage => string.Empty;

	    private void CreateLanguageDictionary()
        {
            Languages = new Dictionary<string, bool>();

            var languageFolders = LanguageFolder;

            if (languageFolders == null || !languageFolders.Any()) return;

            foreach (var it in languageFolders)
            {
                // A duplicate or null folder name makes Add throw, which fails the constructor.
                Languages.Add(it, false);
            }
        }


        public string GetLanguageTag()
        {
            if (Languages == null || !Languages.Any())
                return string.Empty;

            // Returns the first flagged folder. Otherwise it returns DefaultLanguage if that is a
            // known folder, or an empty string.
            foreach (var it in Languages.Where(language => language.Value))
            {
                return it.Key;
            }

            return !Languages.ContainsKey(DefaultLanguage) ? string.Empty : DefaultLanguage;
        }

        private void UpdateLanguage(string languageTag)
        {
            if (Languages == null || !Languages.Any()) return;

            // The flags are cleared through a snapshot, so the dictionary is not enumerated while
            // its values are written.
            foreach (var it in Languages.Where(language => language.Value).ToList())
            {
                Languages[it.Key] = false;
            }

            // A tag outside LanguageFolder leaves every flag cleared, so GetLanguageTag then falls
            // back to DefaultLanguage.
            if (Languages.ContainsKey(languageTag))
            {
                Languages[languageTag] = true;
            }
        }
    }
}
