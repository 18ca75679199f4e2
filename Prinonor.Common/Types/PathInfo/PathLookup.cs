/*
 * Dictionary-backed path lookup that rejects null values at construction.
 */
using System.Collections.Generic;

namespace Prinonor.Common.Types.PathInfo
{
    public class PathLookup : IPathLookup
    {
        private readonly IDictionary<string, string> _paths;

        public PathLookup(IDictionary<string, string> paths)
        {
            SimpleContracts.RequiresNotNull(paths, nameof(paths));
            
            // Checks only the values; a null key cannot exist in a standard dictionary.
            foreach (var name in paths.Keys)
            {
                SimpleContracts.Requires<System.ArgumentException>(paths[name] != null, $"The value for named path {name} is null");
            }
            
            // Stores the caller's dictionary itself, not a copy.
            _paths = paths;
        }

        public string NamedPath(string name)
        {
            // The indexer throws KeyNotFoundException for an unknown name.
            return _paths[name];
        }
    }
}
