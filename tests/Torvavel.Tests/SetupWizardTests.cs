/*
 * Tests for the setup wizard helpers that discover data loggers and connect to them. They cover
 * parsing broadcast JSON replies into DaloBroadcastInfo, recognising data-manager Wi-Fi SSIDs and
 * building their WLAN profile XML, and tracking wizard part changes across successive broadcasts.
 * They also cover building the wizard URL and computing a broadcast address.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Torvavel.Solar.Models;
using Torvavel.Solar.Timezone;
using Torvavel.SolarWeb.Live.SetupWizard.Helper;
using Torvavel.SolarWeb.Live.SetupWizard.Model;
using Xunit;

namespace Torvavel.Tests
{
    public class SetupWizardTests
    {
        /// <summary>
        /// A broadcast reply carrying a logger id, a software version and the wizard part currently
        /// shown.
        /// </summary>
        private const string Reply = "{\"LoggerInfo\":{\"UniqueID\":\"240.1234\",\"SoftwareVersion\":{\"Major\":3},\"InstallWizard\":{\"CurrentPart\":1}}}";

        [Fact]
        public void ParseDaloInfoReadsReplies()
        {
            var info = BroadcastHelper.ParseDaloInfo(Reply, IPAddress.Loopback);
            Assert.Equal(new DaloId("240.1234"), info.DaloId);
            Assert.Equal(IPAddress.Loopback, info.IPAddress);
            // CurrentPart comes from LoggerInfo.InstallWizard. Without that object it stays null.
            Assert.Equal(1, info.CurrentPart);
            Assert.Null(BroadcastHelper.ParseDaloInfo("{\"LoggerInfo\":{\"UniqueID\":\"7\"}}", IPAddress.Loopback).CurrentPart);

            // Malformed JSON, a non-object root, a missing UniqueID and an empty object all give
            // null rather than an exception.
            Assert.Null(BroadcastHelper.ParseDaloInfo("garbage{", IPAddress.Loopback));
            Assert.Null(BroadcastHelper.ParseDaloInfo("[1,2]", IPAddress.Loopback));
            Assert.Null(BroadcastHelper.ParseDaloInfo("{\"LoggerInfo\":{\"InstallWizard\":{\"CurrentPart\":1}}}", IPAddress.Loopback));
            Assert.Null(BroadcastHelper.ParseDaloInfo("{}", IPAddress.Loopback));
        }

        [Fact]
        public void DataManagerSsidsNamesAndProfiles()
        {
            Assert.Equal(IPAddress.Parse("127.0.0.3"), DataManagerConstants.FixDataManagerIpAddress);

            const string ssid = "DataManager-240.1234";
            // An SSID counts only with the prefix followed by a non-empty id: the bare prefix and
            // an unrelated name are both rejected.
            Assert.True(DataManagerConstants.IsDataManagerSsid(ssid));
            Assert.True(NetworkHelper.IsDataManager(ssid));
            Assert.False(DataManagerConstants.IsDataManagerSsid("HomeNetwork"));
            Assert.False(DataManagerConstants.IsDataManagerSsid("DataManager-"));
            // The id after the prefix round-trips: the profile name yields the DaloId, and the
            // DaloId rebuilds the same name.
            var daloId = DataManagerConstants.GetDaloIdFromProfileName(ssid);
            Assert.Equal("240.1234", daloId.ToString());
            Assert.Equal(ssid, DataManagerConstants.GetDataManagerName(daloId));

            var hex = NetworkHelper.ConvertToHex("DataManager-1");
            // Each character becomes two lowercase hex digits, the form the profile's SSID hex
            // element expects.
            Assert.Equal("446174614d616e616765722d31", hex);
            var profile = XDocument.Parse(DataManagerConstants.GetProfileXml("DataManager-1", hex, false)).Root;
            // The WLAN profile schema namespace. Every element lookup below must use it, or
            // Element returns null.
            XNamespace ns = "http://www.microsoft.com/networking/WLAN/profile/v1";
            Assert.Equal("DataManager-1", profile.Element(ns + "name").Value);
            Assert.Equal(hex, profile.Descendants(ns + "hex").Single().Value);
            Assert.Equal("DataManager-1", profile.Descendants(ns + "SSID").Single().Element(ns + "name").Value);
            // The last argument selects the connection mode: false gives manual, true gives auto.
            Assert.Equal("manual", profile.Element(ns + "connectionMode").Value);
            Assert.Contains("<connectionMode>auto</connectionMode>", DataManagerConstants.GetProfileXml("DataManager-1", hex, true));
        }

        [Fact]
        public void DaloBroadcastInfoPartsAndDataManagerEquality()
        {
            // A null wizard part means the logger is already set up and is not in configuration
            // mode.
            var info = new DaloBroadcastInfo(new DaloId("1"), IPAddress.Loopback, null);
            Assert.True(info.IsConfigured);
            Assert.False(info.IsConfigMode);

            // Update takes the newer address and part. Part 1 means configuration mode through the
            // logger's own access point.
            info.Update(new DaloBroadcastInfo(new DaloId("1"), IPAddress.Parse("127.0.0.2"), 1));
            Assert.Equal(IPAddress.Parse("127.0.0.2"), info.IPAddress);
            Assert.True(info.IsConfigMode);
            Assert.True(info.IsAccesPointMode);
            Assert.False(info.IsSwitchToClientMode);

            info.Update(new DaloBroadcastInfo(new DaloId("1"), IPAddress.Loopback, 2));
            // The part before the latest update is kept in PrevPart. Moving from 1 to 2 is what
            // marks the switch to client mode.
            Assert.Equal(1, info.PrevPart);
            Assert.True(info.IsClientMode);
            Assert.True(info.IsSwitchToClientMode);
            Assert.False(info.IsSwitchToComplete);

            info.Update(new DaloBroadcastInfo(new DaloId("1"), IPAddress.Loopback, 0));
            // Part 0 after part 2 completes the switch.
            Assert.True(info.IsSwitchToComplete);
            Assert.Equal("1", info.ToString());

            var dataManager = new DataManager { DaloId = new DaloId("1"), Name = "a" };
            // Equality and hash codes depend only on DaloId, so a different Name, or none, still
            // compares equal.
            Assert.Equal(dataManager, new DataManager { DaloId = new DaloId("1"), Name = "b" });
            Assert.Equal(dataManager.GetHashCode(), new DataManager { DaloId = new DaloId("1") }.GetHashCode());
            Assert.NotEqual(dataManager, new DataManager { DaloId = new DaloId("2"), Name = "a" });
            Assert.False(dataManager.IsConfigured);
        }

        [Fact]
        public void CreateWizardUrl()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // The currency in the URL follows the current culture, so the culture is fixed at
            // en-US to get USD and restored afterwards.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var configMode = new DaloBroadcastInfo(new DaloId("1"), IPAddress.Parse("127.0.0.2"), 1);
                // The timezone parameter is the Olson name of the machine's local zone, so the
                // expected URL is built the same way.
                var timeZone = OlsonTimezoneHelper.GetOlsonTimezoneByTimezoneInfoId(TimeZoneInfo.Local);
                Assert.Equal("http://127.0.0.2/wizard?lang=de&app=true&easy=true&currency=USD&timezone=" + timeZone,
                    SetupWizardHelper.CreateWizardUrl(configMode, "de", true));
                // An unsupported language code falls back to "en".
                Assert.StartsWith("http://127.0.0.2/wizard?lang=en&app=true&easy=false&",
                    SetupWizardHelper.CreateWizardUrl(configMode, "xx", false));

                var configured = new DaloBroadcastInfo(new DaloId("1"), IPAddress.Parse("127.0.0.2"), 0);
                // A configured logger, part 0, gets the start page with only the language, not the
                // wizard path.
                Assert.Equal("http://127.0.0.2/?lang=fr", SetupWizardHelper.CreateWizardUrl(configured, "fr", true));
                Assert.Equal("", SetupWizardHelper.CreateWizardUrl(null, "en", true));
                // Without broadcast info or without an IP address there is no URL, and an empty
                // string is returned.
                Assert.Equal("", SetupWizardHelper.CreateWizardUrl(new DaloBroadcastInfo(new DaloId("1"), null, 1), "en", true));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void BroadcastAddressOfLoopback()
        {
            // Takes the first IPv4 address of the first loopback interface, so the test needs one
            // on the machine.
            var loopback = NetworkInterface.GetAllNetworkInterfaces()
                .First(ni => ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                .GetIPProperties().UnicastAddresses.First(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            // The loopback address's 8-bit mask gives the broadcast of the whole loopback network.
            Assert.Equal(IPAddress.Parse("127.255.255.255"), NetworkHelper.GetBroadcastAddress(loopback));
            // A null address gives IPAddress.Any instead of throwing.
            Assert.Equal(IPAddress.Any, NetworkHelper.GetBroadcastAddress(null));
        }
    }
}
