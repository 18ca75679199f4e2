/*
 * Enter returns a flag and a cancellation token; three setters record view permission, background
 * state and internet availability.
 */
using System.Threading;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization.Lock
{
    public interface ISynchronizationLock
    {
        (bool, CancellationToken) Enter();

        void SetViewAllowsSync(bool allowed);

        void SetAppIsInBackground(bool isInBackground);

        void SetInternetAvailable(bool internetAvailable);
    }
}
