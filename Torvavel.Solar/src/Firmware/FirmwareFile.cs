/*
 * Keeps the parsed blocks alongside the complete raw image, offering lookup of a block by position
 * and copies of raw byte ranges.
 */
using System.Linq;

namespace Torvavel.Solar.Firmware
{
    public class FirmwareFile
    {
        private readonly byte[] _raw;
        public const int CrcLength = 4;
        private readonly FirmwareBlock[] _firmwareBlocks;

        public FirmwareFile(FirmwareBlock[] firmwareBlocks, byte[] raw)
        {
            _firmwareBlocks = firmwareBlocks;
            _raw = raw;
        }

        public int BlocksCount
        {
            get { return _firmwareBlocks.Length; }
        }

        public byte[] GetRawBytes(int startIdx, int count)
        {
            // Skip and Take clamp to the array, so a range running past the end returns fewer
            // bytes, or none, instead of throwing.
            return _raw.Skip(startIdx).Take(count).ToArray();
        }

        public FirmwareBlock FindFirmwareBlock(int index)
        {
            // An index past the last block returns null rather than throwing.
            return index < _firmwareBlocks.Length ? _firmwareBlocks[index] : null;
        }
    }
}
