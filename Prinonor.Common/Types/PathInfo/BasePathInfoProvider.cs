using System;

namespace Prinonor.Common.Types.PathInfo
{
    /// <summary>
    /// A basic implementation of <see cref="IPathInfoProvider"/> for standard use.  
    /// 
    /// Paths are divided based on content:
    /// * Application data contains files relating to the application in a global sense. This includes the user data files
    /// or a database for the application.
    /// * User documents should only contain paths that relate to a current, logged-in user. This includes places where
    /// temporary images from a camera or media store are stored, for example.
    /// * Caches are for long-lived cache objects to ensure fast state loading or minimization of user data transfers.
    ///
    /// Finally, for example authentication based paths, the NamedPath method can be used to look up YOUR paths.  Note
    /// that these paths are not engineered to be mutable.  
    /// </summary>
    public class BasePathInfoProvider : IPathInfoProvider
    {
        /// <summary>
        /// Assigned only after the constructor has checked every name in PathName.All.
        /// </summary>
        private readonly IPathLookup _lookup;
        
        /// <summary>
        /// Each access asks the lookup again, so nothing is cached here.
        /// </summary>
        public string ApplicationDataPath => NamedPath(PathName.ApplicationData);
        public string UserDocumentsPath => NamedPath(PathName.UserDocuments);
        public string CachesPath => NamedPath(PathName.Caches);
        
        public string NamedPath(string name)
        {
            return _lookup.NamedPath(name);
        }
        
        /// <summary>
        /// Erstellt eine neue Instanz, die auf einem sicheren <c>IPathLookup</c> basiert, welcher die für die App erforderlichen
        /// Pfade zurückliefert.
        /// </summary>
        /// <param name="lookup">The <see cref="IPathLookup"/> that contains at least the paths used in the framework.</param>
        public BasePathInfoProvider(IPathLookup lookup)
        {
            SimpleContracts.RequiresNotNull(lookup, nameof(lookup));
            
            // Checking here makes a missing framework path fail at construction rather than at
            // first use.
            foreach (var name in PathName.All)
            {
                try
                {
                    // A null result becomes an ArgumentException that names the key.
                    SimpleContracts.Requires<ArgumentException>(lookup.NamedPath(name) != null, $"The named path {name} is null");
                }
                catch (System.Collections.Generic.KeyNotFoundException e)
                {
                    // A Dictionary-backed lookup throws KeyNotFoundException for an unknown key.
                    // That exception is rewrapped as an ArgumentException, with the original kept
                    // as the inner exception. Other exceptions from the lookup pass through
                    // unchanged.
                    throw new ArgumentException($"The given IPathLookup instance contains no named path for key {name}", e);
                }
            }

            _lookup = lookup;
        }

        /// <summary>
        /// Ein Alias für <see cref="BasePathInfoProvider(IPathLookup)"/> für den einfachen Gebrauch ohne zwei Zeilen Code.
        /// </summary>
        /// <param name="applicationDataPath"></param>
        /// <param name="userDocumentsPath"></param>
        /// <param name="cachesPath"></param>
        public BasePathInfoProvider(string applicationDataPath, string userDocumentsPath, string cachesPath)
          : this(new PathLookup(new System.Collections.Generic.Dictionary<string, string>
          {
              {PathName.ApplicationData, applicationDataPath},
              {PathName.UserDocuments, userDocumentsPath},
              {PathName.Caches, cachesPath}
          }))
        {
        }
    }
}
