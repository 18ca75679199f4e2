/*
 * A login response read from JSON holding the user, both tokens and the access token expiry, plus
 * extensions that copy those values into an ActiveUser row, either new or existing.
 */
using System;
using Prinonor.Common.ObjectModel;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Util.JsonConverters.Converters;
using Newtonsoft.Json;

namespace Prinonor.EntityModel.Synchronization.Models.Login
{
    public class Authentication: IAuthentication
    {
        
        // clumsy but needed because the casual system would drop unknown properties :(

        public IUser User
        {
            // The interface property is backed by SpecificUser, which carries the JSON mapping;
            // setting an IUser that is not a Database.User.User throws InvalidCastException, while
            // null passes through.
            get => SpecificUser;
            set => SpecificUser = (Database.User.User) value;
        }

        [JsonProperty("user")]
        public Database.User.User SpecificUser { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonConverter(typeof(ExpirationConverter))]
        [JsonProperty("expires_in")]
        public DateTimeOffset AccessTokenExpiryDate { get; set; }
    }

    public static class AuthenticationExtensions
    {
        public static ActiveUser ToActiveUser(this IAuthentication auth)
        {
            // UserId comes from casting User to IIdentifiable<Guid>, so the user must implement
            // it, and LastLogin is the local time of this call.
            return new ActiveUser
            {
                Token = auth.AccessToken,
                RefreshToken = auth.RefreshToken,
                ValidUntil = auth.AccessTokenExpiryDate,
                UserId = ((IIdentifiable<Guid>)auth.User).Id,
                LastLogin = DateTimeOffset.Now
            };
        }

        public static void ApplyToActiveUser(this IAuthentication auth, ActiveUser user)
        {
            // Unlike ToActiveUser, this leaves the user id on the row as it is.
            user.Token = auth.AccessToken;
            user.RefreshToken = auth.RefreshToken;
            user.ValidUntil = auth.AccessTokenExpiryDate;
            user.LastLogin = DateTimeOffset.Now;
        }
    }
}
