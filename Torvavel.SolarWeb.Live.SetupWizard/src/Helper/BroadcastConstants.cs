using System.Text;

namespace Torvavel.SolarWeb.Live.SetupWizard.Helper
{
    public static class BroadcastConstants
    {
        /// <summary>
        /// The discovery request; data managers answer it with their LoggerInfo (BroadcastResponse).
        /// </summary>
        public static readonly byte[] DiscoverMessage = Encoding.UTF8.GetBytes("{\"Request\":\"LoggerInfo\"}");
    }
}
