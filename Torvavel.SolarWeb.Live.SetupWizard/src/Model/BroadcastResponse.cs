/*
 * Plain data classes holding a broadcast reply: a logger's unique ID, its four-part software
 * version and the install wizard's current part.
 */
namespace Torvavel.SolarWeb.Live.SetupWizard.Model
{
    public class BroadcastResponse
    {
        public LoggerInfo LoggerInfo { get; set; }
    }
    
    public class LoggerInfo
    {
        public string UniqueID { get; set; }

        public SoftwareVersion SoftwareVersion { get; set; }

        public InstallWizard InstallWizard { get; set; }
    }

    public class SoftwareVersion
    {
        public int Major { get; set; }

        public int Minor { get; set; }

        public int Release { get; set; }

        public int Build { get; set; }
    }

    public class InstallWizard
    {
        /// <summary>
        /// The wizard part number as reported; no range is enforced here.
        /// </summary>
        public int CurrentPart { get; set; }
    }
}
