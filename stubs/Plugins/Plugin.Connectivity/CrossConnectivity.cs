// Stand-in for the Plugin.Connectivity plug-in: reports this machine's network state from its network interfaces.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        private static readonly Lazy<Connectivity> current = new Lazy<Connectivity>(() => new Connectivity());

        public static bool IsSupported => true;

        public static Connectivity Current => current.Value;
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public class Connectivity
    {
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal Connectivity()
        {
            NetworkChange.NetworkAvailabilityChanged += (sender, e) =>
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = IsConnected });
        }

        /// <summary>
        /// True while an interface other than the loopback is up.
        /// </summary>
        public bool IsConnected => NetworkInterface.GetAllNetworkInterfaces().Any(n =>
            n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
    }
}
