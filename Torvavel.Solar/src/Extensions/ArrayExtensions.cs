/*
 * Helpers for byte arrays: zero padding to a fixed length at either end, a reversed copy, hex
 * text, and removal of zero bytes from the end.
 */
using System.Linq;
using Torvavel.Extensions;

namespace Torvavel.Solar.Extensions
{
    using Conversion;

    public static class ArrayExtensions
    {
        /// <summary>
        /// Pads with zero bytes, appending them for Little and prepending them for Big, so 01 02
        /// extended to 4 gives 01 02 00 00 or 00 00 01 02; a byteCount below the current length
        /// gives a negative size and throws OverflowException.
        /// </summary>
        public static byte[] ExtendTo(this byte[] bytes, int byteCount, Endian endian = Endian.Little)
        {
            if (bytes.Length == byteCount)
                return bytes;

            var ext = new byte[byteCount - bytes.Length];

            if (endian == Endian.Little)
                return bytes.Concat(ext).ToArray();
            return ext.Concat(bytes).ToArray();
        }

        public static byte[] Reverse(this byte[] bytes)
        {
            // Cloning first leaves the caller's array unchanged.
            var reversed = (byte[])bytes.Clone();
            System.Array.Reverse(reversed);
            return reversed;
        }

        public static string ToByteArrayString(this byte[] bytes, string separator = " ")
        {
            return string.Join(separator, bytes.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// Drops at most one byte, the last, and only when it is 0x00; an empty array throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static byte[] RemoveFirstPaddingByte(this byte[] bytes)
        {
            var byteList = bytes.ToList();
            int lastIndex = byteList.Count - 1;

            if (byteList[lastIndex] == 0x00)
                byteList.RemoveAt(lastIndex);

            return byteList.ToArray();
        }

        /// <summary>
        /// Reverses the bytes, removes leading zeros at most once per byte, then reverses back: 05
        /// 00 00 becomes 05, and an all-zero or empty array comes out empty.
        /// </summary>
        public static byte[] RemoveRearPaddingBytes(this byte[] bytes)
        {
            var byteList = bytes.Reverse().ToList();
            foreach (var _ in bytes)
            {
                if (byteList.First() == 0x00)
                    byteList.Remove(byteList.First());
                else
                    break;
            }

            return byteList.ToArray().Reverse().ToArray();
        }
    }
}
