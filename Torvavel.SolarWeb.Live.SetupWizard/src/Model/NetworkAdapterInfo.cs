/*
 * Describes one local network adapter with its name, interface GUID, local address and IPv4
 * properties. For wireless adapters it also holds the ManagedWifi interface handle and a flag
 * telling whether that adapter has joined an access point. IsWifiAdapter tells callers whether
 * WlanInterface should be expected.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using NativeWifi;

namespace Torvavel.SolarWeb.Live.SetupWizard.Model
{
    /// <summary>
    /// This class represents the information about a network adapter.
    /// </summary>
    public class NetworkAdapterInfo
    {
        /// <summary>
        /// Network adapter name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Network interface GUID.
        /// </summary>
        public Guid InterfaceGuid { get; set; }

        /// <summary>
        /// The local IP address of the interface.
        /// </summary>
        public IPAddress LocalIPAddress { get; set; }

        /// <summary>
        /// The IPv4 interface properties.
        /// </summary>
        public IPv4InterfaceProperties IPv4InterfaceProperties { get; set; }

        /// <summary>
        /// True when this is a WIFI adapter.
        /// </summary>
        public bool IsWifiAdapter { get; set; }

        /// <summary>
        /// Set to <c>True</c> when the Wifi management connected to an access point.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// The WLAN interface. This is only available in case this is a WLAN adapter.
        /// </summary>
        public WlanClient.WlanInterface WlanInterface { get; set; }

        public override string ToString()
        {
            // Only the name is shown, so a null Name gives the prefix with nothing after it.
            return string.Format("NetworkAdapterInfo {0}", Name);
        }
    }
}
