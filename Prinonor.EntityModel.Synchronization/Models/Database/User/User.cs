/*
 * User entity with name, email and roles, plus an extension that tells whether any of a user's
 * roles is the super-admin role.
 */
using Prinonor.ContentModel;
using Newtonsoft.Json;
using System.Collections.Generic;
using SQLite;

namespace Prinonor.EntityModel.Synchronization.Models.Database.User
{
    [EntitySchemaVersion(schemaVersion: 1)]
    public class User : SyncEntity, IUser
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Ignored by the SQLite mapping, so roles travel only in JSON and are not stored in the
        /// user row.
        /// </summary>
        [Ignore]
        [JsonProperty("roles")]
        public List<UserRole> Roles { get; set; }
    }

    public static class UserExtensions
    {
        public static bool IsSuperAdmin(this IUser user)
        {
            // Null or empty roles mean the user is not a super admin. Otherwise the first role
            // that maps to SuperAdmin returns true.
            if (user.Roles == null || user.Roles?.Count == 0)
            {
                return false;
            }
            
            foreach (var role in user.Roles)
            {
                if (role.GetRole() == UserRoleTypes.SuperAdmin)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
