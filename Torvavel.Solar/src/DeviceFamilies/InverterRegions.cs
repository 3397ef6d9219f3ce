/*
 * Region flags are single bits, so they combine: Eu | Asia is 6.
 */
using System;

namespace Torvavel.Solar.DeviceFamilies
{
    [Flags]
    public enum InverterRegions
    {
        Nafta = 1,
        Eu = 2,
        Asia = 4,
        Oceania = 8
    }
}
