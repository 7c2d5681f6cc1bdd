// Stand-in for the Xam.Plugin.Connectivity package (not served by NuGet): only the members this
// app calls, read from this machine's real network interfaces (see README.md).
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        /// <summary>True while an interface other than loopback is up.</summary>
        public bool IsConnected => NetworkInterface.GetAllNetworkInterfaces().Any(n =>
            n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.OperationalStatus == OperationalStatus.Up);
    }
}
