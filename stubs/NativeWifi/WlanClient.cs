/*
 * Stand-in for the WLAN API's client (see Wlan.cs). It keeps its state in memory: a client has no
 * interfaces, as there is no WLAN hardware here; an interface holds the networks given to it and
 * the profiles set on it, and Connect marks the network of a profile connected until Disconnect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NativeWifi
{
    public class WlanClient
    {
        public WlanInterface[] Interfaces { get; private set; }

        public WlanClient()
        {
            Interfaces = new WlanInterface[0];
        }

        public class WlanInterface
        {
            private readonly Wlan.WlanAvailableNetwork[] _networks;
            private readonly Dictionary<string, Wlan.WlanProfileInfo> _profiles = new Dictionary<string, Wlan.WlanProfileInfo>();
            private readonly Dictionary<string, string> _profileXmls = new Dictionary<string, string>();
            private string _connectedProfile;

            public WlanInterface(Guid interfaceGuid, IEnumerable<Wlan.WlanAvailableNetwork> networks)
            {
                InterfaceGuid = interfaceGuid;
                _networks = networks.ToArray();
            }

            public Guid InterfaceGuid { get; private set; }

            public Wlan.WlanProfileInfo[] GetProfiles()
            {
                return _profiles.Values.ToArray();
            }

            public string GetProfileXml(string profileName)
            {
                return _profileXmls[profileName];
            }

            public Wlan.WlanAvailableNetwork[] GetAvailableNetworkList(Wlan.WlanGetAvailableNetworkFlags flags)
            {
                return _networks.Select(network =>
                {
                    var ssid = Encoding.ASCII.GetString(network.dot11Ssid.SSID, 0, (int)network.dot11Ssid.SSIDLength);
                    network.flags = 0;
                    if (_profiles.ContainsKey(ssid)) network.flags |= Wlan.WlanAvailableNetworkFlags.HasProfile;
                    if (ssid == _connectedProfile) network.flags |= Wlan.WlanAvailableNetworkFlags.Connected;
                    return network;
                }).ToArray();
            }

            /// <summary>Stores the profile XML under the profile's name, read from its name element.</summary>
            public void SetProfile(Wlan.WlanProfileFlags flags, string profileXml, bool overwrite)
            {
                var name = System.Xml.Linq.XDocument.Parse(profileXml).Root.Elements().First(e => e.Name.LocalName == "name").Value;
                _profiles[name] = new Wlan.WlanProfileInfo { profileName = name, profileFlags = flags };
                _profileXmls[name] = profileXml;
            }

            public void Connect(Wlan.WlanConnectionMode connectionMode, Wlan.Dot11BssType bssType, string profile)
            {
                _connectedProfile = profile;
            }

            public void Disconnect()
            {
                _connectedProfile = null;
            }
        }
    }
}
