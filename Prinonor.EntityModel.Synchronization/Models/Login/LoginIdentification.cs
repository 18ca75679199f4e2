/*
 * Credentials sent at login, serialized as email and password; the constructor rejects null for
 * either value with ArgumentNullException, though empty strings are accepted.
 */
using Newtonsoft.Json;

namespace Prinonor.EntityModel.Synchronization.Models.Login
{
    public class LoginIdentification: ILoginIdentification
    {
        public LoginIdentification(string userName, string password)
        {
            UserName = userName ?? throw new System.ArgumentNullException(nameof(userName));
            Password = password ?? throw new System.ArgumentNullException(nameof(password));
        }

        [JsonProperty("email")]
        public string UserName { get; }

        [JsonProperty("password")]
        public string Password { get; }
    }
}
