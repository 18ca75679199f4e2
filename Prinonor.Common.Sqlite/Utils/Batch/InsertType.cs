/*
 * Chooses between plain inserts and insert-or-replace when writing rows.
 */
namespace Prinonor.Common.Sqlite.Utils.Batch
{
    public enum InsertType
    {
        Insert,
        InsertOrReplace
    }
}
