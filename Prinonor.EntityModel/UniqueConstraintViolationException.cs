namespace Prinonor.EntityModel
{
    using System;

    /// <summary>
    /// Signifies an <see cref="Exception">exception</see> that occurs when an attempt is made
    /// to save an entity that would conflict with a unique constraint.
    /// </summary>
    public class UniqueConstraintViolationException : Exception
    {
        /// <summary>
        /// ctor
        /// </summary>
        public UniqueConstraintViolationException()
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        public UniqueConstraintViolationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        public UniqueConstraintViolationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
