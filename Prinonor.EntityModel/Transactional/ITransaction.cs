/*
 * Declares a disposable transaction with explicit Commit and Rollback and a settable Behaviour.
 */
using System;

namespace Prinonor.EntityModel.Transactional
{
    public interface ITransaction : IDisposable
    {
        void Commit();
        void Rollback();
        TransactionDisposeBehaviour Behaviour { get; set; }
    }
}
