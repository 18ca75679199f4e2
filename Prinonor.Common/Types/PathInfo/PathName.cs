using System.Collections.Generic;

namespace Prinonor.Common.Types.PathInfo
{
    /// <summary>
    /// These constants are the keys of IPathLookup entries, so lookups must be built with exactly
    /// these strings.
    /// </summary>
    public static class PathName
    {
        /// <summary>
        /// A path where the app can place data that is used over a lifetime.
        /// </summary>
        public const string ApplicationData = "appdata";
        
        /// <summary>
        /// A path where the app can store temporary or user data for a certain account.
        /// </summary>
        public const string UserDocuments = "user";
        
        /// <summary>
        /// A path for long-time caches and user data.
        /// </summary>
        public const string Caches = "caches";

        /// <summary>
        /// Lists exactly the names BasePathInfoProvider requires. A new array is returned on each
        /// access.
        /// </summary>
        public static IEnumerable<string> All => new[] {ApplicationData, UserDocuments, Caches};
    }
}
