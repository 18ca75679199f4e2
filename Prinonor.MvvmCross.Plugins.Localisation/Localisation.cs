/*
 * Shared names for translation resources: the embedded resource root, the general namespace key
 * and the translation file name.
 */
using System.Collections.Generic;
using System.Reflection;
using MvvmCross.Localization;

namespace Prinonor.MvvmCross.Plugins.Localisation
{
    public abstract class Localisation
    {
        public const string ResourcesRootFolder = "LocalisationResources";
        public const string TextFolder = ResourcesRootFolder + ".Text";
		/// <summary>
		/// This is mutable; the single-argument TextProviderBuilder constructor overwrites it.
		/// </summary>
		public static string GeneralNamespace = "Prinonor";

        public const string GeneralTranslations = "Translations";

        /// <summary>
        /// Adds the assemblies that hold MvxLanguageConverter and this library's converters to the
        /// list.
        /// </summary>
        public static void AddValueConverterAssemblies(List<Assembly> assemblies)
        {
            assemblies.Add(typeof(MvxLanguageConverter).GetTypeInfo().Assembly);
            assemblies.Add(typeof(Localisation).GetTypeInfo().Assembly);
        }
    }
}
