/*
 * Extension-method forms of two SimpleContracts checks. NotNull forwards the reference with the
 * compiler-supplied caller name, file path and line, and returns SimpleContracts' result, so it
 * fits inline in an assignment. RequiresNotNull passes null as the middle argument along with the
 * message.
 */
using System;
using System.Runtime.CompilerServices;

namespace Prinonor.Common
{
    /// <summary>
    /// The checks of <see cref="SimpleContracts"/> in extension form.
    /// </summary>
    public static class SimpleContractExtensions
    {
        public static T NotNull<T>(this T reference,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0) where T : class
        {
            return SimpleContracts.NotNull(reference, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void RequiresNotNull(this object reference, string message)
        {
            SimpleContracts.RequiresNotNull(reference, null, message);
        }
    }
}
