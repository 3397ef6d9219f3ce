/*
 * Stand-in for the managed wrapper of Windows' native WLAN API, which no package serves and
 * which needs Windows' WLAN service and a WLAN device. Only the types and members that the setup
 * wizard uses are here.
 */
using System;

namespace NativeWifi
{
    public static class Wlan
    {
        public enum Dot11BssType
        {
            Infrastructure = 1,
            Independent = 2,
            Any = 3
        }

        [Flags]
        public enum WlanProfileFlags
        {
            AllUser = 0,
            GroupPolicy = 1,
            User = 2
        }

        public enum WlanConnectionMode
        {
            Profile = 0
        }

        [Flags]
        public enum WlanAvailableNetworkFlags
        {
            Connected = 1,
            HasProfile = 2
        }

        [Flags]
        public enum WlanGetAvailableNetworkFlags
        {
            IncludeAllAdhocProfiles = 1
        }

        public struct Dot11Ssid
        {
            public uint SSIDLength;
            public byte[] SSID;
        }

        public struct WlanAvailableNetwork
        {
            public Dot11Ssid dot11Ssid;
            public Dot11BssType dot11BssType;
            public WlanAvailableNetworkFlags flags;
        }

        public struct WlanProfileInfo
        {
            public string profileName;
            public WlanProfileFlags profileFlags;
        }
    }
}
