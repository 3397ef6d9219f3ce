/*
 * Stores the fields of a block header exactly as CerboFirmwareFileParser reads them, in read
 * order. Length is the header's size on disk: 2 + 2 + 4 + 4 + 5 + 2 + 2 + 1 + 1 + 1 + 4 + 4 + 4 +
 * 4 = 40 bytes. FirmwareBlock adds this length to its data length. AddressNextHeader equal to
 * 0xFFFFFFFF marks the last block.
 */
using System;

namespace Torvavel.Solar.Firmware
{
    public class Header
    {
        public const int Length = 40;

        public readonly BlockIdentification Identification;
        public readonly Version HeaderVersion;
        public readonly uint DataLength;
        public readonly Version DataVersion;
        public readonly DateTime BuildDate;
        public readonly ushort Range1;
        public readonly ushort Range2;
        public readonly byte UpdateGroup;
        public readonly byte SoftwareGroup;
        public readonly byte Reserved;
        public readonly uint CrcAes;
        public readonly uint AddressActualHeader;
        public readonly uint AddressNextHeader;
        public readonly uint CrcHeader;

        public Header(BlockIdentification identification, Version headerVersion, uint dataLength, Version dataVersion, DateTime buildDate, ushort range1, ushort range2, byte updateGroup, byte softwareGroup, byte reserved, uint crcAes, uint addressActualHeader, uint addressNextHeader, uint crcHeader)
        {
            Identification = identification;
            HeaderVersion = headerVersion;
            DataLength = dataLength;
            DataVersion = dataVersion;
            BuildDate = buildDate;
            Range1 = range1;
            Range2 = range2;
            UpdateGroup = updateGroup;
            SoftwareGroup = softwareGroup;
            Reserved = reserved;
            CrcAes = crcAes;
            AddressActualHeader = addressActualHeader;
            AddressNextHeader = addressNextHeader;
            CrcHeader = crcHeader;
        }
    }
}
