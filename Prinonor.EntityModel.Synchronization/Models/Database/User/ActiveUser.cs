/*
 * SQLite row holding one signed-in user's tokens, token expiry and last login time, keyed by the
 * user's Guid.
 */
using System;
using SQLite;

namespace Prinonor.EntityModel.Synchronization.Models.Database.User
{
    public class ActiveUser
    {
        [PrimaryKey, NotNull]
        public Guid UserId { get; set; }

        public string Token { get; set; }
        
        public string RefreshToken { get; set; }
        
        public DateTimeOffset ValidUntil { get; set; }

        public DateTimeOffset LastLogin { get; set; }
    }
}
