namespace Torvavel.Solar.DeviceFamilies
{
    /// <summary>
    /// An inverter, with its entries of the inverter list and of the additional list.
    /// </summary>
    public class InverterDeviceInfo : DeviceInfo
    {
        public readonly InverterXmlListItem Inverter;
        public readonly InverterXmlListItemAdditional Additional;

        public InverterDeviceInfo(DeviceFamilyInfo deviceFamilyInfo, InverterXmlListItem inverter, InverterXmlListItemAdditional additional)
            : base(deviceFamilyInfo, inverter.ProductNameOfficial, inverter.DeviceType, LnSolarConstants.NtWechselrichter)
        {
            Inverter = inverter;
            Additional = additional;
        }
    }
}
