/*
 * Declares the steps a connection can report, from connecting to a local network or data manager
 * through disconnecting to failure, and the handler signature for status updates.
 */
using Torvavel.SolarWeb.Live.SetupWizard.Model;

namespace Torvavel.SolarWeb.Live.SetupWizard
{
    public enum ConnectionState
    {
        /// <summary>
        /// Zero, so an unset state reads as Undefined.
        /// </summary>
        Undefined = 0,
        ConnectingLocalNetwork,
        ConnectingLocalNetworkCompleted,
        ConnectingDataManager,
        ConnectingDataManagerCompleted,
        DisconnectingDataManager,
        DisconnectingDataManagerCompleted,
        IpAddressChanged,
        ConnectingFailed
    }

    public delegate void ConnectionStatusUpdateHandler(object sender, ConnectionStatusUpdateEventArgs e);
}
