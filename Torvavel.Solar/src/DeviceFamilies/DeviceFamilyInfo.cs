/*
 * Pairs a device family's display name with its DeviceFamily value; each DeviceInfo holds one.
 */
namespace Torvavel.Solar.DeviceFamilies
{
    public class DeviceFamilyInfo
    {
        public readonly string Name;
        public readonly DeviceFamily DeviceFamily;

        public DeviceFamilyInfo(string name, DeviceFamily deviceFamily)
        {
            Name = name;
            DeviceFamily = deviceFamily;
        }
    }
}
