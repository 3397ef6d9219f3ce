/*
 * Pairs a parsed header with the data bytes that follow it.
 */
namespace Torvavel.Solar.Firmware
{
    public class FirmwareBlock
    {
        public readonly byte[] Data;
        public readonly Header Header;

        public FirmwareBlock(Header header, byte[] data)
        {
            Header = header;
            Data = data;
        }

        /// <summary>
        /// The length includes the 40-byte header but not the trailing CRC. For example, 100 data
        /// bytes give 140.
        /// </summary>
        public uint Length { get { return (uint)(Header.Length + Data.Length); } }
    }
}
