/*
 * Listens, from its creation until Dispose, on the process's broadcast UDP client for data
 * managers' replies and raises DaloBroadcastReceived for each reply BroadcastHelper can read.
 * The receive callback re-arms itself, also after a socket error; once disposed, the pending
 * receive still takes the next datagram but drops it without raising the event or re-arming.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using log4net;
using Torvavel.SolarWeb.Live.SetupWizard.Helper;

namespace Torvavel.SolarWeb.Live.SetupWizard
{
    public class DaloBroadcastFinder : IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger("SetupWizard");

        private bool _isRunning;

        public event DaloBroadcastReceivedEventHandler DaloBroadcastReceived;

        public DaloBroadcastFinder()
        {
            _isRunning = true;
            var udpClient = BroadcastUdpClient.Instance.UdpClient;
            udpClient.BeginReceive(Received, udpClient);
        }

        private void Received(IAsyncResult ar)
        {
            try
            {
                if (!_isRunning) return;

                var udpClient = (UdpClient)ar.AsyncState;
                IPEndPoint sender = null;
                byte[] bytes;
                try { bytes = udpClient.EndReceive(ar, ref sender); }
                catch (SocketException) { udpClient.BeginReceive(Received, udpClient); throw; }
                udpClient.BeginReceive(Received, udpClient);

                var message = Encoding.UTF8.GetString(bytes);
                var daloBroadcastInfo = BroadcastHelper.ParseDaloInfo(message, sender.Address);
                var handler = DaloBroadcastReceived;
                if (daloBroadcastInfo != null && handler != null)
                    handler(this, new DaloBroadcastReceivedEventArgs { Message = message, DaloBroadcastInfo = daloBroadcastInfo });
            }
            catch (Exception exc)
            {
                Logger.Error("DaloBroadcastFinder - Received", exc);
            }
        }

        public void Dispose()
        {
            _isRunning = false;
            DaloBroadcastReceived = null;
        }
    }
}
