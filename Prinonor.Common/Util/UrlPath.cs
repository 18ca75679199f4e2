using System.Linq;

namespace Prinonor.Common.Util
{
    public static class UrlPath
    {
        /// <summary>
        /// Joins the parts of an url with exactly one slash between two parts.
        /// </summary>
        public static string Combine(params string[] parts)
        {
            // Example: ("api/", "/v1/", "items/") gives "api/v1/items/". Null and empty parts are
            // skipped.
            var nonEmpty = parts.Where(p => !string.IsNullOrEmpty(p)).ToList();
            return string.Join("/", nonEmpty.Select((p, i) =>
                (i == 0 ? p : p.TrimStart('/')).TrimEnd(i == nonEmpty.Count - 1 ? new char[0] : new[] {'/'})));
        }
    }
}
