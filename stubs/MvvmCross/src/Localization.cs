// Stand-in for MvvmCross.Localization: text providers and language binders that look texts up by namespace, type and key.
using System;
using System.Globalization;

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);

        string GetText(string entryKey, params object[] args);
    }

    /// <summary>
    /// Looks the texts of one namespace and type up in the registered <see cref="IMvxTextProvider"/>.
    /// </summary>
    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        private readonly string _namespaceName;
        private readonly string _typeName;
        private IMvxTextProvider _textProvider;

        public MvxLanguageBinder(string namespaceName, string typeName)
        {
            _namespaceName = namespaceName;
            _typeName = typeName;
        }

        protected virtual IMvxTextProvider TextProvider
        {
            get
            {
                if (_textProvider == null && Mvx.TryResolve<IMvxTextProvider>(out var provider))
                {
                    _textProvider = provider;
                }
                return _textProvider ?? throw new InvalidOperationException("No IMvxTextProvider is registered");
            }
        }

        public virtual string GetText(string entryKey)
        {
            return TextProvider.GetText(_namespaceName, _typeName, entryKey);
        }

        public virtual string GetText(string entryKey, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, GetText(entryKey), args ?? new object[0]);
        }
    }

    /// <summary>
    /// Translates a key with the language binder handed in as converter parameter.
    /// </summary>
    public class MvxLanguageConverter : Converters.MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return (parameter as IMvxLanguageBinder)?.GetText(value) ?? value;
        }
    }
}
