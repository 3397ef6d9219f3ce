/*
 * Adds to DeviceInfo the count of strings the device watches; the other four arguments pass
 * unchanged to the base constructor.
 */
namespace Torvavel.Solar.DeviceFamilies
{
    public class StringControlDeviceInfo : DeviceInfo
    {
        public readonly uint Strings;

        public StringControlDeviceInfo(DeviceFamilyInfo deviceFamilyInfo, string productName, byte deviceType, byte[] nodeTypes, uint strings)
            : base(deviceFamilyInfo, productName, deviceType, nodeTypes)
        {
            Strings = strings;
        }
    }
}
