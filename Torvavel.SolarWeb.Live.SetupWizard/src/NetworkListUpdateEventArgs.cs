using System;
using System.Collections.Generic;
using Torvavel.SolarWeb.Live.SetupWizard.Model;

namespace Torvavel.SolarWeb.Live.SetupWizard
{
    /// <summary>
    /// Contains the the event data for updates to the network list.
    /// </summary>
    public class NetworkListUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// True in case the asynchronous operation succeeded.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// The available network connections.
        /// </summary>
        public IEnumerable<ConnectionInfo> ConnectionInfos { get; set; }

        /// <summary>
        /// The exception in case there is one.
        /// </summary>
        public Exception Exception { get; set; }
    }
}
