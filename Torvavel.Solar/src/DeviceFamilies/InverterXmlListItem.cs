/*
 * Holds one inverter's row of the inverter list with settable properties for a reader to fill.
 * InverterDeviceInfo passes its ProductNameOfficial and DeviceType to DeviceInfo.
 */
namespace Torvavel.Solar.DeviceFamilies
{
    /// <summary>
    /// One inverter of CommonLNDefinitions/LND/InverterList.xml.
    /// </summary>
    public class InverterXmlListItem
    {
        /// <summary>
        /// One shared instance with every property at its default, so a change to it reaches every
        /// holder.
        /// </summary>
        public static readonly InverterXmlListItem Empty = new InverterXmlListItem();

        public string InverterFamily { get; set; }
        public byte DeviceType { get; set; }
        public string ProductNameOfficial { get; set; }
        public string ProductNameInternal { get; set; }
        public uint NominalPowerAc { get; set; }
        public uint NominalPowerDc { get; set; }
        public uint PhaseCountAc { get; set; }
        public uint PowerStageCount { get; set; }
        public InverterRegions Regions { get; set; }
        public string Comments { get; set; }
        public bool ProductionStatus { get; set; }
    }
}
