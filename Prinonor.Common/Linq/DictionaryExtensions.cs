/*
 * Merges dictionaries into a new Dictionary in which the first dictionary to supply a key wins, so
 * later dictionaries only fill in keys that are still missing. Null dictionaries are skipped, and
 * none of the inputs is changed.
 */
using System.Collections.Generic;
using System.Linq;

namespace Prinonor.Common.Linq
{
    public static class DictionaryExtensionMethods
    {
        /// <summary>
        /// The instance dictionary is put at the front of the list, so its entries take priority
        /// over all the others.
        /// </summary>
        public static IDictionary<TKey, TValue> Merge<TKey, TValue>(this IDictionary<TKey, TValue> mainDictionary, params IDictionary<TKey, TValue>[] dictionaries)
        {
            var enumerables = dictionaries.ToList();
            enumerables.Insert(0, mainDictionary);
            return Merge(enumerables.ToArray());
        }

        /// <summary>
        /// Example: merging {a:1} with {a:2, b:3} gives {a:1, b:3}, because the key a is already
        /// present when the second dictionary is read.
        /// </summary>
        public static IDictionary<TKey, TValue> Merge<TKey, TValue>(params IDictionary<TKey, TValue>[] dictionaries)
        {
            var res = new Dictionary<TKey, TValue>();
            foreach(var dic in dictionaries.Where(d => d != null))
            {
                foreach(var pair in dic.Where(pair => !res.ContainsKey(pair.Key)))
                {
                    res[pair.Key] = pair.Value;
                }
            }

            return res;
        }
    }
}
