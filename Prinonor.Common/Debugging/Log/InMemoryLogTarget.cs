using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Prinonor.Common.Debugging.Log
{
    /// <summary>
    /// Keeps the log entries written to it in memory.
    /// </summary>
    public class InMemoryLogTarget : ILogTarget
    {
        private readonly ConcurrentQueue<LogEntry> _entries = new ConcurrentQueue<LogEntry>();

        /// <summary>
        /// Enumeration sees a snapshot, so Log may run at the same time. Entries are never removed.
        /// </summary>
        public IEnumerable<LogEntry> Entries => _entries;

        public void Log(LogEntry entry)
        {
            _entries.Enqueue(entry);
        }
    }
}
