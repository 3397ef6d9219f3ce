using System.Net;
using Newtonsoft.Json;
using Torvavel.Solar.Models;
using Torvavel.SolarWeb.Live.SetupWizard.Model;

namespace Torvavel.SolarWeb.Live.SetupWizard.Helper
{
    public static class BroadcastHelper
    {
        /// <summary>
        /// Reads a data manager's reply to the discovery request; a reply that can't be read, or
        /// one without a UniqueID, gives null.
        /// </summary>
        public static DaloBroadcastInfo ParseDaloInfo(string reply, IPAddress senderIpAddress)
        {
            BroadcastResponse response;
            try
            {
                response = JsonConvert.DeserializeObject<BroadcastResponse>(reply);
            }
            catch (JsonException)
            {
                return null;
            }

            if (response == null || response.LoggerInfo == null || string.IsNullOrEmpty(response.LoggerInfo.UniqueID))
                return null;

            var installWizard = response.LoggerInfo.InstallWizard;
            return new DaloBroadcastInfo(new DaloId(response.LoggerInfo.UniqueID), senderIpAddress,
                installWizard != null ? installWizard.CurrentPart : (int?)null);
        }
    }
}
