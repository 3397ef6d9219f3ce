using System.Configuration;
using System.Net;
using System.Text.RegularExpressions;
using Torvavel.Solar.Models;

namespace Torvavel.SolarWeb.Live.SetupWizard.Helper
{
    public static class DataManagerConstants
    {
        /// <summary>
        /// The data manager's fixed address, from the appSettings key FixDataManagerIpAddress;
        /// without it, this machine.
        /// </summary>
        public static readonly IPAddress FixDataManagerIpAddress =
            IPAddress.Parse(ConfigurationManager.AppSettings["FixDataManagerIpAddress"] ?? "127.0.0.1");

        /// <summary>
        /// The SSID of a data manager's access point, and the name of a data manager: the prefix
        /// and its DaloId.
        /// </summary>
        private const string SsidPrefix = "DataManager-";

        private static readonly Regex SsidPattern = new Regex("^" + SsidPrefix + @"(?<daloId>\S+)$");

        public static bool IsDataManagerSsid(string ssid)
        {
            return SsidPattern.IsMatch(ssid);
        }

        public static DaloId GetDaloIdFromProfileName(string ssid)
        {
            return new DaloId(SsidPattern.Match(ssid).Groups["daloId"].Value);
        }

        public static string GetDataManagerName(DaloId daloId)
        {
            return SsidPrefix + daloId;
        }

        /// <summary>
        /// A Windows WLAN profile for the open access point of a data manager.
        /// </summary>
        public static string GetProfileXml(string profileName, string hexProfileName, bool connectAutomatically)
        {
            return string.Format(
@"<?xml version=""1.0""?>
<WLANProfile xmlns=""http://www.microsoft.com/networking/WLAN/profile/v1"">
  <name>{0}</name>
  <SSIDConfig>
    <SSID>
      <hex>{1}</hex>
      <name>{0}</name>
    </SSID>
  </SSIDConfig>
  <connectionType>ESS</connectionType>
  <connectionMode>{2}</connectionMode>
  <MSM>
    <security>
      <authEncryption>
        <authentication>open</authentication>
        <encryption>none</encryption>
        <useOneX>false</useOneX>
      </authEncryption>
    </security>
  </MSM>
</WLANProfile>", profileName, hexProfileName, connectAutomatically ? "auto" : "manual");
        }
    }
}
