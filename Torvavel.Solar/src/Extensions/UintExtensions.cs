/*
 * Tests single bits of an unsigned integer.
 */
namespace Torvavel.Solar.Extensions
{
    public static class UintExtensions
    {
        public static bool IsBitSet(this uint u, byte index)
        {
            // Index 0 is the least significant bit. For example, with u = 5 (binary 101), index 2
            // gives true and index 1 gives false.
            return (((u >> index) & 0x1) == 0x1);
        }
    }
}
