using System;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Plugin.JsonLocalization;

namespace Prinonor.MvvmCross.Plugins.Localisation
{
    /// <summary>
    /// The language binder checks after each request if the language text file has changed since the last
    /// lookup. If so, the translation provider is refreshed transparently and the new data is returned.
    /// Use the ResourcesChanged event if you want to get notified when the data updates to respond to it.
    /// </summary>
    /// <remarks>See also: https://github.com/MvvmCross/MvvmCross/issues/2090</remarks>
    public class EventedLanguageBinder : MvxLanguageBinder, IResourcesChanged, IDisposable
    {
        /// <summary>
        /// Gets or sets the default language binder for the solution. This instance will host the events linking to
        /// your language pack updates.
        /// </summary>
        /// <value>The default language binder.</value>
        /// <remarks>Use this to assign a default translation source to your ViewModels when initialising them.</remarks>
        public static EventedLanguageBinder Default { get; set; } = new EventedLanguageBinder(Localisation.GeneralNamespace, Localisation.GeneralTranslations);

        /// <summary>
        /// Raised when the text provider builder reports reloaded resources. The sender is the
        /// builder.
        /// </summary>
        public event ResourcesChangedEventHandler ResourcesChanged;

        /// <summary>
        /// The builder is bound lazily on the first TextProvider read rather than in the
        /// constructor. The static Default instance can be created before any builder is
        /// registered.
        /// </summary>
        private bool _hasBoundToEvent;
        private IResourcesChanged _boundBuilder;

        /// <summary>
        /// Initialises a new instance of the <see cref="EventedLanguageBinder"/> class.
        /// </summary>
        /// <param name="eventHandler">Event handler.</param>
        /// <param name="namespaceName">Namespace name.</param>
        /// <param name="typeName">Type name.</param>
        public EventedLanguageBinder(ResourcesChangedEventHandler eventHandler, string namespaceName, string typeName = Localisation.GeneralTranslations) : this(namespaceName ?? Localisation.GeneralNamespace, typeName)
        {
            ResourcesChanged += eventHandler;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="EventedLanguageBinder"/> class.
        /// </summary>
        /// <param name="namespaceName">Namespace name.</param>
        /// <param name="typeName">Type name.</param>
        public EventedLanguageBinder(string namespaceName, string typeName = Localisation.GeneralTranslations) : base(namespaceName, typeName)
        {
            
        }

        /// <summary>
        /// Gets the Text provider used to lookup translations in language files.
        /// </summary>
        /// <value>The text provider.</value>
        protected override IMvxTextProvider TextProvider
        {
            get
            {
                if (_hasBoundToEvent)
                {
                    return base.TextProvider;
                }
                // The flag is set before resolving. If no builder is registered yet, binding is
                // not retried until Dispose resets the flag.
                _hasBoundToEvent = true;

                // Only builders that also implement IResourcesChanged can notify. Other builders
                // still serve text but never raise ResourcesChanged here.
                if (Mvx.TryResolve<IMvxTextProviderBuilder>(out var textProviderBuilder) && textProviderBuilder is IResourcesChanged obj)
                {
                    obj.ResourcesChanged += TextProviderResourcesChanged;
                    // This reference is kept so Dispose can unsubscribe. Until then, the builder's
                    // event keeps this binder alive.
                    _boundBuilder = obj;
                }
                return base.TextProvider;
            }
        }

        private void TextProviderResourcesChanged(object sender)
        {
            ResourcesChanged?.Invoke(sender);
        }

        /// <summary>
        /// Unbinds from the text provider builder's event; the next lookup binds again.
        /// </summary>
        public void Dispose()
        {
            // Safe to call more than once. A second call finds no bound builder and only clears
            // the flag again.
            if (_boundBuilder != null)
            {
                _boundBuilder.ResourcesChanged -= TextProviderResourcesChanged;
            }
            _boundBuilder = null;
            _hasBoundToEvent = false;
        }
    }
}
