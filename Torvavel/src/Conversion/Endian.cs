namespace Torvavel.Conversion
{
    /// <summary>
    /// The endianness of the file data.
    /// </summary>
    public enum Endian
    {
        /// <summary>
        /// The most significant byte value in a word is at the lowest memory address for a word. The 'big' goes at the front of the queue.
        /// </summary>
        Big = 1,

        /// <summary>
        /// The least significant byte value in the word is at the lowest memory address for a word. The 'little end' goes at the front of the queue.
        /// </summary>
        Little = 2
    }
}
