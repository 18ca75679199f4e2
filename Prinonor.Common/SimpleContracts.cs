/*
 * Static guard helpers that throw as soon as a caller's precondition fails. A false requirement
 * raises an exception type the caller chooses, and the null checks raise ArgumentNullException.
 */
using System;
using System.Runtime.CompilerServices;

namespace Prinonor.Common
{
    /// <summary>
    /// Provides simple methods for runtime contract verification.
    /// </summary>
    public static class SimpleContracts
    {
        public static void Requires<TException>(bool requirement, string reason = null) where TException : Exception
        {
            if (requirement) return;

            // The reason is passed as the only constructor argument, so TException needs a public
            // constructor that takes one string; otherwise Activator throws instead.
            throw (TException) Activator.CreateInstance(typeof(TException), reason);
        }

        public static void Requires(bool requirement, string reason = null)
        {
            // Falls back to the base Exception type when the caller names none.
            Requires<Exception>(requirement, reason);
        }

        public static void RequiresNotNull(object reference, string name)
        {
            if (reference == null)
                throw new ArgumentNullException(name);
        }

        public static void RequiresNotNull(object reference)
        {
            RequiresNotNull(reference, null);
        }

        public static void RequiresNotNull(object reference, string name, string message)
        {
            if (reference == null)
                throw new ArgumentNullException(name, message);
        }

        /// <summary>
        /// The compiler fills in the caller attributes at each call site; the composed text goes
        /// into the single-string ArgumentNullException constructor, which takes it as the
        /// parameter name.
        /// </summary>
        public static T NotNull<T>(T reference,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0) where T : class
        {
            if (reference == null)
                throw new ArgumentNullException($"Illegal null value in file {sourceFilePath}#{memberName} line {sourceLineNumber}");
            return reference;
        }
    }
}
