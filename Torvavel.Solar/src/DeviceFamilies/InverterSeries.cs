/*
 * Numbers the inverter series from 0, so a default value reads as Unknown.
 */
namespace Torvavel.Solar.DeviceFamilies
{
    public enum InverterSeries
    {
        Unknown = 0,
        Ig = 1,
        IgPlus = 2,
        Cerbo = 3,
        MeCerbo = 4,
        ReCerbo = 5,
        Standard = 6
    }
}
