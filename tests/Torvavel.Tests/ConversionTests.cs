/*
 * Checks the byte-level helpers: CRC-8 overloads, the endian byte converter, bit-field masks and
 * the binary stream reader. Each test feeds known bytes and asserts the values traced from them.
 */
using System;
using System.IO;
using System.Linq;
using Torvavel.Algorithms.Crc;
using Torvavel.Conversion;
using Torvavel.Extensions;
using Torvavel.IO;
using Xunit;

namespace Torvavel.Tests
{
    public class ConversionTests
    {
        [Fact]
        public void Crc8InstanceAndStaticOverloadsAgree()
        {
            // The expected byte is taken as given. The test that follows checks that every
            // overload agrees with the instance form.
            Assert.Equal(0x69, Crc8.GetCrc(new byte[] { 0x01 }));

            var data = new byte[] { 0x10, 0x01, 0x02, 0x03 };
            var crc = new Crc8();
            crc.Add(0xFF);
            // Clear must undo the earlier Add(0xFF), otherwise the instance's result would not
            // match the static overloads.
            crc.Clear();
            crc.AddRange(data);
            Assert.Equal(crc.Crc, Crc8.GetCrc(data));
            Assert.Equal(crc.Crc, Crc8.GetCrc(data.AsEnumerable()));
            // The two-argument overload takes a count from the start, so both calls cover bytes
            // 0x10 and 0x01.
            Assert.Equal(Crc8.GetCrc(data, 2), Crc8.GetCrc(data, 0, 2));
            // This traces the table form from a start value of 0: byte 0x02 gives Crc8Table[0x02],
            // and XOR with 0x03 indexes the table again. Offset 2 and count 2 therefore cover
            // {0x02, 0x03}.
            Assert.Equal(Crc8.Crc8Table[Crc8.Crc8Table[0x02] ^ 0x03], Crc8.GetCrc(data, 2, 2));
            // Swapping the two bytes changes the result, so byte order matters.
            Assert.NotEqual(Crc8.GetCrc(new byte[] { 0x03, 0x02 }), Crc8.GetCrc(data, 2, 2));
            // An empty input leaves the start value, 0.
            Assert.Equal(0, Crc8.GetCrc(Enumerable.Empty<byte>()));
        }

        [Fact]
        public void EndianBitConverterReadsBothByteOrders()
        {
            var bytes = new byte[] { 0x01, 0x02, 0x03, 0x04 };
            // Big-endian reads 01 02 as 0x0102, and little-endian reads the same bytes as 0x0201.
            Assert.Equal(0x0102, EndianBitConverter.ToUInt16(bytes, 0, Endian.Big));
            Assert.Equal(0x0201, EndianBitConverter.ToUInt16(bytes, 0, Endian.Little));
            // FF FE big-endian is 0xFFFE, which is -2 as a signed 16-bit value.
            Assert.Equal(-2, EndianBitConverter.ToInt16(new byte[] { 0xFF, 0xFE }, 0, Endian.Big));
            Assert.Equal(0x01020304u, EndianBitConverter.ToUInt32(bytes, 0, Endian.Big));
            Assert.Equal(0x04030201, EndianBitConverter.ToInt32(bytes, 0, Endian.Little));
            Assert.Equal(0x010203u, EndianBitConverter.ToUint24(bytes, 0, Endian.Big));
            // The three bytes from offset 1 are 02 03 04; little-endian puts 04 highest, giving
            // 0x040302.
            Assert.Equal(0x040302u, EndianBitConverter.ToUint24(bytes, 1, Endian.Little));
            // On a little-endian host, reversing BitConverter's bytes gives the big-endian form of
            // 1.5.
            Assert.Equal(1.5, EndianBitConverter.ToDouble(BitConverter.GetBytes(1.5).Reverse().ToArray(), 0, Endian.Big));
            // Only three bytes remain from offset 1, which is too few for a 32-bit read.
            Assert.Throws<ArgumentException>(() => EndianBitConverter.ToUInt32(bytes, 1, Endian.Big));
        }

