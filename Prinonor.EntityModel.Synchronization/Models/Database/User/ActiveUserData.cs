/*
 * Pairs a stored active user with the database connection opened for that user.
 */
using Prinonor.EntityModel.Synchronization.Services.Database;

namespace Prinonor.EntityModel.Synchronization.Models.Database.User
{
    public class ActiveUserData
    {
        public ActiveUser User { get; set; }
        public DbConnection UserConnection { get; set; }
    }
}
