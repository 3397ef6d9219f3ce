using System.Linq;

namespace Torvavel.Solar.DeviceFamilies
{
    /// <summary>
    /// LocalNet node types by device family. No node type belongs to two families. Sensor cards are one
    /// run of consecutive node types, and so are inverters with island inverters right after them; each
    /// run is numbered from its first node type, so every inverter has an address of its own.
    /// </summary>
    public static class LnSolarConstants
    {
        public static readonly byte[] NtBusmaster = { 1 };
        public static readonly byte[] NtStrangkontrolle = { 3 };
        public static readonly byte[] NtWinpcPrg = { 14 };
        public static readonly byte[] NtWindowsPc = { 16 };
        public static readonly byte[] NtWindowsPc2 = { 17 };
        public static readonly byte[] NtGroszanzeigen = { 32, 33, 34, 35 };
        public static readonly byte[] NtSensorkarten = Run(51, 10);
        public static readonly byte[] NtInterface = { 61 };
        public static readonly byte[] NtFernsteuerung = { 62 };
        public static readonly byte[] NtInselwechselrichter = Run(196, 10);
        public static readonly byte[] NtWechselrichter = Run(96, 100);

        private static byte[] Run(int first, int count)
        {
            return Enumerable.Range(first, count).Select(nt => (byte)nt).ToArray();
        }
    }
}
