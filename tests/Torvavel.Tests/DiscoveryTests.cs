/*
 * Drives discovery end to end on the loopback by sending JSON replies in datagrams to port 50050
 * and asserting on the events that SetupWizardData and DataManagerFinder raise. Timeouts on
 * blocking takes and sleeps bound how long each test waits for the asynchronous receive callbacks.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Torvavel.Solar.Models;
using Torvavel.SolarWeb.Live.SetupWizard;
using Torvavel.SolarWeb.Live.SetupWizard.Model;
using Xunit;

namespace Torvavel.Tests
{
    // These tests share the reply port 50050 and run one after another. A stopped finder's
    // pending receive still takes the next datagram, so each test ends by sending one more reply
    // that nothing may report.
    public class DiscoveryTests
    {
        /// <summary>
        /// Builds a reply carrying LoggerInfo.UniqueID and InstallWizard.CurrentPart, the fields
        /// that BroadcastHelper.ParseDaloInfo reads.
        /// </summary>
        private static string Reply(string id, int part)
        {
            return "{\"LoggerInfo\":{\"UniqueID\":\"" + id + "\",\"InstallWizard\":{\"CurrentPart\":" + part + "}}}";
        }

        /// <summary>
        /// The sender is bound to the given loopback address on a free port, so the finder sees
        /// that address as the reply's source.
        /// </summary>
        private static void Send(string from, string message)
        {
            using (var client = new UdpClient(new IPEndPoint(IPAddress.Parse(from), 0)))
            {
                var bytes = Encoding.UTF8.GetBytes(message);
                client.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, 50050));
            }
        }

        [Fact]
        public void SetupWizardDataReportsRepliesUntilDisposed()
        {
            var received = new BlockingCollection<DaloBroadcastReceivedEventArgs>();
            var data = new SetupWizardData();
            // With no WLAN interfaces, the collector is expected to list no adapters.
            Assert.Empty(data.NetworkInfoCollector.GetNetworkAdapterInfos());
            data.DaloBroadcastFinder.DaloBroadcastReceived += (sender, e) => received.Add(e);

            // The unreadable reply parses to null and raises no event, so the first event taken
            // must be the valid reply.
            Send("127.0.0.1", "garbage");
            Send("127.0.0.1", Reply("240.1", 1));
            DaloBroadcastReceivedEventArgs args;
            Assert.True(received.TryTake(out args, 5000));
            Assert.Equal(Reply("240.1", 1), args.Message);
            Assert.Equal(new DaloId("240.1"), args.DaloBroadcastInfo.DaloId);
            // The address comes from the datagram's sender, not from the JSON.
            Assert.Equal(IPAddress.Loopback, args.DaloBroadcastInfo.IPAddress);
            Assert.Equal(1, args.DaloBroadcastInfo.CurrentPart);

            data.Dispose();
            Send("127.0.0.1", Reply("240.2", 1));
            // The finder is disposed, so the pending receive drops this reply, and nothing may
            // arrive within 500 ms.
            Assert.False(received.TryTake(out args, 500));
        }

        [Fact]
        public void DataManagerFinderListsRepliesByDaloId()
        {
            var lists = new BlockingCollection<DataManager[]>();
            var finder = new DataManagerFinder(new NetworkInfoCollector());
            finder.DataManagerListUpdated += (sender, e) =>
            {
                // Copying under DataManagerFinder.LockObject keeps a snapshot, so later updates to
                // the live list don't change what is asserted.
                lock (DataManagerFinder.LockObject) lists.Add(e.DataManagers.ToArray());
            };
            finder.StartDiscovering();
            Assert.True(finder.IsRunning);

            // Without network adapters each pass reports the emptied list at once, then what
            // came in over the next 10 s.
            DataManager[] list;
            Assert.True(lists.TryTake(out list, 5000));
            Assert.Empty(list);
            Send("127.0.0.3", Reply("240.1", 1));
            Send("127.0.0.1", Reply("240.2", 0));
            Send("127.0.0.1", "garbage");
            // Replies are handled in parallel, so the later state comes once the first is in.
            Thread.Sleep(200);
            // A second reply from the same DaloId replaces the first one's data; it doesn't add an
            // entry. This is why the list holds two entries and CurrentPart is 2.
            Send("127.0.0.3", Reply("240.1", 2));
            // The 15 s wait covers the 10 s collection pass after the empty report.
            Assert.True(lists.TryTake(out list, 15000));
            finder.StopDiscovering();

            Assert.Equal(2, list.Length);
            var direct = list.Single(dm => dm.DaloId == new DaloId("240.1"));
            Assert.Equal("DataManager-240.1", direct.Name);
            Assert.Equal(IPAddress.Parse("127.0.0.3"), direct.IpAddress);
            Assert.True(direct.IsDirectlyConnected);
            Assert.False(direct.IsAccessPoint);
            Assert.Equal(2, direct.DaloBroadcastInfo.CurrentPart);
            var other = list.Single(dm => dm.DaloId == new DaloId("240.2"));
            Assert.Equal(IPAddress.Loopback, other.IpAddress);
            Assert.False(other.IsDirectlyConnected);
            Assert.True(other.IsConfigured);

            Send("127.0.0.1", Reply("240.3", 1));
            // The pause lets the stopped finder's pending receive take the trailing reply before
            // the next test binds to the port.
            Thread.Sleep(500);
        }

        [Fact]
        public void DataManagerFinderRestartedRunsOneLoop()
        {
            var reports = new BlockingCollection<int>();
            var finder = new DataManagerFinder(new NetworkInfoCollector());
            finder.DataManagerListUpdated += (sender, e) => reports.Add(0);
            finder.StartDiscovering();
            int report;
            // This first report is removed from the collection, so it is not among the 4 counted
            // later.
            Assert.True(reports.TryTake(out report, 5000));
            finder.StopDiscovering();
            // Restarting right after stopping, while the old loop is still waiting, must not leave
            // two loops reporting side by side.
            finder.StartDiscovering();

            // In 12 s the new loop reports at once and twice after 10 s, the old one once as it ends.
            Thread.Sleep(12000);
            finder.StopDiscovering();
            Assert.Equal(4, reports.Count);

            Send("127.0.0.1", Reply("240.3", 1));
            Thread.Sleep(500);
        }

        [Fact]
        public void DataManagerFinderWithoutCollectorDoesNotRun()
        {
            // A finder without a collector is expected to start without throwing and to stay not
            // running.
            var finder = new DataManagerFinder(null);
            finder.StartDiscovering();
            Assert.False(finder.IsRunning);
        }
    }
}
