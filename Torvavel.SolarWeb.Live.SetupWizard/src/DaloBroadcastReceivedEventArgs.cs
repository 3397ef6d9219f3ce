using System;
using Torvavel.SolarWeb.Live.SetupWizard.Model;

namespace Torvavel.SolarWeb.Live.SetupWizard
{
    /// <summary>
    /// Class DaloBroadcastReceivedEventArgs.
    /// Implements the <see cref="System.EventArgs" />
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class DaloBroadcastReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the dalo broadcast information.
        /// </summary>
        /// <value>The dalo broadcast information.</value>
        public DaloBroadcastInfo DaloBroadcastInfo { get; set; }
    }
}
