/*
 * Prepends a fixed prefix to every key before passing it to the inner binder. With prefix
 * "settings_", key "title" becomes "settings_title"; a null prefix leaves keys unchanged.
 */
using MvvmCross.Localization;

namespace Prinonor.MvvmCross.Plugins.Localisation
{
    public class PrefixingLanguageBinder : DecoratingLanguageBinder
    {
        public string Prefix { get; }

        public PrefixingLanguageBinder(string prefix, IMvxLanguageBinder innerBinder) : base(innerBinder)
        {
            Prefix = prefix;
        }

        public override string GetText(string entryKey)
        {
            return base.GetText(Prefix + entryKey);
        }

        public override string GetText(string entryKey, params object[] args)
        {
            return base.GetText(Prefix + entryKey, args);
        }
    }
}
