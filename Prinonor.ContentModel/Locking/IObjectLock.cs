namespace Prinonor.ContentModel.Locking
{
    /// <summary>
    /// An obtained exclusive lock on an object; Unlock() releases it.
    /// </summary>
    public interface IObjectLock
    {
        void Unlock();
    }
}
