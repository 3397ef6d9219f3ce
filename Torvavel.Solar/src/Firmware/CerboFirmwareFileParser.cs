/*
 * Reads a firmware image made of chained blocks, each laid out as a 40-byte big-endian header, its
 * data bytes and a 4-byte trailing CRC. Both Parse overloads loop over the blocks until a header's
 * next-header address is 0xFFFFFFFF, then wrap the blocks together with the full raw bytes in a
 * FirmwareFile. IsHeaderValid parses only the first header and reports whether it could be read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torvavel.Conversion;
using Torvavel.IO;

namespace Torvavel.Solar.Firmware
{
    public static class CerboFirmwareFileParser
    {
        public static FirmwareFile Parse(string fileName)
        {
            var blocks = new List<FirmwareBlock>();

            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            using (var reader = new BinaryStreamReader(fs))
            {
                uint nextHeaderAddress;
                // Each following header is read from the current stream position, directly after
                // the previous block's CRC, rather than by seeking to AddressNextHeader; that
                // address is used only as the end marker.
                do
                {
                    var header = ParseHeader(reader);
                    nextHeaderAddress = header.AddressNextHeader;

                    // The file length bounds the declared data length, so a corrupt header fails
                    // with FirmwareParseException instead of requesting an oversized buffer.
                    var data = reader.ReadBytes(GetDataLength(header, fs.Length));
                    var crcAes = reader.ReadUInt32(Endian.Big);
                    var block = new FirmwareBlock(header, data);
                    blocks.Add(block);
                } while (nextHeaderAddress != 0xFFFFFFFF);
            }

            // The file is read again as a whole so that FirmwareFile can hand out raw byte ranges.
            return new FirmwareFile(blocks.ToArray(), File.ReadAllBytes(fileName));
        }

        /// <summary>
        /// Does the same as the file overload, but reads from an in-memory copy and reuses the
        /// given array as the raw bytes.
        /// </summary>
        public static FirmwareFile Parse(byte[] bytes)
        {
            var blocks = new List<FirmwareBlock>();

            using (var ms = new MemoryStream(bytes))
            using (var reader = new BinaryStreamReader(ms))
            {
                uint nextHeaderAddress;
                do
                {
                    var header = ParseHeader(reader);
                    nextHeaderAddress = header.AddressNextHeader;

                    var data = reader.ReadBytes(GetDataLength(header, bytes.Length));
                    var crcAes = reader.ReadUInt32(Endian.Big);
                    var block = new FirmwareBlock(header, data);
                    blocks.Add(block);
                } while (nextHeaderAddress != 0xFFFFFFFF);
            }

            return new FirmwareFile(blocks.ToArray(), bytes);
        }

        private static int GetDataLength(Header header, long totalLength)
        {
            // Capping at int.MaxValue keeps the cast below in range. For example, a 1000-byte
            // image whose header claims 2000 data bytes throws here.
            if (header.DataLength > Math.Min(totalLength, int.MaxValue))
            {
                throw new FirmwareParseException("Block data length exceeds firmware size");
            }

            return (int)header.DataLength;
        }

        private static Header ParseHeader(BinaryStreamReader reader)
        {
            // The field order below must match the 40-byte layout: 2 bytes identification, 2
            // header version, 4 data length, 4 data version, 5 build date, 2 plus 2 ranges, 3
            // single-byte groups and reserved byte, then four 4-byte words.
            var id = ParseHeaderIdentification(reader.ReadUInt16(Endian.Big));
            var headerVersion = new Version(reader.ReadByte(), reader.ReadByte());
            var dataLength = reader.ReadUInt32(Endian.Big);
            var dataVersion = ParseVersion(reader);
            var buildDate = ParseDateTime(reader);
            var range1 = reader.ReadUInt16(Endian.Big);
            var range2 = reader.ReadUInt16(Endian.Big);
            var updateGroup = reader.ReadByte();
            var softwareGroup = reader.ReadByte();
            var reserved = reader.ReadByte();
            var crcAes = reader.ReadUInt32(Endian.Big);
            var addressActualHeader = reader.ReadUInt32(Endian.Big);
            var addressNextHeader = reader.ReadUInt32(Endian.Big);
            var crcHeader = reader.ReadUInt32(Endian.Big);

            return new Header(id, headerVersion, dataLength, dataVersion, buildDate, range1, range2, updateGroup, softwareGroup, reserved, crcAes, addressActualHeader, addressNextHeader, crcHeader);
        }

        private static BlockIdentification ParseHeaderIdentification(ushort blockId)
        {
            // An identification value not declared in BlockIdentification stops parsing with
            // FirmwareParseException.
            if (!Enum.IsDefined(typeof(BlockIdentification), blockId))
            {
                throw new FirmwareParseException("Unknown Block Identification");
            }

            return (BlockIdentification)blockId;
        }

        private static Version ParseVersion(BinaryStreamReader reader)
        {
            // The bytes are stored least significant first. For example, the bytes 01 02 03 04
            // yield version 4.3.2.1.
            var revision = reader.ReadByte();
            var subSubMinor = reader.ReadByte();
            var subMinor = reader.ReadByte();
            var major = reader.ReadByte();


            return new Version(major, subMinor, subSubMinor, revision);
        }

        private static DateTime ParseDateTime(BinaryStreamReader reader)
        {
            var year = reader.ReadByte();
            var month = reader.ReadByte();
            var day = reader.ReadByte();
            var hour = reader.ReadByte();
            var minute = reader.ReadByte();

            // The year is stored as an offset from 2000, so 0 through 255 maps to 2000 through
            // 2255. A zero month or day is replaced by 1, while other out-of-range values make the
            // DateTime constructor throw ArgumentOutOfRangeException.
            return new DateTime(year + 2000, month == 0 ? 1 : month, day == 0 ? 1 : day, hour, minute, 0);
        }

        public static bool IsHeaderValid(byte[] firmwareBytes)
        {
            // Any exception raised while reading the header, such as an unknown identification or
            // an impossible build date, is turned into false.
            try
            {
                using (var ms = new MemoryStream(firmwareBytes))
                using (var reader = new BinaryStreamReader(ms))
                {
                    ParseHeader(reader);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
