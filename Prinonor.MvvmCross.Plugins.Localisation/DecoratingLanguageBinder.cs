using System;
using MvvmCross.Localization;

namespace Prinonor.MvvmCross.Plugins.Localisation
{
    /// <summary>
    /// A framework agnostic way of producing a separate language binder that uses an existing one as its source (inner binder).
    /// </summary>
    public abstract class DecoratingLanguageBinder : IMvxLanguageBinder
    {
        public IMvxLanguageBinder InnerBinder { get; }

        protected DecoratingLanguageBinder(IMvxLanguageBinder innerBinder)
        {
            // Rejecting null here means InnerBinder is never null, so the forwarding methods need
            // no null checks.
            if (innerBinder == null)
            {
                throw new ArgumentNullException(nameof(innerBinder));
            }
            InnerBinder = innerBinder;
        }

        /// <summary>
        /// Subclasses override this to rewrite the key. The base version forwards it unchanged.
        /// </summary>
        public virtual string GetText(string entryKey)
        {
            return InnerBinder.GetText(entryKey);
        }

        public virtual string GetText(string entryKey, params object[] args)
        {
            return InnerBinder.GetText(entryKey, args);
        }
    }
}
