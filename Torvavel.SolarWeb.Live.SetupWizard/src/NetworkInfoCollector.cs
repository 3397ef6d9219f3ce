/*
 * Reports network adapters, scans for visible networks and counts active connections by delegating
 * to NetworkHelper. The constructor tries once to create a WlanClient and keeps it for adapter
 * lookups. Every scan goes through FindAvailableNetworks, and the finders only filter its result:
 * the connected network, data manager cards, or all other networks. Each finder appends its own
 * name to the caller string before passing it on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using log4net;
using Torvavel.SolarWeb.Live.SetupWizard.Helper;
using Torvavel.SolarWeb.Live.SetupWizard.Model;
using NativeWifi;

namespace Torvavel.SolarWeb.Live.SetupWizard
{
    public class NetworkInfoCollector
    {
        private static readonly ILog Logger = LogManager.GetLogger("SetupWizard");

        /// <summary>
        /// Null when creating the native client threw; it is passed to NetworkHelper unchanged.
        /// </summary>
        private readonly WlanClient _wlanClient;

        public NetworkInfoCollector()
        {
            // Any exception is swallowed so construction never fails; later adapter lookups then
            // receive a null client.
            try
            {
                _wlanClient = new WlanClient();
            }
            catch (Exception)
            {
                _wlanClient = null;
            }
        }

        /// <summary>
        ///     Collected Network Infos
        /// </summary>
        public IList<NetworkAdapterInfo> GetNetworkAdapterInfos()
        {
            Logger.Info("NetworkInfoCollector - GetNetworkAdapterInfos started");

            // Starts empty so the catch can return it: a failure yields an empty list rather than
            // null.
            IList<NetworkAdapterInfo> networkAdapterInfos = new List<NetworkAdapterInfo>();

            try
            {
                networkAdapterInfos = NetworkHelper.GetNetworkAdapterInfos(_wlanClient);

                return networkAdapterInfos;
            }
            catch (Exception ex)
            {
                Logger.Error("NetworkInfoCollector - GetNetworkAdapterInfos", ex);
                return networkAdapterInfos;
            }
            finally
            {
                Logger.Info("NetworkInfoCollector - GetNetworkAdapterInfos finished");
            }
        }

        public ConnectionInfo GetCurrentConnection(NetworkAdapterInfo networkAdapterInfo, string caller)
        {
            // First connected network in scan order, or null when none is connected.
            return FindAvailableNetworks(networkAdapterInfo, $"{caller} => NetworkInfoCollector.GetCurrentConnection")
                .FirstOrDefault(n => n.IsConnected);
        }

        /// <summary>
        ///     Search for Datamanager Cards
        /// 
        /// Params:  
        ///     NetworkAdapterInfo: Network adapter that should be used 
        /// 
        /// Returns:
        ///     ConnectionInfo: Returns all available datamanager cards 
        /// </summary>
        internal IList<ConnectionInfo> FindDataManagerCards(NetworkAdapterInfo networkAdapterInfo, string caller)
        {
            return FindAvailableNetworks(networkAdapterInfo, $"{caller} => NetworkInfoCollector.FindDataManagerCards")
                .Where(n => n.IsDataManagerCard)
                .ToList();
        }

        /// <summary>
        ///     Search for available Home networks, networks that are no datamanager cards
        /// 
        /// Params:  
        ///     NetworkAdapterInfo: Network adapter that should be used 
        /// 
        /// Returns:
        ///     IList<ConnectionInfo>
        /// </summary>
        internal IList<ConnectionInfo> FindAvailableHomeNetworks(NetworkAdapterInfo networkAdapterInfo, string caller)
        {
            // The filter is the exact complement of FindDataManagerCards, though each call runs
            // its own scan.
            return FindAvailableNetworks(networkAdapterInfo, $"{caller} => NetworkInfoCollector.FindAvailableHomeNetworks")
                .Where(n => n.IsDataManagerCard == false)
                .ToList();
        }

        /// <summary>
        ///     Search for all available networks
        /// 
        /// Params:  
        ///     NetworkAdapterInfo: Network adapter that should be used 
        /// 
        /// Returns:
        ///     IList<ConnectionInfo>
        /// </summary>
        internal IList<ConnectionInfo> FindAllAvailableNetworks(NetworkAdapterInfo networkAdapterInfo, string caller)
        {
            // Unlike the other finders, this passes caller unchanged and applies no filter.
            return FindAvailableNetworks(networkAdapterInfo, caller).ToList();
        }

        /// <summary>
        ///     Search for available networks 
        /// </summary>
        /// <returns>IEnumerable<ConnectionInfo></returns>
        private IEnumerable<ConnectionInfo> FindAvailableNetworks(NetworkAdapterInfo networkAdapterInfo, string caller)
        {
            // Returns NetworkHelper's sequence as is; the callers materialize it with ToList or
            // FirstOrDefault.
            return NetworkHelper.GetAvailableNetworks(networkAdapterInfo, caller);
        }

        public int CountActiveNetworkConnections()
        {
            var activeInterfaces = NetworkHelper.GetActiveNetworkInterfaces().ToList();

            // A single active interface counts only if the internet is reachable, so it gives 1 or
            // 0; any other count, such as 0 or 2, is returned without an internet check.
            if (activeInterfaces.Count == 1)
            {
                return NetworkHelper.IsInternetConnectionAvailable() ? 1 : 0;
            }

            return activeInterfaces.Count;
        }
    }
}
