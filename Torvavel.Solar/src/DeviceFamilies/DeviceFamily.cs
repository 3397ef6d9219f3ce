/*
 * Gives each device family a fixed numeric code; the codes are sparse, so numbers in the gaps
 * match no member.
 */
namespace Torvavel.Solar.DeviceFamilies
{
    public enum DeviceFamily
    {
        Unknown = 0,
        BusMaster = 1,
        StringControl = 3,
        WindowsPc = 14,
        PcProgram = 16,
        PublicDisplay = 32,
        Sensorcard = 51,
        Interface = 61,
        RemoteControl = 62,
        Inverter = 96
    }
}
