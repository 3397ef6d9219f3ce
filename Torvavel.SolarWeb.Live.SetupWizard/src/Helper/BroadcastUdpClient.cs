using System.Net;
using System.Net.Sockets;

namespace Torvavel.SolarWeb.Live.SetupWizard.Helper
{
    /// <summary>
    /// The one UDP client of the process: it sends the discovery requests and receives the data
    /// managers' replies on port 50050.
    /// </summary>
    public class BroadcastUdpClient
    {
        public const int ReplyPort = 50050;

        public static readonly BroadcastUdpClient Instance = new BroadcastUdpClient();

        public UdpClient UdpClient { get; private set; }

        private BroadcastUdpClient()
        {
            UdpClient = new UdpClient(new IPEndPoint(IPAddress.Any, ReplyPort)) { EnableBroadcast = true };
        }
    }
}
