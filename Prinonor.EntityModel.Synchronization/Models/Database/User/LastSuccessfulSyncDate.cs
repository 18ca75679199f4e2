/*
 * A single-row table: Id always reads 0 and ignores writes, so one timestamp is kept.
 */
using SQLite;

namespace Prinonor.EntityModel.Synchronization.Models.Database.User
{
    public class LastSuccessfulSyncDate
    {
        [PrimaryKey]
        public int Id { get => 0; set { } }
        public System.DateTime Timestamp { get; set; }
    }
}
