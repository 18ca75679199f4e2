namespace Prinonor.EntityModel.Transactional
{
    using System;

    /// <summary>
    /// Represents an exception signifying that the specified <see cref="ITransaction"/>
    /// has already been completed.
    /// </summary>
    public class TransactionCompletedException : TransactionException
    {
        /// <summary>
        /// ctor
        /// </summary>
        public TransactionCompletedException()
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        public TransactionCompletedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        public TransactionCompletedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
