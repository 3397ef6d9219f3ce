/*
 * Plain settable record: each property reads and writes its own backing field with no checks,
 * ToString shows the profile name, and CopyTo overwrites every property of another instance with
 * this one's values.
 */
using System.Net;
using System.Net.NetworkInformation;
using NativeWifi;

namespace Torvavel.SolarWeb.Live.SetupWizard.Model
{
    /// <summary>
    /// No constructor is defined, so a new instance holds null references, false flags and the
    /// enums' zero values until its properties are set.
    /// </summary>
    public class ConnectionInfo
    {
        private string profileName;
        private string profileXml;
        private Wlan.Dot11BssType dot11BssType;
        private Wlan.WlanProfileFlags profileFlags;
        private bool isConnected;
        private bool isDataManagerCard;
        private IPAddress iPAddress;
        private IPv4InterfaceProperties iPv4InterfaceProperties;
        private NetworkAdapterInfo networkAdapterInfo;

        public string ProfileName
        {
            get { return profileName; }
            set { profileName = value; }
        }

        public string ProfileXml
        {
            get { return profileXml; }
            set { profileXml = value; }
        }

        public Wlan.Dot11BssType Dot11BssType
        {
            get { return dot11BssType; }
            set { dot11BssType = value; }
        }

        public Wlan.WlanProfileFlags ProfileFlags
        {
            get { return profileFlags; }
            set { profileFlags = value; }
        }

        public bool IsConnected
        {
            get { return isConnected; }
            set { isConnected = value; }
        }

        public bool IsDataManagerCard
        {
            get { return isDataManagerCard; }
            set { isDataManagerCard = value; }
        }

        public IPAddress IPAddress
        {
            get { return iPAddress; }
            set { iPAddress = value; }
        }

        public IPv4InterfaceProperties IPv4InterfaceProperties
        {
            get { return iPv4InterfaceProperties; }
            set { iPv4InterfaceProperties = value; }
        }

        public NetworkAdapterInfo NetworkAdapterInfo
        {
            get { return networkAdapterInfo; }
            set { networkAdapterInfo = value; }
        }

        /// <summary>
        /// Returns the profile name alone, which is null until ProfileName is set.
        /// </summary>
        public override string ToString()
        {
            return profileName;
        }

        /// <summary>
        /// Assigns all nine properties onto the target, replacing whatever it held; a null target
        /// throws NullReferenceException at the first assignment.
        /// </summary>
        public void CopyTo(ConnectionInfo connectionInfo)
        {
            connectionInfo.ProfileName = ProfileName;
            connectionInfo.ProfileXml = ProfileXml;
            connectionInfo.Dot11BssType = Dot11BssType;
            connectionInfo.ProfileFlags = ProfileFlags;
            // The connected state is copied as a stored value, not checked again, so the target
            // reports what this instance last recorded.
            connectionInfo.IsConnected = IsConnected;
            connectionInfo.IsDataManagerCard = IsDataManagerCard;
            // IPAddress and IPv4InterfaceProperties are classes, so their references are assigned
            // and both instances then point at the same objects.
            connectionInfo.IPAddress = IPAddress;
            connectionInfo.IPv4InterfaceProperties = IPv4InterfaceProperties;
            connectionInfo.NetworkAdapterInfo = NetworkAdapterInfo;
        }
    }
}