        [Fact]
        public void EndianBitConverterBitFieldsAndBytes()
        {
            // Bits 4 to 11 of 0xABCD are shifted down: 0xABCD >> 4 = 0xABC, which masks to 0xBC.
            Assert.Equal(0xBCu, EndianBitConverter.GetBits(0xABCD, 4, 11));
            // Bits 4 to 7 are cleared (0xFF0F) and 0x3 << 4 = 0x30 is merged in, giving 0xFF3F.
            Assert.Equal(0xFF3Fu, 0xFFFFu.SetBits(0x3, 4, 7));
            Assert.Equal(0xFFFFu, 0xFFFFu.SetBits(0x1F, 4, 7));
            // Both ends are inclusive, so bits 4 to 7 give 0xF0, and 0 to 31 gives all 32 bits.
            Assert.Equal(0xF0u, EndianBitConverter.Mask(4, 7));
            Assert.Equal(0xFFFFFFFFu, EndianBitConverter.Mask(0, 31));
            Assert.Throws<ArgumentOutOfRangeException>(() => EndianBitConverter.Mask(-1, 3));
            Assert.Throws<ArgumentOutOfRangeException>(() => EndianBitConverter.Mask(0, 32));
            Assert.Throws<ArgumentException>(() => EndianBitConverter.Mask(5, 4));
            Assert.True(EndianBitConverter.IsBitSet(0x8, 3));
            Assert.Equal(0x9, 0x1.SetBit(3));

            Assert.Equal(new byte[] { 1, 2, 3, 4 }, EndianBitConverter.GetBytes(0x01020304, Endian.Big));
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, EndianBitConverter.GetBytes(0x01020304u, Endian.Little));
            Assert.Equal(new byte[] { 1, 2 }, EndianBitConverter.GetBytes((ushort)0x0102, Endian.Big));
            // The string is written as a length byte followed by its ASCII bytes: "AB" becomes 2,
            // 0x41, 0x42.
            Assert.Equal(new byte[] { 2, 0x41, 0x42 }, EndianBitConverter.GetBytes("AB"));
        }

        [Fact]
        public void BitExtensionsReadClearAndSetRanges()
        {
            // GetInt shifts the field down (0xA), while GetBits keeps it in place (0xA0).
            Assert.Equal(0xA, 0xAB.GetInt(4, 7));
            Assert.Equal(0xA0, 0xAB.GetBits(4, 7));
            Assert.Equal(0x0F, 0xFF.ClearBits(4, 7));
            // SetBits with no value sets every bit of the range: 0x01 | 0xF0 = 0xF1.
            Assert.Equal(0xF1, 0x01.SetBits(4, 7));
            // With all 32 bits set, the int mask reads as -1.
            Assert.Equal(-1, BitExtensions.Mask(0, 31));
            Assert.Throws<ArgumentOutOfRangeException>(() => BitExtensions.Mask(32, 32));
            Assert.Throws<ArgumentOutOfRangeException>(() => BitExtensions.Mask(0, -1));
            Assert.Throws<ArgumentException>(() => 1.GetInt(7, 4));
        }

        [Fact]
        public void BinaryStreamReaderReadsBothByteOrders()
        {
            // The 24 bytes cover one read of each width, 1+2+3+4+4+2+8, so the readers end at
            // exactly zero available bytes.
            var bytes = new byte[] { 0xFF, 0x01, 0x02, 0x01, 0x02, 0x03, 0x01, 0x02, 0x03, 0x04, 0xFF, 0xFF, 0xFF, 0xFE, 0xFF, 0xFE, 1, 2, 3, 4, 5, 6, 7, 8 };
            using (var little = new BinaryStreamReader(new MemoryStream(bytes)))
            {
                Assert.Equal(24, little.AvailableBytes);
                Assert.Equal(0xFF, little.ReadByte());
                Assert.Equal(0x0201, little.ReadUInt16());
                Assert.Equal(0x030201u, little.ReadUInt24());
                Assert.Equal(0x04030201u, little.ReadUInt32());
                // FF FF FF FE little-endian is 0xFEFFFFFF, which is -16777217 as a signed value.
                Assert.Equal(-16777217, little.ReadInt32(Endian.Little));
                // FF FE little-endian is 0xFEFF, which is -257 as a signed value.
                Assert.Equal(-257, little.ReadInt16());
                Assert.Equal(0x0807060504030201ul, little.ReadUInt64());
                Assert.Equal(0, little.AvailableBytes);
            }
            using (var big = new BinaryStreamReader(new MemoryStream(bytes)))
            {
                Assert.Equal(new byte[] { 0xFF }, big.ReadBytes(1));
                Assert.Equal(0x0102, big.ReadUInt16(Endian.Big));
                Assert.Equal(0x010203u, big.ReadUInt24(Endian.Big));
                Assert.Equal(0x01020304u, big.ReadUInt32(Endian.Big));
                // Read big-endian, the same FF FF FF FE and FF FE both give -2.
                Assert.Equal(-2, big.ReadInt32(Endian.Big));
                Assert.Equal(-2, big.ReadInt16(Endian.Big));
                Assert.Equal(0x0102030405060708ul, big.ReadUInt64(Endian.Big));
            }
        }

        [Fact]
        public void BinaryStreamReaderThrowsOnShortStream()
        {
            using (var reader = new BinaryStreamReader(new MemoryStream(new byte[] { 1, 2, 3 })))
            {
                // The three-byte stream is too short for four bytes. The following ReadByte also
                // throwing shows that no byte remains readable after the failed read.
                Assert.Throws<EndOfStreamException>(() => reader.ReadUInt32(Endian.Big));
                Assert.Throws<EndOfStreamException>(() => reader.ReadByte());
            }
        }
    }
}
