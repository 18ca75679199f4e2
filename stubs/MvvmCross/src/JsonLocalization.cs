// Stand-in for MvvmCross.Plugin.JsonLocalization: JSON dictionaries of texts, loaded from embedded resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using MvvmCross.Localization;

namespace MvvmCross.Plugin.JsonLocalization
{
    public interface IMvxTextProviderBuilder
    {
        IMvxTextProvider TextProvider { get; }

        void LoadResources(string whichLocalizationFolder);
    }

    public interface IMvxJsonDictionaryTextLoader
    {
        void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath);
    }

    /// <summary>
    /// Keeps the texts of the loaded JSON dictionaries; a key that was not loaded gives the key itself when errors are masked.
    /// </summary>
    public abstract class MvxJsonDictionaryTextProvider : IMvxTextProvider, IMvxJsonDictionaryTextLoader
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
        private readonly bool _maskErrors;

        protected MvxJsonDictionaryTextProvider(bool maskErrors = true)
        {
            _maskErrors = maskErrors;
        }

        protected abstract string GetTextFromResource(string namespaceKey, string resourcePath);

        public void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath)
        {
            var json = GetTextFromResource(namespaceKey, resourcePath)
                       ?? throw new ArgumentException($"Resource {resourcePath} not found in {namespaceKey}");
            // The JSON is parsed here with System.Text.Json. The MvvmCross plugin instead
            // deserializes it through the IMvxJsonConverter registered with its container.
            var entries = JsonSerializer.Deserialize<Dictionary<string, string>>(json);
            lock (_texts)
            {
                foreach (var entry in entries)
                {
                    _texts[Key(namespaceKey, typeKey, entry.Key)] = entry.Value;
                }
            }
        }

        public string GetText(string namespaceKey, string typeKey, string name)
        {
            lock (_texts)
            {
                if (_texts.TryGetValue(Key(namespaceKey, typeKey, name), out var text)) return text;
            }
            if (_maskErrors) return name;
            throw new KeyNotFoundException($"No text for {Key(namespaceKey, typeKey, name)}");
        }

        private static string Key(string namespaceKey, string typeKey, string name) => $"{namespaceKey}|{typeKey}|{name}";
    }

    /// <summary>
    /// Reads the JSON dictionaries from the resources embedded in the assembly named by the namespace key.
    /// </summary>
    public class MvxEmbeddedJsonDictionaryTextProvider : MvxJsonDictionaryTextProvider
    {
        public MvxEmbeddedJsonDictionaryTextProvider(bool maskErrors = true) : base(maskErrors)
        {
        }

        protected override string GetTextFromResource(string namespaceKey, string resourcePath)
        {
            var assembly = Assembly.Load(new AssemblyName(namespaceKey));
            using var stream = assembly.GetManifestResourceStream(namespaceKey + "." + resourcePath);
            if (stream == null) return null;
            using var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }
    }
}
