/*
 * One page of a paginated JSON entity listing: the items, page position and counts, navigation
 * URLs and the highest entity version. MakeUrlsHttps rewrites each of the four navigation URLs
 * that uses plain http to https, and leaves null, https and other URLs as they are.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Prinonor.EntityModel.Synchronization.Models.Synchronization
{
    public class EntityPage<T>
    {
        [JsonProperty("data")]
        public List<T> Data { get; set; }

        /// <summary>
        /// From and To are nullable, so a JSON null deserializes without error.
        /// </summary>
        [JsonProperty("from")]
        public int? From { get; set; }

        [JsonProperty("to")]
        public int? To { get; set; }

        [JsonProperty("current_page")]
        public int CurrentPage { get; set; }

        [JsonProperty("first_page_url")]
        public string FirstPageUrl { get; set; }

        [JsonProperty("last_page")]
        public int LastPage { get; set; }

        [JsonProperty("last_page_url")]
        public string LastPageUrl { get; set; }

        [JsonProperty("next_page_url")]
        public string NextPageUrl { get; set; }

        [JsonProperty("prev_page_url")]
        public string PrevPageUrl { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("per_page")]
        public int PerPage { get; set; }

        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("max_version")]
        public long? MaxVersion { get; set; }

        public void MakeUrlsHttps()
        {
            if (FirstPageUrl != null && !FirstPageUrl.StartsWith("https") && FirstPageUrl.StartsWith("http"))
            {
                var firstPageUrl = FirstPageUrl;
                firstPageUrl = firstPageUrl.Remove(0, Math.Min(4, firstPageUrl.Length)).Insert(0, "https");
                FirstPageUrl = firstPageUrl;
            }
            // The same rewrite is repeated for the last, next and previous URLs.
            if (LastPageUrl != null && !LastPageUrl.StartsWith("https") && LastPageUrl.StartsWith("http"))
            {
                var lastPageUrl = LastPageUrl;
                lastPageUrl = lastPageUrl.Remove(0, Math.Min(4, lastPageUrl.Length)).Insert(0, "https");
                LastPageUrl = lastPageUrl;
            }
            if (NextPageUrl != null && !NextPageUrl.StartsWith("https") && NextPageUrl.StartsWith("http"))
            {
                var nextPageUrl = NextPageUrl;
                nextPageUrl = nextPageUrl.Remove(0, Math.Min(4, nextPageUrl.Length)).Insert(0, "https");
                NextPageUrl = nextPageUrl;
            }
            if (PrevPageUrl != null && !PrevPageUrl.StartsWith("https") && PrevPageUrl.StartsWith("http"))
            {
                var prevPageUrl = PrevPageUrl;
                prevPageUrl = prevPageUrl.Remove(0, Math.Min(4, prevPageUrl.Length)).Insert(0, "https");
                PrevPageUrl = prevPageUrl;
            }
        }
    }
}
