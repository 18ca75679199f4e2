using System;

namespace Prinonor.Common.Debugging.Log
{
    /// <summary>
    /// Ordered by declaration. Filters such as SqlLogTarget compare with &lt;, so reordering
    /// changes which entries pass.
    /// </summary>
    public enum Severity
    {
        Verbose,
        Debug,
        Info,
        Warn,
        Critical
    }

    /// <summary>
    /// Eine Lognachricht mit ihrer Herkunft.
    /// </summary>
    public class LogEntry
    {
        public string Message { get; set; }
        public Severity Severity { get; set; }
        public DateTime Timestamp { get; set; }
        public string Caller { get; set; }
        public int LineNumber { get; set; }
        public string Path { get; set; }
    }

    /// <summary>
    /// Ein Ziel, an das Lognachrichten geschrieben werden.
    /// </summary>
    public interface ILogTarget
    {
        void Log(LogEntry entry);
    }
}
