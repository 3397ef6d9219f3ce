/*
 * Polls the WLAN adapters every five seconds and publishes a merged list of found networks through
 * NetworkListUpdated. StartDiscovering launches a loop that calls UpdateNetworkList until
 * IsRunning turns false, which only Dispose does. Each pass asks the collector, per adapter, for
 * data manager cards, home networks or both, depending on the option fixed at construction, and
 * merges the results by profile name. A Win32 error halts scanning until ResolveWifiProblem is
 * called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using log4net;
using Torvavel.SolarWeb.Live.SetupWizard.Model;

namespace Torvavel.SolarWeb.Live.SetupWizard
{
    public class NetworkFinder:IDisposable
    {
        #region readonly members
        private static readonly ILog Logger = LogManager.GetLogger("SetupWizard");

        private readonly NetworkInfoCollector _networkInfoCollector;
        private readonly NetworkFinderOption _networkFinderOption;

        /// <summary>
        /// Set by a Win32Exception. While true, each pass returns without scanning or raising
        /// events, though the loop keeps running.
        /// </summary>
        private bool _wifiProblemDetected = false;
        /// <summary>
        /// Rebuilt on every pass that finds adapters and handed to listeners as the event's list.
        /// </summary>
        private IList<ConnectionInfo> _availableConnectionInfos;
        #endregion

        #region public propertiess
        public bool IsRunning { get; private set; }
        public bool IsDisposed { get; private set; }
        #endregion

        #region public events and event methods
        public event NetworkListUpdateEventHandler NetworkListUpdated;

        private void OnNetworkListUpdated(bool success, IEnumerable<ConnectionInfo> connectionInfos, Exception exception)
        {
            var handler = NetworkListUpdated;
            if (handler != null)
                handler(this, new NetworkListUpdateEventArgs
                    {
                        Success = success,
                        ConnectionInfos = connectionInfos,
                        Exception = exception
                    });
        }
        #endregion

        #region public methods

        public NetworkFinder(NetworkInfoCollector networkInfoCollector, NetworkFinderOption networkFinderOption)
        {
            this.IsDisposed = false;
            _networkInfoCollector = networkInfoCollector;
            _networkFinderOption = networkFinderOption;
            _availableConnectionInfos = new List<ConnectionInfo>();
        }

        public void StartDiscovering()
        {
            IsRunning = true;
            // Passes run one after another with a five-second wait between them; clearing
            // IsRunning stops the loop at its next check, up to five seconds later.
            Task.Factory.StartNew(async () =>
            {
                while (IsRunning)
                {
                    UpdateNetworkList();
                    await Task.Delay(5 * 1000);
                }
            });
        }
        #endregion

        #region private methods
        private void UpdateNetworkList()
        {
            try
            {
                if (!_wifiProblemDetected)
                {
                    var adapterList = _networkInfoCollector.GetNetworkAdapterInfos();
                    // With no adapters the pass ends before clearing, so no event is raised and
                    // the previous list stays as it was.
                    if (adapterList == null || !adapterList.Any())
                        return;

                    _availableConnectionInfos.Clear();
                    foreach (var adapter in adapterList)
                    {
                        switch (_networkFinderOption)
                        {
                            case NetworkFinderOption.DaloAndNetwork:
                                MergeNetworkList(_networkInfoCollector.FindAllAvailableNetworks(adapter, "NetworkFinder.UpdateNetworkList"));
                                break;
                            case NetworkFinderOption.DaloOnly:
                                MergeNetworkList(_networkInfoCollector.FindDataManagerCards(adapter, "NetworkFinder.UpdateNetworkList"));
                                break;
                            case NetworkFinderOption.NetworkOnly:
                                MergeNetworkList(_networkInfoCollector.FindAvailableHomeNetworks(adapter, "NetworkFinder.UpdateNetworkList"));
                                break;
                        }
                    }
                    OnNetworkListUpdated(true, _availableConnectionInfos, null);   
                }
            }           
            catch (Exception ex)
            {
                // Any failure is reported with a new empty list; only Win32 errors also pause
                // later passes.
                if (ex is Win32Exception)
                    _wifiProblemDetected = true;
                OnNetworkListUpdated(false, new List<ConnectionInfo>(), ex);
            }
        }

        /// <summary>
        /// Adds the new networks to the network list if not already exists!
        /// </summary>
        private void MergeNetworkList(IList<ConnectionInfo> connectionInfos)
        {
            if (connectionInfos == null || !connectionInfos.Any())
                return;

            // foreach searches for found networks and merges them into existing network list.
            // The search results list only exists temporarily within this class.
            foreach (var connectionInfo in connectionInfos)
            {
                // Entries are unique by ProfileName and the first one wins: if adapter A reports
                // Home and adapter B reports Home and Dalo, the list holds A's Home and B's Dalo.
                if (_availableConnectionInfos.All(ci => ci.ProfileName != connectionInfo.ProfileName))
                {
                    // SSID was not existing in list.
                    _availableConnectionInfos.Add(connectionInfo);
                }
            }
        }

        public void ResolveWifiProblem()
        {
            _wifiProblemDetected = false;
        }

        #endregion

        #region private members

        private void StopDiscovering()
        {
            IsRunning = false;
        }

        public void Dispose()
        {
            // A second Dispose does nothing.
            if (IsDisposed)
                return;
            IsDisposed = true;
            StopDiscovering();
            this.NetworkListUpdated = null;
        }
        #endregion
    }
}
