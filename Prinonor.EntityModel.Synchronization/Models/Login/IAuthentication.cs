/*
 * An authenticated session: the user, the access and refresh tokens, and when the access token
 * expires.
 */
using System;
using Prinonor.EntityModel.Synchronization.Models.Database.User;

namespace Prinonor.EntityModel.Synchronization.Models.Login {
    public interface IAuthentication {
        IUser User { get; set; }
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
        DateTimeOffset AccessTokenExpiryDate { get; set; }

    }
}
