/*
 * Converts between numbers and byte sequences in a chosen byte order, and reads or writes bit
 * fields in unsigned integers. Reads copy the needed bytes out of the caller's array through the
 * private GetBytes, which reverses them only when the requested order differs from the host's.
 * BitConverter then decodes them at index 0, while the public GetBytes overloads go the other way
 * and produce lazily evaluated sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Torvavel.Conversion
{
    public static class EndianBitConverter
    {
        public static ushort ToUInt16(byte[] bytes, int index, Endian endian)
        {
            // Copies two bytes starting at index, so the caller's array is never reordered; a
            // range past the array end throws.
            return BitConverter.ToUInt16(GetBytes(bytes, index, 2, endian), 0);
        }

        public static short ToInt16(byte[] bytes, int index, Endian endian)
        {
            return BitConverter.ToInt16(GetBytes(bytes, index, 2, endian), 0);
        }

        public static uint ToUInt32(byte[] bytes, int index, Endian endian)
        {
            return BitConverter.ToUInt32(GetBytes(bytes, index, 4, endian), 0);
        }

        public static uint ToUint24(byte[] bytes, int index, Endian endian)
        {
            var newBytes = new byte[4];
            // The extra zero byte becomes the most significant one: big-endian 01 02 03 becomes 00
            // 01 02 03, i.e. 0x010203, and little-endian 01 02 03 becomes 01 02 03 00, i.e.
            // 0x030201.
            var offset = endian == Endian.Big ? 1 : 0;
            Buffer.BlockCopy(bytes, index, newBytes, offset, 3);
            return ToUInt32(newBytes, 0, endian);
        }

        public static int ToInt32(byte[] bytes, int index, Endian endian)
        {
            return BitConverter.ToInt32(GetBytes(bytes, index, 4, endian), 0);
        }

        public static double ToDouble(byte[] bytes, int i, Endian endian)
        {
            return BitConverter.ToDouble(GetBytes(bytes, i, 8, endian), 0);
        }

        public static uint GetBits(uint value, int from, int to)
        {

            // For value 0xABCD with from 4 and to 11 the mask is 0xFF0, leaving 0xBC0, which is
            // shifted down to 0xBC.
            return (value & Mask(from, to)) >> from;
        }

        public static bool IsBitSet(uint value, int bit)
        {
            return (value & (1 << bit)) != 0;
        }

        public static IEnumerable<byte> GetBytes(int value, Endian endian)
        {
            var bytes = BitConverter.GetBytes(value).AsEnumerable();
            // Treats BitConverter's output as little-endian, returning it as is for Little and
            // reversed for Big; the reversal is deferred until enumeration.
            return endian == Endian.Little ? bytes : bytes.Reverse();
        }

        public static IEnumerable<byte> GetBytes(uint value, Endian endian)
        {
            var bytes = BitConverter.GetBytes(value).AsEnumerable();
            return endian == Endian.Little ? bytes : bytes.Reverse();
        }

        public static IEnumerable<byte> GetBytes(ushort value, Endian endian)
        {
            var bytes = BitConverter.GetBytes(value).AsEnumerable();
            return endian == Endian.Little ? bytes : bytes.Reverse();
        }

        public static IEnumerable<byte> GetBytes(short value, Endian endian)
        {
            var bytes = BitConverter.GetBytes(value).AsEnumerable();
            return endian == Endian.Little ? bytes : bytes.Reverse();
        }

        public static IEnumerable<byte> GetBytes(float value, Endian endian)
        {
            var bytes = BitConverter.GetBytes(value).AsEnumerable();
            return endian == Endian.Little ? bytes : bytes.Reverse();
        }

        public static IEnumerable<byte> GetBytes(double value, Endian endian)
        {
            var bytes = BitConverter.GetBytes(value).AsEnumerable();
            return endian == Endian.Little ? bytes : bytes.Reverse();
            
        }

        public static IEnumerable<byte> GetBytes(string text)
        {
            var textBytes = Encoding.ASCII.GetBytes(text);
            // Length-prefixed ASCII: "AB" gives 02 41 42. The prefix is a single byte, so it can
            // only represent lengths up to 255, and characters outside ASCII are encoded as '?'.
            return new byte[] { (byte)textBytes.Length }.Concat(textBytes);
        }

        public static int SetBit(this int value, int bit)
        {
            return value | (1 << bit);
        }

        public static uint SetBits(this uint value, uint bitsValue, int from, int to)
        {
            var mask = Mask(from, to);
            // Clears the field, then places bitsValue in it; masking after the shift drops bits
            // that don't fit. With value 0xFFFF, from 4 and to 7, bitsValue 0x3 gives 0xFF3F and
            // 0x1F gives 0xFFFF.
            return (value & ~mask) | ((bitsValue << from) & mask);
        }

        public static uint Mask(int lower, int upper)
        {
            // Same bounds rules as the int Mask in BitExtensions; both bounds are inclusive.
            if (lower < 0 || lower > 31) throw new ArgumentOutOfRangeException("lower", "lower should be in range [0..31]");
            if (upper < 0 || upper > 31) throw new ArgumentOutOfRangeException("upper", "upper should be in range [0..31]");
            if (lower > upper) throw new ArgumentException("upper must be greater then lower.");

            var length = upper - lower + 1;
            unchecked
            {
                var ones = (uint)((1L << length) - 1);
                var mask = ones << lower;
                return mask;
            }
        }

        private static byte[] GetBytes(byte[] bytes, int index, int count, Endian endian)
        {
            var newBytes = new byte[count];
            Buffer.BlockCopy(bytes, index, newBytes, 0, count);

            // Reverses only when the requested order and the host order differ, so on a
            // little-endian host a Little request copies the bytes unchanged.
            if ((endian == Endian.Little && !BitConverter.IsLittleEndian) ||
                (endian == Endian.Big && BitConverter.IsLittleEndian))
            {
                newBytes = newBytes.Reverse().ToArray();
            }

            return newBytes;
        }
    }
}
