// Stand-in for Plugin.Connectivity (not served by any registry). Only the members the built code calls: whether
// this machine is on a network, and over what, read from its network interfaces that are up (loopback left out).
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new MachineConnectivity();

        sealed class MachineConnectivity : IConnectivity
        {
            public bool IsConnected => ConnectionTypes.Any();

            public IEnumerable<ConnectionType> ConnectionTypes =>
                NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up
                        && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => TypeOf(n.NetworkInterfaceType))
                    .Distinct()
                    .ToList();

            static ConnectionType TypeOf(NetworkInterfaceType type)
            {
                switch (type)
                {
                    case NetworkInterfaceType.Wireless80211:
                        return ConnectionType.WiFi;
                    case NetworkInterfaceType.Ethernet:
                    case NetworkInterfaceType.Ethernet3Megabit:
                    case NetworkInterfaceType.FastEthernetT:
                    case NetworkInterfaceType.FastEthernetFx:
                    case NetworkInterfaceType.GigabitEthernet:
                        return ConnectionType.Desktop;
                    case NetworkInterfaceType.Wwanpp:
                    case NetworkInterfaceType.Wwanpp2:
                        return ConnectionType.Cellular;
                    case NetworkInterfaceType.Wman:
                        return ConnectionType.Wimax;
                    default:
                        return ConnectionType.Other;
                }
            }
        }
    }
}

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }

        IEnumerable<ConnectionType> ConnectionTypes { get; }
    }

    /// <summary>Desktop is a wired (Ethernet) link. Bluetooth is never reported for this machine.</summary>
    public enum ConnectionType
    {
        Cellular,
        WiFi,
        Desktop,
        Wimax,
        Other,
        Bluetooth
    }
}
