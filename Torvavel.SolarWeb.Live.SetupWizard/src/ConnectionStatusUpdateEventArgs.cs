using System;
using Torvavel.SolarWeb.Live.SetupWizard.Model;

namespace Torvavel.SolarWeb.Live.SetupWizard
{
    /// <summary>
    /// Event arguments for the connection state changed event.
    /// </summary>
    public class ConnectionStatusUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// The new connection state.
        /// </summary>
        public ConnectionState ConnectionState { get; set; }

        /// <summary>
        /// Contains a message in case there is an error while connecting.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The connection information.
        /// </summary>
        public ConnectionInfo ConnectionInfo { get; set; }
    }
}
