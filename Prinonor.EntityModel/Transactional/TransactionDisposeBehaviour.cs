/*
 * Lists two behaviours; Commit comes first, so it has the value 0 and is the default value of this
 * type.
 */
namespace Prinonor.EntityModel.Transactional
{
    public enum TransactionDisposeBehaviour
    {
        Commit,
        Rollback
    }
}
