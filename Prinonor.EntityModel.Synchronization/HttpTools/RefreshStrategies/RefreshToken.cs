/*
 * Carries a refresh token, serialized to JSON under the name refresh_token.
 */
using Newtonsoft.Json;

namespace Prinonor.EntityModel.Synchronization.HttpTools.RefreshStrategies
{
    public class RefreshToken
    {
        [JsonProperty("refresh_token")]
        public string AuthRefreshToken { get; set; }
    }
}
