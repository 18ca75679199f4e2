/*
 * Role record keyed by an integer id, with the role name read from the JSON "name" field, plus an
 * extension that maps that name to a role type.
 */
using Newtonsoft.Json;
using SQLite;

namespace Prinonor.EntityModel.Synchronization.Models.Database.User
{
    [EntitySchemaVersion(schemaVersion: 2)]
    public class UserRole
    {
        [PrimaryKey]
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Role { get; set; }

        [JsonProperty("guard_name")]
        public string GuardName { get; set; }
    }

    public static class UserRoleExtension
    {
        public static UserRoleTypes GetRole(this UserRole userRole)
        {
            // Matching is exact and case-sensitive: "super_admin" and "backend_admin" map to their
            // types, and any other name, including null or "Super_Admin", becomes AppUser.
            switch (userRole.Role)
            {
                case "super_admin":
                    return UserRoleTypes.SuperAdmin;
                case "backend_admin":
                    return UserRoleTypes.BackendAdmin;
                default:
                    return UserRoleTypes.AppUser;
            }
        }
    }
}
