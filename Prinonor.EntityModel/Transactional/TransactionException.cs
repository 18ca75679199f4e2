namespace Prinonor.EntityModel.Transactional
{
    using System;

    /// <summary>
    /// Represents the base exception for exceptions related to transactions.
    /// </summary>
    public class TransactionException : Exception
    {
        /// <summary>
        /// ctor
        /// </summary>
        public TransactionException()
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        public TransactionException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        public TransactionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
