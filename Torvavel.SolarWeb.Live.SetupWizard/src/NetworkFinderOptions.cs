/*
 * Declares which searches a network finder can run and the handler signatures for broadcast,
 * network list and data manager list events.
 */
using Torvavel.SolarWeb.Live.SetupWizard.Model;

namespace Torvavel.SolarWeb.Live.SetupWizard
{
    public enum NetworkFinderOption
    {
        /// <summary>
        /// Zero, so the default option runs both searches.
        /// </summary>
        DaloAndNetwork = 0,
        DaloOnly,
        NetworkOnly
    }

    public delegate void DaloBroadcastReceivedEventHandler(object sender, DaloBroadcastReceivedEventArgs e);
    public delegate void NetworkListUpdateEventHandler(object sender, NetworkListUpdateEventArgs e);
    public delegate void DataManagerListUpdatedEventHandler(object sender, DataManagerListUpdatedEventArgs e);
}
