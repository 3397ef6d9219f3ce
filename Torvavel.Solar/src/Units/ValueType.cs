/*
 * Byte codes: Mean and Integral are the bits 0x80 and 0x40, and Sum is 0.
 */
namespace Torvavel.Solar.Units
{
    public enum ValueType : byte
    {
        Mean = 0x80,
        Integral = 0x40,
        Sum = 0x00
    }
}
