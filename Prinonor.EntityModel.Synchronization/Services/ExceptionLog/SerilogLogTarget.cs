/*
 * Forwards each LogEntry to the static Serilog logger, mapping its severity to a Serilog level and
 * prefixing the source file name, caller and line.
 */
using System.IO;
using Prinonor.Common.Debugging;
using Prinonor.Common.Debugging.Log;
using Serilog;
using SQLite;

namespace Prinonor.EntityModel.Synchronization.Services.ExceptionLog
{
    public class SerilogLogTarget : ILogTarget
    {
        public void Log(LogEntry entry)
        {
            string formattedEntry = Format(entry);

            // Critical maps to Error; any other severity value is not written.
            switch (entry.Severity)
            {
                case Severity.Verbose:
                    Serilog.Log.Verbose(formattedEntry);
                    break;
                case Severity.Debug:
                    Serilog.Log.Debug(formattedEntry);
                    break;
                case Severity.Info:
                    Serilog.Log.Information(formattedEntry);
                    break;
                case Severity.Warn:
                    Serilog.Log.Warning(formattedEntry);
                    break;
                case Severity.Critical:
                    Serilog.Log.Error(formattedEntry);
                    break;
            }
        }

        /// <summary>
        /// Example: Path "/src/Foo.cs", Caller "Run", LineNumber 12, Message "x" gives
        /// "[Foo.cs#Run@12] x".
        /// </summary>
        private static string Format(LogEntry entry) =>
            string.Format("[{0}#{1}@{2}] {3}", Path.GetFileName(entry.Path), entry.Caller, entry.LineNumber,
                entry.Message);
    }
}
