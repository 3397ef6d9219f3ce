/*
 * Creates and owns the wizard's shared network services, handing the same NetworkInfoCollector to
 * the NetworkConnectionManager.
 */
using System;

namespace Torvavel.SolarWeb.Live.SetupWizard
{
    public class SetupWizardData : IDisposable
    {
        public NetworkInfoCollector NetworkInfoCollector { get; set; }
        public NetworkConnectionManager NetworkConnectionManager { get; set; }
        public DaloBroadcastFinder DaloBroadcastFinder { get; set; }

        public SetupWizardData()
        {
            NetworkInfoCollector = new NetworkInfoCollector();
            // Built after the collector so the manager receives this same instance.
            NetworkConnectionManager = new NetworkConnectionManager(NetworkInfoCollector);
            DaloBroadcastFinder = new DaloBroadcastFinder();
        }

        public void Dispose()
        {
            // The collector is not disposed because it does not implement IDisposable.
            NetworkConnectionManager.Dispose();
            DaloBroadcastFinder.Dispose();
        }
    }
}
