using System;
using System.Collections.Generic;
using Torvavel.SolarWeb.Live.SetupWizard.Model;

namespace Torvavel.SolarWeb.Live.SetupWizard
{
    /// <summary>
    /// Event arguments for updates to the list of found data managers.
    /// </summary>
    public class DataManagerListUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// The data managers found so far.
        /// </summary>
        public IList<DataManager> DataManagers { get; set; }
    }
}
