/*
 * Drives a WLAN adapter toward a chosen network profile and tracks the resulting connection state.
 * Connect records the target and a connecting state. If the adapter is already on that profile, it
 * reports completion at once; otherwise it installs the profile and asks the adapter to connect,
 * and completion is normally reported later by the address-change handler. That handler,
 * subscribed to system network address changes in the constructor, re-reads the adapter's
 * connection and compares it with the stored target and state. Both paths share _currentConnection
 * and _currentConnectionState, and listeners learn of changes only through
 * ConnectionStatusUpdated.
 */
using System;
using System.ComponentModel;
using log4net;
using System.Net.NetworkInformation;
using Torvavel.SolarWeb.Live.SetupWizard.Helper;
using Torvavel.SolarWeb.Live.SetupWizard.Model;

namespace Torvavel.SolarWeb.Live.SetupWizard
{
    public class NetworkConnectionManager : IDisposable
    {
        #region readonly members
        private static readonly ILog Logger = LogManager.GetLogger("SetupWizard");

        private readonly NetworkInfoCollector _networkInfoCollector;
        /// <summary>
        /// Target set by Connect, then replaced by the collector's fresh ConnectionInfo once the
        /// adapter is on that profile; while null, address changes are ignored.
        /// </summary>
        private ConnectionInfo _currentConnection;
        /// <summary>
        /// The handler raises an event only when the state it derives differs from this one.
        /// </summary>
        private ConnectionState _currentConnectionState;

        /// <summary>
        /// Handles changes of Network Interfaces to ensure the current connection is back to its original currentState.
        /// </summary>
        private readonly NetworkAddressChangedEventHandler _networkAddressChangedEventHandler;
        #endregion
        
        #region public events and event methods
        public event ConnectionStatusUpdateHandler ConnectionStatusUpdated;

        private void OnConnectionStatusUpdated(ConnectionStatusUpdateEventArgs e)
        {
            if (ConnectionStatusUpdated != null)
            {
                ConnectionStatusUpdated(this, e);
            }
        }

        private void OnConnectionStatusUpdated(ConnectionState connectionState, ConnectionInfo connectionInfo)
        {
            OnConnectionStatusUpdated(new ConnectionStatusUpdateEventArgs()
            {
                ConnectionState = connectionState,
                Message = string.Empty,
                ConnectionInfo = connectionInfo
            });
        }
        #endregion

        #region public methods
        public NetworkConnectionManager(NetworkInfoCollector networkInfoCollector)
        {
            _networkInfoCollector = networkInfoCollector;
            // The delegate is kept in a field so Dispose can remove the same instance from the
            // static NetworkChange event.
            _networkAddressChangedEventHandler = NetworkChangeOnNetworkAddressChanged;
            NetworkChange.NetworkAddressChanged += _networkAddressChangedEventHandler;                   
        }

        private void NetworkChangeOnNetworkAddressChanged(object sender, EventArgs eventArgs)
        {
            Logger.Debug("networkInfoCollector - NetworkChangeOnNetworkAddressChanged started");

            // Nothing has been requested through Connect yet, so there is no profile to compare
            // with.
            if (_currentConnection == null)
                return;

            var connectionState = ConnectionState.Undefined;
            try
            {
                // Reads what the target's adapter is on now; the profile name match below decides
                // whether the target was reached.
                var resultingConnection = _networkInfoCollector.GetCurrentConnection(
                                                _currentConnection.NetworkAdapterInfo,                    
                                                "networkInfoCollector.NetworkChangeOnNetworkAddressChanged");

                if (resultingConnection != null && resultingConnection.ProfileName == _currentConnection.ProfileName)
                    // State: connected to correct profilename / SSID
                {
                    // A new IP while already completed on the same profile keeps the stored state
                    // and raises IpAddressChanged instead, so the next call compares against the
                    // new address.
                    if ((_currentConnectionState == ConnectionState.ConnectingLocalNetworkCompleted ||
                        _currentConnectionState == ConnectionState.ConnectingDataManagerCompleted)
                        &&
                        !resultingConnection.IPAddress.Equals(_currentConnection.IPAddress)
                        )
                    {
                        // ip address changed, need different broadcast address - will be handled in "higher layers" (setupwizard)

                        _currentConnection = resultingConnection;
                        OnConnectionStatusUpdated(ConnectionState.IpAddressChanged, _currentConnection);

                        return;   // ip address of connected profile changed! could happen on reconnect
                    }

                    // The state comes from the freshly read connection. For example, after Connect
                    // set ConnectingDataManager, a matching data manager connection yields
                    // ConnectingDataManagerCompleted and one event, while a later identical
                    // address change derives the same state and raises nothing.
                    _currentConnection = resultingConnection;
                    // netconnectionmanager requested connection "state" is given by whether a DaloId could be determined
                    connectionState = _currentConnection.IsDataManagerCard ?
                                        ConnectionState.ConnectingDataManagerCompleted :
                                        ConnectionState.ConnectingLocalNetworkCompleted;
                }
                else
                {
                    // State: not connected or invalid SSID? 
                    // disconnected?
                    if (_currentConnectionState == ConnectionState.ConnectingDataManagerCompleted)
                    {
                        // Only a completed data manager connection becomes a disconnect. Losing a
                        // local network, or a mismatch while still connecting, leaves Undefined,
                        // so no event follows.
                        connectionState = ConnectionState.DisconnectingDataManagerCompleted;
                    }
                }

                Logger.DebugFormat("networkInfoCollector - NetworkChangeOnNetworkAddressChanged: CurrentConnection {0} [curr {1} => new {2}]",
                    _currentConnection != null ? _currentConnection.ProfileName : "NULL",
                    _currentConnectionState,
                    connectionState);

                // state has been updated? then write back...
                if (connectionState != ConnectionState.Undefined &&
                    connectionState != _currentConnectionState)
                {               
                    _currentConnectionState = connectionState;
                    OnConnectionStatusUpdated(connectionState, _currentConnection);
                }
            }
            catch (Win32Exception ex)
            {
                // Win32 errors from the WLAN query end this call quietly with the state unchanged;
                // other exceptions are not caught here.
                Logger.DebugFormat("networkInfoCollector - NetworkChangeOnNetworkAddressChanged ignored {0}", ex);
                return;
            }
            Logger.Debug("networkInfoCollector - NetworkChangeOnNetworkAddressChanged finished");
        }

