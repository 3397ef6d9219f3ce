using Torvavel.Solar.Models;
using System.Net;

namespace Torvavel.SolarWeb.Live.SetupWizard.Model
{
    public class DaloBroadcastInfo
    {
        #region properties
        public readonly DaloId DaloId;
        public IPAddress IPAddress;
        public int? PrevPart;
        public int? CurrentPart;
        #endregion

        #region constructors
        public DaloBroadcastInfo(DaloId daloId, IPAddress ipAddress, int? currentPart)
        {
            DaloId = daloId;
            IPAddress = ipAddress;
            CurrentPart = currentPart;
        }
        #endregion

        #region member functions
        /// <summary>
        /// Updates this DaloBroadcastInfo with the values from the specified one
        /// </summary>
        public void Update(DaloBroadcastInfo daloBroadcastInfo)
        {
            this.IPAddress = daloBroadcastInfo.IPAddress;
            this.PrevPart = this.CurrentPart;
            this.CurrentPart = daloBroadcastInfo.CurrentPart;
        }

        public override string ToString()
        {
            return DaloId.ToString();
        }
        #endregion

        #region Dalo Part Switching

        /// <summary>
        /// not configured, yet!
        /// </summary>
        public bool IsConfigured
        {
            get
            {
                return (!CurrentPart.HasValue || CurrentPart.Value == 0);
            }
        }
        /// <summary>
        /// in config mode, reachable by ip
        /// </summary>
        public bool IsConfigMode
        {
            // INSTALL_PART_1 = access point mode, data manager is access point, installer connects to it
            // INSTALL_PART_2 = client mode, data manager connects to access point of installer
            get
            {
                return (this.CurrentPart.HasValue && this.CurrentPart.Value != 0);                       
            }
        }
        /// <summary>
        /// access point mode active (data manager is access point, installer connects to it)
        /// </summary>
        public bool IsAccesPointMode
        {
            get
            {
                return (this.CurrentPart.HasValue && this.CurrentPart.Value == 1);
            }
        }

        /// <summary>
        /// client mode active (data manager connects to access point of installer)
        /// </summary>
        public bool IsClientMode
        {
            get
            {
                return (this.CurrentPart.HasValue && this.CurrentPart.Value == 2);
            }
        }

        /// <summary>
        /// switched from access point mode to client mode
        /// </summary>
        public bool IsSwitchToClientMode
        {
            get
            {
                return (this.CurrentPart.HasValue && this.PrevPart.HasValue && this.PrevPart.Value == 1 && this.CurrentPart.Value == 2);
            }
        }

        /// <summary>
        /// completed
        /// </summary>
        public bool IsSwitchToComplete
        {
            get
            {
                return (this.CurrentPart.HasValue && this.PrevPart.HasValue && this.PrevPart.Value == 2 && this.CurrentPart.Value == 0);
            }
        }
        #endregion
    }
}
