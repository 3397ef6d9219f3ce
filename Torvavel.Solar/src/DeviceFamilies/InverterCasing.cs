namespace Torvavel.Solar.DeviceFamilies
{
    public enum InverterCasing
    {
        // iG series
        IgWallSmall = 0,
        IgCentral = 1,
        IgWallSmallUSA = 2,
        IgWallLargeUSA = 3,

        // iG plus series
        IgPlusV1 = 4,
        IgPlusV2 = 5,
        IgPlusV3 = 6,
        IgPlusV1SunPower = 7,
        IgPlusV2SunPower = 8,
        IgPlusV3SunPower = 9,

        // IG N-Series
        IgN = 10,

        // Tl series (transformerless)
        Tl = 11,

        // Cl series (transformerless, central)
        Cl = 12,
        ClUSA = 13,

        Agilo = 14,
        Symo = 15,
        Galvo = 16,

        Unknown = 17
    }
}
