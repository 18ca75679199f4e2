// Stand-in for Xamarin.Essentials.Connectivity: the network access read from this machine's network interfaces.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public NetworkAccess NetworkAccess { get; }

        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }
    }

    public static class Connectivity
    {
        /// <summary>
        /// Internet where an interface that is up has a gateway, Local where only loopback or unrouted ones are up.
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                var up = NetworkInterface.GetAllNetworkInterfaces().Where(i => i.OperationalStatus == OperationalStatus.Up).ToList();
                if (up.Count == 0) return NetworkAccess.None;
                // Never reports ConstrainedInternet or Unknown, which Xamarin.Essentials can
                // report on some platforms.
                return up.Any(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback && i.GetIPProperties().GatewayAddresses.Count > 0)
                    ? NetworkAccess.Internet
                    : NetworkAccess.Local;
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (Handlers)
                {
                    if (_changed == null) NetworkChange.NetworkAddressChanged += OnAddressChanged;
                    _changed += value;
                }
            }
            remove
            {
                lock (Handlers)
                {
                    _changed -= value;
                    if (_changed == null) NetworkChange.NetworkAddressChanged -= OnAddressChanged;
                }
            }
        }

        private static readonly object Handlers = new object();
        private static EventHandler<ConnectivityChangedEventArgs> _changed;

        private static void OnAddressChanged(object sender, EventArgs e)
        {
            // Raised on every address change, even when the access stays the same, while
            // Xamarin.Essentials raises it only when access or connection profiles change.
            _changed?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess));
        }
    }
}
