using System.Collections.Generic;

namespace Prinonor.EntityModel.Synchronization.Services.Database
{
    public static class DBPragmas
    {
        /// <summary>
        /// Per database settings run at database open.
        /// <para>
        /// Line by line description:
        /// <para> disable auto vacuuming (auto vacuuming is not needed in WAL journal mode)</para>
        /// <para> Creates a new index if required for queries to decrease execution time</para>
        /// <para> Sets how long the busy_timeout lasts</para>
        /// <para> Because the database is small enough we can spare the extra commit time</para>
        /// <para> Sets case sensitivity for like operator off</para>
        /// <para> Set default encoding to UTF-8</para>
        /// <para> Disable support for foreign key constraints</para>
        /// <para> Enforces check constraints for db operations</para>
        /// <para> WAL journal mode which appends data to a separate file in blocks of size of the specific filesystem (default 4kb on iOS) instead of single bytes</para>
        /// <para> Uses the current file format instead of the legacy one</para>
        /// <para> Releases the lock at the end of each read or write transaction</para>
        /// <para> Dirty reads off</para>
        /// <para> Normal synchronous mode, balance between performance and resilience to file corruption</para>
        /// <para> Faster database operations for in memory databases</para>
        /// </para>
        /// </summary>
        public static readonly IDictionary<string,string> Pragmas = new Dictionary<string, string>
        {
            { "auto_vacuum", "0" },
            { "automatic_index", "1" },
            { "busy_timeout", "1000" },
            { "cache_spill", "true" },
            { "case_sensitive_like", "false" },
            { "encoding", "\"UTF-8\"" },
            { "foreign_keys", "false" },
            { "ignore_check_constraints", "false" },
            { "journal_mode", "WAL" },
            { "legacy_file_format", "false" },
            { "locking_mode", "NORMAL" },
            { "read_uncommitted", "false" },
            { "synchronous", "1" },//0: Off (corruption) - 1: Normal (corruption with power outage) - 2: Full (does not corrupt) - 3: Extra (Disables file removal)
            { "temp_store", "2"}
        };
    }
}
