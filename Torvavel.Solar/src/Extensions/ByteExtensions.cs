using System;

namespace Torvavel.Solar.Extensions
{
    public static class ByteExtensions
    {
        /// <summary>
        /// Masks the high nibble in a byte byte using an AND operation and {11110000}
        /// </summary>
        /// <param name="b"></param>
        public static byte MaskHighNibble(this byte b)
        {
            return (byte)(b & 0xF0);
        }

        /// <summary>
        /// Masks the low nibble in a byte byte using an AND operation and {00001111}
        /// </summary>
        /// <param name="b"></param>
        public static byte MaskLowNibble(this byte b)
        {
            return (byte)(b & 0x0F);
        }

        public static bool IsBitSet(this byte b, byte index)
        {
            switch (index)
            {
                case 0:
                    return (b & 0x01) == 1;
                case 1:
                    return (b & 0x02) == 2;
                case 2:
                    return (b & 0x04) == 4;
                case 3:
                    return (b & 0x08) == 8;
                case 4:
                    return (b & 0x10) == 16;
                case 5:
                    return (b & 0x20) == 32;
                case 6:
                    return (b & 0x40) == 64;
                case 7:
                    return (b & 0x80) == 128;
                default:
                    throw new ArgumentOutOfRangeException("index");
            }
        }

    }
}
