/*
 * Watches the platform connectivity status from construction on. On each change it both calls an
 * abstract publish hook for subclasses and raises NetworkChanged, each with the current internet
 * availability.
 */
using System;
using Xamarin.Essentials;

namespace Prinonor.EntityModel.Synchronization.Services.Status
{
    public abstract class StatusService : IStatusService
    {
        public event EventHandler<NetworkEventArgs> NetworkChanged;

        protected abstract void PublishNetworkChangedMessage(bool IsInternetAvailable);

        public StatusService()
        {
            RegisterForNetworkStatusUpdates();
        }

        /// <summary>
        /// Only full internet access counts. Constrained, local-only or unknown access all read as
        /// false.
        /// </summary>
        public bool IsInternetAvailable => Connectivity.NetworkAccess == NetworkAccess.Internet;

        private void RegisterForNetworkStatusUpdates()
        {
            Connectivity.ConnectivityChanged += ConnectivityChanged;
        }

        private void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            PublishNetworkChangedMessage(IsInternetAvailable);
            // The availability is read again here, so the hook and the event can see different
            // values if the access changes in between.
            NetworkChanged?.Invoke(this, new NetworkEventArgs(IsInternetAvailable));
        }
    }
}
