/*
 * Reads, clears and sets inclusive bit ranges of an int, all built on Mask, which validates the
 * bounds and produces the range's mask.
 */
using System;

namespace Torvavel.Extensions
{
    public static class BitExtensions
    {
        public static int GetBits(this int value, int lower, int upper)
        {
            return value & Mask(lower, upper);
        }

        public static int GetInt(this int value, int lower, int upper)
        {
            // For value 0xAB with lower 4 and upper 7, GetBits gives 0xA0 and the shift gives 0xA.
            return value.GetBits(lower, upper) >> lower;
        }

        public static int ClearBits(this int value, int lower, int upper)
        {
            return value & ~Mask(lower, upper);
        }

        public static int SetBits(this int value, int lower, int upper)
        {
            return value | Mask(lower, upper);
        }

        public static int Mask(int lower, int upper)
        {
            if (lower < 0 || lower > 31) throw new ArgumentOutOfRangeException("lower", "lower should be in range [0..31]");
            if (upper < 0 || upper > 31) throw new ArgumentOutOfRangeException("upper", "upper should be in range [0..31]");
            if (lower > upper) throw new ArgumentException("upper must be greater then lower.");

            // length counts both ends: lower 4 and upper 7 give length 4, ones 0xF and mask 0xF0.
            var length = upper - lower + 1;
            unchecked
            {
                var ones = (int)((1L << length) - 1);
                var mask = ones << lower;
                return mask;
            }
        }
    }
}
