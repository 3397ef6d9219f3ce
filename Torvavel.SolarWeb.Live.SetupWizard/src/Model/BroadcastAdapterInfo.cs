using System.Net;

namespace Torvavel.SolarWeb.Live.SetupWizard.Model
{
    /// <summary>
    /// An address that the discovery request is sent to, with the adapter it belongs to.
    /// </summary>
    public class BroadcastAdapterInfo
    {
        public BroadcastAdapterInfo(IPAddress ipAddress, string adapterName, bool hasIPv4Properties)
        {
            IPAddress = ipAddress;
            AdapterName = adapterName;
            HasIPv4Properties = hasIPv4Properties;
        }

        public IPAddress IPAddress { get; private set; }

        public string AdapterName { get; private set; }

        public bool HasIPv4Properties { get; private set; }
    }
}
