/*
 * Discovers data logger units through a background loop that, on each pass, reads the network
 * adapters, records matching wireless access points, and sends a UDP discovery message to a fixed
 * logger address and to each adapter's local address. Replies arrive asynchronously on the same
 * UDP client through a receive callback that re-arms itself and merges each parsed reply into the
 * same list. Both sources key entries by DaloId under the static LockObject, so a unit seen both
 * ways becomes one entry, and whichever source wrote last sets its access-point flags.
 * StartDiscovering must run first because it sets the running flag, arms the first receive and
 * starts the loop. StopDiscovering only clears that flag, which both the loop and the callback
 * check; a restart before they see it keeps the pending receive and leaves only the newest loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Torvavel.SolarWeb.Live.SetupWizard.Helper;
using Torvavel.SolarWeb.Live.SetupWizard.Model;
using log4net;

namespace Torvavel.SolarWeb.Live.SetupWizard
{
    /// <summary>
    /// Class DataManagerFinder.
    /// </summary>
    public class DataManagerFinder
    {
        /// <summary>
        /// The logger
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger("SetupWizard");
        /// <summary>
        /// The broadcast timeout
        /// </summary>
        private const int BroadcastTimeout = 5000; // [ms]

        /// <summary>
        /// The network information collector
        /// </summary>
        private readonly NetworkInfoCollector _networkInfoCollector;

        /// <summary>
        /// The data managers
        /// </summary>
        private readonly IList<DataManager> _dataManagers;
        /// <summary>
        /// The lock object
        /// </summary>
        public static object LockObject = new object();

        /// <summary>
        /// The UDP client
        /// </summary>
        private UdpClient _udpClient;
        /// <summary>
        /// The receive ep
        /// </summary>
        private IPEndPoint _receiveEp = new IPEndPoint(IPAddress.Any, BroadcastUdpClient.ReplyPort);
        /// <summary>
        /// The _is running
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// The thread of the newest search loop; an older loop ends at its next check.
        /// </summary>
        private Thread _searchThread;
        /// <summary>
        /// Whether a receive is pending, so that a restart does not arm a second one.
        /// </summary>
        private bool _isReceiving;
        /// <summary>
        /// Gets a value indicating whether this instance is running.
        /// </summary>
        /// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
        }

        #region Event: DataManagerListUpdated
        /// <summary>
        /// Occurs when the data manager list has been updated.
        /// </summary>
        public event DataManagerListUpdatedEventHandler DataManagerListUpdated;
        /// <summary>
        /// Handles the <see cref="E:DataManagerListUpdated" /> event.
        /// </summary>
        /// <param name="dataManagers">The data managers.</param>
        private void OnDataManagerListUpdated(IList<DataManager> dataManagers)
        {
            // Handlers get the same list instance that the finder keeps filling, so its contents
            // can change after the event returns.
            if (this.DataManagerListUpdated != null) this.DataManagerListUpdated(this, new DataManagerListUpdatedEventArgs {  DataManagers = dataManagers });
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DataManagerFinder"/> class.
        /// </summary>
        /// <param name="networkInfoCollector">The network information collector.</param>
        public DataManagerFinder(NetworkInfoCollector networkInfoCollector)
        {
            // The list is created once and only cleared later, so every event carries this same
            // object.
            _dataManagers = new List<DataManager>();
            _networkInfoCollector = networkInfoCollector;
        }


        /// <summary>
        /// Starts the discovering.
        /// </summary>
        public void StartDiscovering()
        {
            // The list is cleared before the collector check, so a finder without a collector
            // still empties its list.
            lock (LockObject) _dataManagers.Clear();

            // Without a collector no flag is set, no receive is armed and no thread starts, so
            // IsRunning stays false.
            if (_networkInfoCollector == null) return;

            // The flag must be set before the receive and the thread start, because both check it
            // first and would return at once otherwise.
            _isRunning = true;

            _udpClient = BroadcastUdpClient.Instance.UdpClient;
            // The client is passed as the async state so that the callback can end and re-arm the
            // receive on that same client.
            lock (LockObject)
            {
                if (!_isReceiving) _udpClient.BeginReceive(BroadcastReceived, _udpClient);
                _isReceiving = true;
            }

            _searchThread = new Thread(StartDataManagerSearch);
            _searchThread.Start();
        }


        /// <summary>
        /// Stops the discovering.
        /// </summary>
        public void StopDiscovering()
        {
            // The loop sees this only at its next check, which comes after its current sleeps, up
            // to about 10 s later. The callback stops at the next datagram without re-arming.
            _isRunning = false;
        }

        /// <summary>
        /// Starts the search.
        /// </summary>
        private void StartDataManagerSearch()
        {
            // Each pass takes at least 5000 ms, and 10000 ms when no adapters are found.
            while (_isRunning && _searchThread == Thread.CurrentThread)
            {
                try
                {
                    var networkAdapterInfos = _networkInfoCollector.GetNetworkAdapterInfos();
                    // With no adapters the list is emptied and reported at once, and the empty
                    // list is reported again after the later sleep.
                    if (networkAdapterInfos == null || !networkAdapterInfos.Any())
                    {
                        lock (LockObject) _dataManagers.Clear();
                        OnDataManagerListUpdated(_dataManagers);

                        Thread.Sleep(BroadcastTimeout);
                    }

                    // This is re-checked rather than written as an else, so the earlier branch
                    // falls through to the common sleep and report.
                    if (networkAdapterInfos != null && networkAdapterInfos.Any())
                    {
                        // The fixed logger address always comes first and is flagged as having
                        // IPv4 properties.
                        var broadcastAdapterInfos = new List<BroadcastAdapterInfo>
                        {
                            new BroadcastAdapterInfo(DataManagerConstants.FixDataManagerIpAddress, "Fix DataManager IP Address", true)
                        };

                        foreach (var networkAdapterInfo in networkAdapterInfos)
                        {
                            var accessPoints = _networkInfoCollector.FindDataManagerCards(networkAdapterInfo, "DataManagerFinder");
                            // Access points from every adapter are merged before any broadcast is
                            // sent.
                            AddOrReplaceDataManagerAccessPoints(accessPoints);
                        }

                        foreach (var networkAdapterInfo in networkAdapterInfos)
                        {
                            // The message goes to the adapter's own local address. The IPv4 flag
                            // appears only in the failure log.
                            broadcastAdapterInfos.Add(new BroadcastAdapterInfo(networkAdapterInfo.LocalIPAddress, networkAdapterInfo.Name, networkAdapterInfo.IPv4InterfaceProperties != null));
                        }

                        // For example, two adapters give three entries and three sends, with the
                        // fixed address sent first.
                        if (broadcastAdapterInfos.Count > 1)
                        {
                            foreach (var broadcastAdapterInfo in broadcastAdapterInfos)
                            {
                                SendBroadcast(broadcastAdapterInfo);
                            }
                        }
                    }

                    // The wait gives replies time to reach BroadcastReceived before the list is
                    // reported.
                    Thread.Sleep(BroadcastTimeout);
                    OnDataManagerListUpdated(_dataManagers);
                }
                catch (Exception exc)
                {
                    // The error is logged, and the loop continues with its next pass while the
                    // flag stays set.
                    Logger.Error("DataManagerFinder - StartDataManagerSearch", exc);
                }
            }
        }

        /// <summary>
        /// Sends the broadcast.
        /// </summary>
        /// <param name="broadcastAdapterInfo">The broadcast adapter information.</param>
        private void SendBroadcast(BroadcastAdapterInfo broadcastAdapterInfo)
        {
            try
            {
                // Sending stops partway through a pass once StopDiscovering has cleared the flag.
                if (!IsRunning) return;
                var broadcastEp = new IPEndPoint(broadcastAdapterInfo.IPAddress, 50049);
                // A failure for one address is only logged as a warning, so the remaining
                // addresses are still sent to.
                _udpClient.Send(BroadcastConstants.DiscoverMessage, BroadcastConstants.DiscoverMessage.Length, broadcastEp);
            }
            catch (Exception exc)
            {
                Logger.Warn(string.Format("DataManagerFinder - SendBroadcast [IPAddress: {0}; AdapterName: {1}; HasIPv4Properties: {2}]",
                    broadcastAdapterInfo.IPAddress, broadcastAdapterInfo.AdapterName, broadcastAdapterInfo.HasIPv4Properties), exc);
            }
        }

        /// <summary>
        /// Handles the <see cref="E:Received" /> event.
        /// </summary>
        /// <param name="ar">The ar.</param>
        private void BroadcastReceived(IAsyncResult ar)
        {
            try
            {
                // Once stopped, the callback returns without EndReceive or re-arming, which ends
                // the receive chain.
                lock (LockObject)
                {
                    if (!_isRunning) { _isReceiving = false; return; }
                }

                var socket = (UdpClient)ar.AsyncState;
                // EndReceive writes the sender's endpoint into the _receiveEp field, replacing it
                // on every datagram, so its address is read before the next receive is armed.
                byte[] deviceBytes;
                try { deviceBytes = socket.EndReceive(ar, ref _receiveEp); }
                catch (SocketException) { socket.BeginReceive(BroadcastReceived, socket); throw; }
                var senderIpAddress = _receiveEp != null ? _receiveEp.Address : null;


                // The receive is re-armed before parsing, so a failure below does not stop the
                // next datagram. A socket error from EndReceive, such as a port-unreachable reply
                // to an earlier send, re-arms it too before it is logged.
                socket.BeginReceive(BroadcastReceived, socket);

                // broadcast reply, looking for a dalo device
                var deviceReplyString = Encoding.UTF8.GetString(deviceBytes);

                Logger.InfoFormat("DataManagerFinder - BroadcastReceived [IPAddress: {0}; Message: {1}]",
                        senderIpAddress != null ? senderIpAddress.ToString() : "NULL", deviceReplyString);

                // A null result is ignored and leaves the list unchanged.
                var daloBroadcastInfo = BroadcastHelper.ParseDaloInfo(deviceReplyString, senderIpAddress);
                if (daloBroadcastInfo != null)
                {
                    AddOrReplaceDaloBroadcastInfo(daloBroadcastInfo);
                   
                }
            }
            catch (Exception exc)
            {
                // A disposed client is logged as a warning and every other exception as an error.
                if (exc is ObjectDisposedException) Logger.Warn("DaloBroadcastFinder - Received", exc);
                else Logger.Error("DaloBroadcastFinder - Received", exc);
                Console.Out.WriteLine(exc);
            }
        }

        /// <summary>
        /// Adds the or replace data manager access points.
        /// </summary>
        /// <param name="connectionInfos">The connection infos.</param>
        private void AddOrReplaceDataManagerAccessPoints(IList<ConnectionInfo> connectionInfos)
        {
            // Null or empty input changes nothing, and entries from earlier scans are never
            // removed here.
            if (connectionInfos == null || !connectionInfos.Any()) return;

            DataManager dm;
            foreach (var connectionInfo in connectionInfos)
            {
                // Only profile names recognized as data manager SSIDs are used, and all others are
                // skipped.
                if (!DataManagerConstants.IsDataManagerSsid(connectionInfo.ProfileName)) continue;

                var daloId = DataManagerConstants.GetDaloIdFromProfileName(connectionInfo.ProfileName);

                lock (LockObject)
                {
                    // The lock is taken per connection info, and the lookup by DaloId is shared
                    // with broadcast replies.
                    dm = _dataManagers.FirstOrDefault(dm1 => dm1.DaloId == daloId);
                    if (dm == null)
                    {
                        // A unit first found as an access point is marked as not directly
                        // connected.
                        _dataManagers.Add(new DataManager
                        {
                            LastUpdate = DateTime.UtcNow,
                            DaloId = daloId,
                            Name = connectionInfo.ProfileName,
                            IsAccessPoint = true,
                            IsDirectlyConnected = false,
                            IpAddress = connectionInfo.IPAddress,
                            ConnectionInfo = connectionInfo
                        });
                    }
                    else
                    {
                        // An existing entry, even one created from a broadcast, is switched to
                        // access point, and its DaloBroadcastInfo is kept.
                        dm.LastUpdate = DateTime.UtcNow;
                        dm.Name = connectionInfo.ProfileName;
                        dm.IsAccessPoint = true;
                        dm.IsDirectlyConnected = false;
                        dm.IpAddress = connectionInfo.IPAddress;
                        dm.ConnectionInfo = connectionInfo;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the or replace dalo broadcast information.
        /// </summary>
        /// <param name="daloBroadcastInfo">The dalo broadcast information.</param>
        private void AddOrReplaceDaloBroadcastInfo(DaloBroadcastInfo daloBroadcastInfo)
        {
            // A null reply is ignored.
            if (daloBroadcastInfo == null) return;

            DataManager dm;
            lock (LockObject)
            {
                // The same DaloId key as for access points merges both sources into one entry.
                dm = _dataManagers.FirstOrDefault(dm1 => dm1.DaloId == daloBroadcastInfo.DaloId);
                if (dm == null)
                {
                    // IsDirectlyConnected is true only when the reply came from the fixed logger
                    // address, compared by value through Equals.
                    _dataManagers.Add(new DataManager
                    {
                        LastUpdate = DateTime.UtcNow,
                        DaloId = daloBroadcastInfo.DaloId,
                        Name = DataManagerConstants.GetDataManagerName(daloBroadcastInfo.DaloId),
                        IsAccessPoint = false,
                        IsDirectlyConnected = daloBroadcastInfo.IPAddress.Equals(DataManagerConstants.FixDataManagerIpAddress),
                        IpAddress = daloBroadcastInfo.IPAddress,
                        DaloBroadcastInfo = daloBroadcastInfo
                    });
                }
                else
                {
                    dm.LastUpdate = DateTime.UtcNow;
                    // The name is rebuilt from DaloId, replacing any SSID profile name, while the
                    // ConnectionInfo from an access point scan is kept.
                    dm.Name = DataManagerConstants.GetDataManagerName(daloBroadcastInfo.DaloId);
                    dm.IsAccessPoint = false;
                    dm.IsDirectlyConnected = daloBroadcastInfo.IPAddress.Equals(DataManagerConstants.FixDataManagerIpAddress);
                    dm.IpAddress = daloBroadcastInfo.IPAddress;
                    dm.DaloBroadcastInfo = daloBroadcastInfo;
                }
            }
        }
    }
}
