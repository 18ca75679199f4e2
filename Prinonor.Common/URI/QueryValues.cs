/*
 * A dictionary of URI query parameters that can render itself as an escaped query string, append
 * it to a UriBuilder, and parse a query back into a new instance. The separators are configurable
 * per instance and are used both when writing and when parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prinonor.Common.URI
{
    public class QueryValues : Dictionary<string, string>
    {
        private string _keyValueSeparator = "=";
        private string _keyValuePairSeparator = "&";
        private string _pathQuerySeparator = "?";
        public string KeyValueSeparator { get { return _keyValueSeparator; } set { _keyValueSeparator = value; } }
        public string KeyValuePairSeparator { get { return _keyValuePairSeparator; } set { _keyValuePairSeparator = value; } }
        public string PathQuerySeparator { get { return _pathQuerySeparator; } set { _pathQuerySeparator = value; } }
        public bool UseKeyOnlyForEmptyValue { get; set; }

        public QueryValues() { }
        public QueryValues(IDictionary<string, string> dictionary) : base(dictionary) { }

        /// <summary>
        /// Keys and values are escaped with Uri.EscapeDataString and pairs are joined in key order.
        /// For {a:"x y", b:""} with UseKeyOnlyForEmptyValue set, the result is "a=x%20y&amp;b";
        /// without the flag it is "a=x%20y&amp;b=".
        /// </summary>
        public override string ToString()
        {
            var strings = new LinkedList<string>();
            foreach (var key in Keys)
            {
                var k = this.Escape(key);
                string val;
                if (string.IsNullOrEmpty(this[key]) && this.UseKeyOnlyForEmptyValue)
                {
                    val = k;
                }
                else
                {
                    var v = this.Escape(this[key]);
                    val = $"{k}{KeyValueSeparator}{v}";
                }
                strings.AddLast(val);
            }
            return string.Join(KeyValuePairSeparator, strings);
        }

        private string Escape(string s)
        {
            // A null becomes an empty string, so a null value renders as "key=".
            return s == null ? string.Empty : Uri.EscapeDataString(s);
        }

        private string Unescape(string s)
        {
            return s == null ? string.Empty : Uri.UnescapeDataString(s);
        }

        /// <summary>
        /// Keeps any existing query and joins the new pairs to it with the pair separator, instead
        /// of replacing it.
        /// </summary>
        public void AppendTo(UriBuilder builder)
        {
            var origin = builder.Query;
            if (string.IsNullOrEmpty(origin))
            {
                origin = ToString();
            }
            else
            {
                origin += KeyValuePairSeparator + ToString();
            }
            builder.Query = origin;
        }

        /// <summary>
        /// Returns a separate instance; only the parsing uses this instance's separators.
        /// </summary>
        public QueryValues FromUri(Uri uri)
        {
            return FromUriQuery(uri.Query);
        }

        public QueryValues FromUriQuery(string query)
        {
            // The result has the default separators, not this instance's custom ones.
            var dictionary = new QueryValues();

            if (query == null)
                return dictionary;
            // Removes a leading "?" so that it does not end up in the first key.
            if (query.StartsWith(PathQuerySeparator, StringComparison.Ordinal))
                query = query.Substring(PathQuerySeparator.Length);

            // Empty entries are dropped, so "a=1&&b=2" yields two pairs.
            var element = query.Split(new[] { KeyValuePairSeparator }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var pair in element)
            {
                // The limit of 2 keeps later separators in the value: "a=b=c" gives key "a" and
                // value "b=c".
                var item = pair.Split(new[] { KeyValueSeparator }, 2, StringSplitOptions.None);
                if (item.Length == 0) continue;

                // A key without a separator maps to null. A repeated key keeps its last value.
                // UnescapeDataString does not turn "+" into a space.
                dictionary[Unescape(item[0])] = item.Length > 1 ? Unescape(item[1]) : null;
            }

            return dictionary;
        }
    }
}
