/*
 * Collects facts about the machine's network: whether a public host answers a ping, which adapters
 * exist and which are up and active, the Wi-Fi networks an adapter can see, and the IPv4 broadcast
 * address of an adapter. GetNetworkAdapterInfos and GetAvailableNetworks look up each interface by
 * its GUID through GetIpAddress and GetIPv4InterfaceProperties, and each of those enumerates every
 * system interface again. The adapter infos it builds carry the WlanInterface that
 * GetAvailableNetworks later needs. Most methods log and rethrow unexpected exceptions, but some
 * failures are turned into fallback values: false, an empty list, IPAddress.Any or null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Torvavel.SolarWeb.Live.SetupWizard.Model;
using NativeWifi;
using log4net;

namespace Torvavel.SolarWeb.Live.SetupWizard.Helper
{
    /// <summary>
    /// Helper for Available Network stuff
    /// </summary>
    public static class NetworkHelper
    {
        /// <summary>
        /// The logger
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger("SetupWizard");

        /// <summary>
        /// Returns true only when a ping to a fixed public host, with a 32-byte buffer and a
        /// one-second timeout, gets a Success reply.
        /// </summary>
        public static bool IsInternetConnectionAvailable()
        {
            // Any exception, such as a failed name lookup, is treated as having no connection and
            // does not reach the caller.
            try
            {
                using (Ping myPing = new Ping())
                {
                    var pingBuffer = new byte [32];
                    var pingOption = new PingOptions();
                    var pingReply = myPing.Send("www.google.com", 1000, pingBuffer, pingOption);
                    return (pingReply != null && pingReply.Status == IPStatus.Success);
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets all available networks
        /// </summary>
        /// <param name="networkAdapterInfo">The AdapterInfo</param>
        /// <param name="caller">The caller.</param>
        /// <returns></returns>
        public static IEnumerable<ConnectionInfo> GetAvailableNetworks(NetworkAdapterInfo networkAdapterInfo, string caller)
        {
            // Without an adapter or WlanInterface the try block skips the scan, so the caller gets
            // an empty list.
            Logger.InfoFormat("WlanConnectionHelper - GetAvailableNetworks {0} started", networkAdapterInfo != null ? networkAdapterInfo.ToString() : "WifiAdapterInfo NULL");

            var availableNetworks = new List<ConnectionInfo>();

            try
            {
                if (networkAdapterInfo != null && networkAdapterInfo.WlanInterface != null)
                {
                    WlanClient.WlanInterface wlanInterface = networkAdapterInfo.WlanInterface;

                    // get available profiles
                    var profiles = wlanInterface.GetProfiles();

                    // IP and Mask
                    var ipAddress = NetworkHelper.GetIpAddress(wlanInterface.InterfaceGuid);
                    // The address and IPv4 properties are looked up once per adapter, and every
                    // network entry found below shares them.
                    var ipv4InterfaceProp = NetworkHelper.GetIPv4InterfaceProperties(wlanInterface.InterfaceGuid);

                    // get available networks for interface
                    foreach (var network in wlanInterface.GetAvailableNetworkList(0))
                    {
                        // The SSID bytes are decoded to text and used as the profile name. Entries
                        // from the scan and from stored profiles are matched by this name.
                        var profileName = GetStringForSsid(network.dot11Ssid);

                        // Profile XML is only fetched when the scan marks the network as having a
                        // stored profile. Otherwise it stays null, and the de-duplication below
                        // depends on that.
                        var profileXml = network.flags.HasFlag(Wlan.WlanAvailableNetworkFlags.HasProfile) ? wlanInterface.GetProfileXml(profileName) : null;

                        var profile = profiles.FirstOrDefault(p => p.profileName.Equals(profileName));

                        // The same SSID can show up more than once. Suppose entry A has no XML and
                        // entry B has XML: A is added first, then B removes A and is added in its
                        // place, and a later entry is skipped because B is already there. Two
                        // entries that both lack XML are both kept.
                        if (availableNetworks.Any(n => n.ProfileName == profileName && n.ProfileXml != null))
                            continue;
                        if (profileXml != null)
                            availableNetworks.RemoveAll(n => n.ProfileName == profileName);

                        // IPAddress receives the value from GetIpAddress, which is the broadcast
                        // address of the adapter's first IPv4 address.
                        availableNetworks.Add(new ConnectionInfo
                        {
                            ProfileName = profileName,
                            ProfileXml = profileXml,

                            Dot11BssType = network.dot11BssType,
                            ProfileFlags = profile.profileFlags,

                            IsConnected = network.flags.HasFlag(Wlan.WlanAvailableNetworkFlags.Connected),

                            IsDataManagerCard = IsDataManager(profileName),
                            IPAddress = ipAddress,
                            IPv4InterfaceProperties = ipv4InterfaceProp,

                            // Wlan
                            NetworkAdapterInfo = networkAdapterInfo
                        });
                    }
                }

                Logger.Debug("WlanConnectionHelper - GetAvailableNetworks finished");

                return availableNetworks;
            }
            catch (Win32Exception win32Exception)
            {
                // Native Wi-Fi errors are only logged as warnings, and whatever was gathered up to
                // that point is returned. Any other exception is logged and rethrown.
                Logger.Warn(string.Format("WlanConnectionHelper - GetAvailableNetworks [Caller: {0}]", caller), win32Exception);

                return availableNetworks;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("WlanConnectionHelper - GetAvailableNetworks [Caller: {0}]", caller), ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the network adapter infos.
        /// </summary>
        /// <param name="wlanClient">The wlan client.</param>
        /// <returns></returns>
        public static IList<NetworkAdapterInfo> GetNetworkAdapterInfos(WlanClient wlanClient)
        {
            Logger.Info("NetworkHelper - GetNetworkAdapterInfos started");

            try
            {
                var networkInterfaces = GetNetworkInterfaces();

                // The chained projections are lazy. The per-interface lookups only run when ToList
                // below enumerates them, so any exception they throw surfaces inside this try
                // block. An Id that is not a GUID becomes Guid.Empty.
                var networkAdapterInfos = networkInterfaces.Select(networkInterface => 
                        new
                        {
                            networkInterface = networkInterface,
                            interfaceGuid = GetGuidFromString(networkInterface.Id)
                        })
                    .Select(network => 
                        new
                        {
                            networkInterface = network.networkInterface,
                            interfaceGuid = network.interfaceGuid,
                            ipAddress = GetIpAddress(network.interfaceGuid)
                        })
                    .Select(network => 
                        new
                        {
                            networkInterface = network.networkInterface,
                            interfaceGuid = network.interfaceGuid,
                            ipAddress = network.ipAddress,
                            iPv4InterfaceProperties = GetIPv4InterfaceProperties(network.interfaceGuid)
                        })
                    .Select(network => 
                        new
                        {
                            networkInterface = network.networkInterface,
                            interfaceGuid = network.interfaceGuid,
                            ipAddress = network.ipAddress,
                            iPv4InterfaceProperties = network.iPv4InterfaceProperties,
                            wlanInterface = wlanClient == null ? null : wlanClient.Interfaces.FirstOrDefault(wi => wi.InterfaceGuid == network.interfaceGuid)
                        });

                // WlanInterface is null when no wlanClient is given or when no Wi-Fi interface has
                // a matching GUID. IsConnected only reflects that the operational status is Up.
                var networkAdapterList =
                    networkAdapterInfos.Select(networkAdapter => new NetworkAdapterInfo()
                        {
                            Name = networkAdapter.networkInterface.Name,
                            InterfaceGuid = networkAdapter.interfaceGuid,
                            LocalIPAddress = networkAdapter.ipAddress,
                            IPv4InterfaceProperties = networkAdapter.iPv4InterfaceProperties,
                            IsWifiAdapter = (networkAdapter.networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211),
                            IsConnected = 
                                networkAdapter.networkInterface.OperationalStatus == OperationalStatus.Up,
                            WlanInterface = networkAdapter.wlanInterface
                        }
                    ).ToList();

                Logger.Debug("NetworkHelper - GetNetworkAdapterInfos finished");
                return networkAdapterList;
            }
            catch (Exception ex)
            {
                Logger.Error("NetworkHelper - GetNetworkAdapterInfos", ex);
                throw;
            }
        }

        /// <summary>
        /// Lists every interface except loopback and tunnel ones, whatever their status. ToList
        /// takes the snapshot once, so the count logged below matches what is returned.
        /// </summary>
        private static IEnumerable<NetworkInterface> GetNetworkInterfaces()
        {
            Logger.Debug("NetworkHelper - GetNetworkInterfaces started");
            try
            {
                // Gets all network interfaces
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                // Exclude loopback and tunnel interfaces
                var includedNetworkInterfaces =
                    networkInterfaces.Where(
                      ni => (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                            ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel)).ToList();

                Logger.DebugFormat("NetworkHelper - GetNetworkInterfaces finished: {0} interfaces found", 
                    includedNetworkInterfaces.Count());

                return includedNetworkInterfaces;
            }
            catch (Exception ex)
            {
                Logger.Error("NetworkHelper - GetNetworkInterfaces", ex);
                throw;
            }
        }

        /// <summary>
        /// An interface only counts as active if it is Up, is not loopback or tunnel, and has both
        /// received and sent at least one IPv4 byte. An interface that is up but idle is left out.
        /// </summary>
        internal static IEnumerable<NetworkInterface> GetActiveNetworkInterfaces()
        {
            Logger.Debug("NetworkHelper - GetActiveNetworkInterfaces started");
            try
            {
                // get all network interfaces
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

                // Filter by up, exclude tunnel and loopback interfaces
                var activeNetworkInterfaces =
                    networkInterfaces.Where(
                        ni => ni.OperationalStatus == OperationalStatus.Up &&
                              ni.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                              ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel).Where(
                              ni => ni.GetIPv4Statistics().BytesReceived > 0 &&
                              ni.GetIPv4Statistics().BytesSent > 0).ToList();

                Logger.DebugFormat("NetworkHelper - GetActiveNetworkInterfaces finished: {0} interfaces found",
                    activeNetworkInterfaces.Count());

                return activeNetworkInterfaces;
            }
            catch (Exception ex)
            {
                Logger.Error("NetworkHelper - GetActiveNetworkInterfaces", ex);
                throw;
            }
        }

        #region helpers ...

        /// <summary>
        /// Returns Guid.Empty instead of throwing when the string does not parse.
        /// </summary>
        private static Guid GetGuidFromString(string interfaceGuidString)
        {
            Guid result;
            if (Guid.TryParse(interfaceGuidString, out result))
                return result;
            return Guid.Empty;
        }

        /// <summary>
        /// Finds the interface by GUID and returns the broadcast address of its first IPv4 unicast
        /// address. The result is IPAddress.Any when the GUID matches no interface or the interface
        /// has no IPv4 address.
        /// </summary>
        private static IPAddress GetIpAddress(Guid interfaceGuid)
        {
            Logger.InfoFormat("NetworkHelper - GetIpAddress for interfaceGuid {0} started", interfaceGuid);

            try
            {
                var networkInterface = NetworkInterface.GetAllNetworkInterfaces()
                    .FirstOrDefault(ni => new Guid(ni.Id) == interfaceGuid);

                if (networkInterface == null)
                    return IPAddress.Any;

                var properties = networkInterface.GetIPProperties();

                // first IPv4 address
                var ipAddress = properties.UnicastAddresses.FirstOrDefault(ip => ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);

                if (ipAddress == null)
                    return IPAddress.Any;

                Logger.Debug("NetworkHelper - GetIpAddress finished");

                return GetBroadcastAddress(ipAddress);
            }
            catch (Exception ex)
            {
                Logger.Error("NetworkHelper - GetIpAddress", ex);
                throw;
            }
        }

        public static IPAddress GetBroadcastAddress(UnicastIPAddressInformation unicastAddress)
        {
            Logger.InfoFormat("NetworkHelper - GetBroadcastAddress for unicastAddress {0} started", 
                (unicastAddress != null && unicastAddress.Address != null) ? unicastAddress.Address.ToString() : "NULL");
            try
            {
                var broadcastAddress = IPAddress.Any;
                if (unicastAddress != null && unicastAddress.Address != null && unicastAddress.IPv4Mask != null)
                {
                    // ToInt32 and GetBytes below use the same byte order, so the bitwise operation
                    // works byte by byte and the result keeps network order.
                    int ipAddress = BitConverter.ToInt32(unicastAddress.Address.GetAddressBytes(), 0);
                    int ipMaskV4 = BitConverter.ToInt32(unicastAddress.IPv4Mask.GetAddressBytes(), 0);
                    int broadCastIpAddress = ipAddress | ~ipMaskV4;

                    byte[] broadCastIpAddressBytes = BitConverter.GetBytes(broadCastIpAddress);

                    broadcastAddress =  new IPAddress(broadCastIpAddressBytes); 
                }

                Logger.Debug("NetworkHelper - GetBroadcastAddress finished");
                return broadcastAddress;
            }
            catch (Exception ex)
            {
                Logger.Error("NetworkHelper - GetBroadcastAddress", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns null both when no interface has the GUID and when the interface has no IPv4
        /// settings. Callers have to handle null.
        /// </summary>
        private static IPv4InterfaceProperties GetIPv4InterfaceProperties(Guid interfaceGuid)
        {
            Logger.InfoFormat("NetworkHelper - GetIPv4InterfaceProperties for interfaceGuid {0} started", interfaceGuid);

            try
            {
                var networkInterface = NetworkInterface.GetAllNetworkInterfaces()
                    .FirstOrDefault(ni => new Guid(ni.Id) == interfaceGuid);

                Logger.Debug("NetworkHelper - GetIPv4InterfaceProperties finished");

                return networkInterface == null ? null : networkInterface.GetIPProperties().GetIPv4Properties();
            }
            catch (NetworkInformationException netEx)
            {
                // will be thrown if no network settings for network card defined
                Logger.Warn("NetworkHelper - GetIPv4InterfaceProperties", netEx);
                return null;
            }
            catch (Exception ex)
            {
                Logger.Error("NetworkHelper - GetIPv4InterfaceProperties", ex);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Gets the ssid string.
        /// </summary>
        /// <param name="ssidParam">The ssid param.</param>
        /// <returns></returns>
        private static string GetStringForSsid(Wlan.Dot11Ssid ssidParam)
        {
            // Only the first SSIDLength bytes of the fixed-size SSID buffer are decoded. Bytes
            // after that are ignored.
            return Encoding.UTF8.GetString(ssidParam.SSID, 0, (int)ssidParam.SSIDLength);
        }

        /// <summary>
        /// Determines whether [is data manager profile] [the specified profile name].
        /// </summary>
        /// <param name="profileName">Name of the profile.</param>
        /// <returns>
        ///   <c>true</c> if [is data manager profile] [the specified profile name]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsDataManager(string profileName)
        {
            return DataManagerConstants.IsDataManagerSsid(profileName);
        }

        /// <summary>
        /// Converts to hexadecimal.
        /// </summary>
        /// <param name="asciiString">The ACSII string.</param>
        /// <returns></returns>
        public static string ConvertToHex(String asciiString)
        {
            // Each character becomes its code in lowercase hex, padded to at least two digits. For
            // example, "Ab" gives "4162", and a character above 0xFF gives more than two digits.
            // Empty input returns an empty string.
            string hex = String.Empty;
            foreach (char input in asciiString)
            {
                hex += String.Format("{0:x2}", (int)input);
            }
            return hex;
        }
    }
}
