/*
 * Holds what the wizard knows about one discovered logger: its id, name, how it reaches the
 * network, its address, the time of its last update and any access-point or broadcast data.
 * Equality and hashing rest on DaloId alone, so two instances with the same id count as the same
 * device even if every other property differs. IsConfigured is derived from the stored broadcast
 * data and stays false until a broadcast has been recorded.
 */
using Torvavel.Solar.Models;
using System;
using System.Linq;
using System.Net;

namespace Torvavel.SolarWeb.Live.SetupWizard.Model
{
    /// <summary>
    /// Represents a Dalo device.
    /// </summary>
    public class DataManager
    {
        /// <summary>
        /// Id of the Dalo.
        /// </summary>
        public DaloId DaloId { get; set; }

        /// <summary>
        /// Name of the Dalo device.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// True in case the Dalo has its own access point.
        /// </summary>
        public bool IsAccessPoint { get; set; }

        /// <summary>
        /// True in case the Dalo is directly (wired) connected to the network.
        /// </summary>
        public bool IsDirectlyConnected { get; set; }

        /// <summary>
        /// If <see cref="IsDirectlyConnected"/> is <c>True</c> the IP address of the Dalo
        /// can be set here. Otherwise if the device has sent a broadcast the IP address can also be
        /// optained from the <see cref="NetworkAdapterInfo"/>.
        /// </summary>
        public IPAddress IpAddress { get; set; }

        /// <summary>
        /// The timestamp of the last update received from the Dalo device.
        /// </summary>
        public DateTime LastUpdate { get; set; }

        /// <summary>
        /// If the Dalo has an own access point the information what access it has can
        /// be found here. 
        /// </summary>
        public ConnectionInfo ConnectionInfo { get; set; }

        /// <summary>
        /// When the Dalo device is discovered it sends a broadcast containing its IP address
        /// and port number. This information is stored here.
        /// </summary>
        public DaloBroadcastInfo DaloBroadcastInfo { get; set; }

        /// <summary>
        /// True in case we know for sure that the Dalo is in a configured state. This is the
        /// case when we receive a DHCP broadcast from it.
        /// </summary>
        public bool IsConfigured
        {
            // Returns false while no broadcast has been stored; otherwise it takes the broadcast's
            // own flag.
            get { return DaloBroadcastInfo != null && DaloBroadcastInfo.IsConfigured; }
        }

        #region Equality members
        /// <summary>
        /// Only DaloId is compared, through object.Equals, which also treats two null ids as equal.
        /// </summary>
        protected bool Equals(DataManager other)
        {
            return object.Equals(DaloId, other.DaloId);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means a subclass instance never equals a plain DataManager with
            // the same id, which keeps Equals symmetric.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((DataManager) obj);
        }

        public override int GetHashCode()
        {
            // A null DaloId hashes to 0, matching Equals treating two null ids as equal. The hash
            // follows DaloId, so the id must not change while the instance is a key in a hashed
            // collection.
            return DaloId != null ? DaloId.GetHashCode() : 0;
        }
        #endregion

        public override string ToString()
        {
            // ConnectionInfo, DaloBroadcastInfo and IsDirectlyConnected are left out of the text,
            // and a null IpAddress prints as empty.
            return string.Format("DaloId: {0}, Name: {1}, IsAccessPoint: {2}, IpAddress: {3}, LastUpdate: {4}",
                                 DaloId, Name, IsAccessPoint, IpAddress, LastUpdate);
        }
    }
}
