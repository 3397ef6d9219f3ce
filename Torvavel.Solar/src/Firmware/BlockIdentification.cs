/*
 * Names firmware block kinds with ushort codes 1 to 8, so a default of 0 matches no member.
 */
namespace Torvavel.Solar.Firmware
{
    public enum BlockIdentification : ushort
    {
        Bootloader = 1,
        Cerbo = 2,
        CerboBackup = 3,
        PsSw1 = 4,
        CocoBundle = 5,
        FileHeader = 6,
        TastenController = 7,
        PsSw2 = 8
    }
}