        public void Connect(ConnectionInfo connectionInfo)
        {
            Logger.DebugFormat("NetworkConnectionManager - Connect [ConnectionInfo {0}] started",
                connectionInfo !=null ? connectionInfo.ToString() : "NULL");

            // A null target is ignored without touching the stored connection or state.
            if (connectionInfo == null)
                return;

            _currentConnection = connectionInfo;

            if (_currentConnection.NetworkAdapterInfo == null)
                throw new Exception("Ohhhh god! SHOULD NOT happen! No NetworkAdapter assigned, is not implemented by now!!!");

            try
            {
                // Stored without raising an event; listeners first hear of this attempt when it
                // completes.
                _currentConnectionState = _currentConnection.IsDataManagerCard
                    ? ConnectionState.ConnectingDataManager
                    : ConnectionState.ConnectingLocalNetwork;

                var resultingConnection = _networkInfoCollector.GetCurrentConnection(
                                                                    _currentConnection.NetworkAdapterInfo, 
                                                                    "NetworkConnectionManager.Connect");                

                // Already on the requested profile: completion is reported at once and no WLAN
                // profile or connect call is made.
                if (resultingConnection != null && resultingConnection.ProfileName == _currentConnection.ProfileName)
                {
                    _currentConnectionState = _currentConnection.IsDataManagerCard
                        ? ConnectionState.ConnectingDataManagerCompleted
                        : ConnectionState.ConnectingLocalNetworkCompleted;
                    _currentConnection = resultingConnection;
                    OnConnectionStatusUpdated(_currentConnectionState, _currentConnection);
                    return;
                }

                // if we connecting to a data manager card we need to provide its profileXml!
                if (_currentConnection.IsDataManagerCard)
                {
                    // Data manager profiles are generated from the profile name and its hex form;
                    // a local network's ProfileXml is sent as it came in.
                    var hexProfileName = NetworkHelper.ConvertToHex(_currentConnection.ProfileName);                    
                    _currentConnection.ProfileXml = DataManagerConstants.GetProfileXml(_currentConnection.ProfileName, hexProfileName, false);
                }

                // for local network we assume it's profile exists! otherwise the user should connect to it via windows (and we detect these changes in NetworkChangeOnNetworkAddressChanged)
                Logger.DebugFormat("   Connecting to {0} [Wifi adapter: {1}]",
                    _currentConnection.ProfileName,
                    _currentConnection.NetworkAdapterInfo);
                _currentConnection.NetworkAdapterInfo.WlanInterface.SetProfile(
                    _currentConnection.ProfileFlags, _currentConnection.ProfileXml, true);

                // Returns once the request is made; success shows up later as an address change
                // that the handler matches against the stored target.
                _currentConnection.NetworkAdapterInfo.WlanInterface.Connect(NativeWifi.Wlan.WlanConnectionMode.Profile,
                                                        _currentConnection.Dot11BssType, _currentConnection.ProfileName);
            }
            catch (Exception ex)
            {
                  Logger.Error("NetworkConnectionManager - Connect", ex);
                  // Logged and rethrown; the connecting state set above stays in place.
                  throw;
            }
            finally
            {
                Logger.Debug("NetworkConnectionManager - Connect finished");
            }
        }     

        public void Disconnect()
        {
            Logger.Debug("networkInfoCollector - Disconnect started");
            try
            {
                // The stored target and state are kept, so the following address change can report
                // DisconnectingDataManagerCompleted for a data manager.
                if (_currentConnection != null &&
                    _currentConnection.NetworkAdapterInfo != null &&
                    _currentConnection.NetworkAdapterInfo.WlanInterface != null)
                {
                    _currentConnection.NetworkAdapterInfo.WlanInterface.Disconnect();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("networkInfoCollector - Disconnect", ex);
                throw;
            }
            Logger.Debug("networkInfoCollector - Disconnect finished");
        }

        public void Dispose()
        {
            NetworkChange.NetworkAddressChanged -= _networkAddressChangedEventHandler;
            // Drops every subscriber so no further status updates reach them.
            this.ConnectionStatusUpdated = null;
        }

        #endregion
    }
}
