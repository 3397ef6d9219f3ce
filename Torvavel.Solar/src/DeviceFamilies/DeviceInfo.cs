namespace Torvavel.Solar.DeviceFamilies
{
    /// <summary>
    /// What is known of a LocalNet device: its family, product name, device type and the node
    /// types its family uses.
    /// </summary>
    public class DeviceInfo
    {
        public readonly DeviceFamilyInfo DeviceFamilyInfo;
        public readonly string ProductName;
        public readonly byte DeviceType;
        public readonly byte[] NodeTypes;

        public DeviceInfo(DeviceFamilyInfo deviceFamilyInfo, string productName, byte deviceType, byte[] nodeTypes)
        {
            DeviceFamilyInfo = deviceFamilyInfo;
            ProductName = productName;
            DeviceType = deviceType;
            NodeTypes = nodeTypes;
        }
    }
}
