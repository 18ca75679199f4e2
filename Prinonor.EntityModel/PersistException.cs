namespace Prinonor.EntityModel
{
    using System;

    /// <summary>
    /// Base exception for entity model persisting operations.
    /// </summary>
    public class PersistException : Exception
    {
        /// <summary>
        /// ctor
        /// </summary>
        public PersistException()
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        public PersistException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        public PersistException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
