using System.Runtime.CompilerServices;

namespace Prinonor.Common.Debugging
{
    /// <summary>
    /// Statischer Logger der Prinonor-Bibliotheken; reicht alles an Serilogs globalen Logger weiter.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// The compiler fills in caller and line from the call site. The message is passed as a
        /// template argument, so braces in it are not parsed as placeholders.
        /// </summary>
        public static void Debug(string message, [CallerMemberName] string caller = null, [CallerLineNumber] int line = 0)
        {
            Serilog.Log.Debug("{Caller}({Line}): {Message}", caller, line, message);
        }

        public static void Info(string message, [CallerMemberName] string caller = null, [CallerLineNumber] int line = 0)
        {
            Serilog.Log.Information("{Caller}({Line}): {Message}", caller, line, message);
        }

        public static void Warning(string message, [CallerMemberName] string caller = null, [CallerLineNumber] int line = 0)
        {
            Serilog.Log.Warning("{Caller}({Line}): {Message}", caller, line, message);
        }

        public static void Error(string message, [CallerMemberName] string caller = null, [CallerLineNumber] int line = 0)
        {
            Serilog.Log.Error("{Caller}({Line}): {Message}", caller, line, message);
        }
    }
}
