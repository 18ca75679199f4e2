/*
 * Event data telling whether internet access was available when a network change was reported.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Services.Status
{
    public class NetworkEventArgs : EventArgs
    {
        public NetworkEventArgs(bool hasInternet)
        {
            HasInternet = hasInternet;
        }

        public bool HasInternet { get; }
    }
}
