/*
 * Holds the extra data for one inverter device type, such as casing, MPP range, open-circuit
 * voltage, series and OEM. InverterDeviceInfo keeps it beside the main list entry.
 */
namespace Torvavel.Solar.DeviceFamilies
{
    /// <summary>
    /// The data of InverterListAdditional.xml for one inverter device type.
    /// </summary>
    public class InverterXmlListItemAdditional
    {
        /// <summary>
        /// A single shared instance with every property at its default.
        /// </summary>
        public static readonly InverterXmlListItemAdditional Empty = new InverterXmlListItemAdditional();

        public byte DeviceType { get; set; }
        public InverterCasing Casing { get; set; }
        public uint MppMin { get; set; }
        public uint MppMax { get; set; }
        public uint OpenCircuitVoltage { get; set; }
        public InverterSeries Series { get; set; }
        public string Oem { get; set; }
    }
}
