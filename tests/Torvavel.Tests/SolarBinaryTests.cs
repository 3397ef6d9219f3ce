/*
 * Tests for the byte-level helpers used by the solar protocol code. They cover byte array padding
 * and formatting, nibble and bit checks, unsigned BigInteger conversion in both byte orders, and
 * primality and random primes. They also cover Diffie–Hellman key agreement and parsing of
 * firmware images. A helper assembles firmware blocks byte by byte, and the same two-block image
 * is parsed from memory and from a temp file, then corrupted to provoke parse errors.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using Torvavel.Conversion;
using Torvavel.Solar.Algorithms;
using Torvavel.Solar.Extensions;
using Torvavel.Solar.Firmware;
using Torvavel.Solar.Security;
using Xunit;

namespace Torvavel.Tests
{
    public class SolarBinaryTests
    {
        [Fact]
        public void ByteArrayExtensions()
        {
            // Little-endian is the default, so padding zeros go after the bytes; big-endian puts
            // them in front.
            Assert.Equal(new byte[] { 1, 2, 0, 0 }, new byte[] { 1, 2 }.ExtendTo(4));
            Assert.Equal(new byte[] { 0, 0, 1, 2 }, new byte[] { 1, 2 }.ExtendTo(4, Endian.Big));
            // Bytes print as two uppercase hex digits each, joined by a space unless another
            // separator is given.
            Assert.Equal("0A FF", new byte[] { 0x0A, 0xFF }.ToByteArrayString());
            Assert.Equal("0A-FF", new byte[] { 0x0A, 0xFF }.ToByteArrayString("-"));
            // Only one trailing zero byte is dropped, and a leading zero is kept.
            Assert.Equal(new byte[] { 0, 2 }, new byte[] { 0, 2, 0 }.RemoveFirstPaddingByte());
            Assert.Equal(new byte[] { 0, 2 }, new byte[] { 0, 2 }.RemoveFirstPaddingByte());
            Assert.Equal(new byte[] { 0, 2 }, new byte[] { 0, 2, 0, 0 }.RemoveRearPaddingBytes());
            // All trailing zeros go, so an all-zero array ends up empty.
            Assert.Empty(new byte[] { 0, 0 }.RemoveRearPaddingBytes());
        }

        [Fact]
        public void NibblesAndBits()
        {
            Assert.Equal(0xA0, ((byte)0xAB).MaskHighNibble());
            Assert.Equal(0x0B, ((byte)0xAB).MaskLowNibble());
            Assert.True(((byte)0x80).IsBitSet(7));
            Assert.False(((byte)0x80).IsBitSet(6));
            // A byte has bits 0 to 7. Bit 8 is out of range for a byte but valid for the uint
            // overload.
            Assert.Throws<ArgumentOutOfRangeException>(() => ((byte)0xFF).IsBitSet(8));
            Assert.True(0x100u.IsBitSet(8));
        }

        [Fact]
        public void UnsignedBigIntegerRoundTrip()
        {
            Assert.Equal(1, new byte[] { 0x01 }.AsUnsignedBigInteger());
            // Bytes are read as unsigned, so 0xFF is 255, not −1.
            Assert.Equal(255, new byte[] { 0xFF }.AsUnsignedBigInteger());
            Assert.Equal(0x0201, new byte[] { 0x01, 0x02 }.AsUnsignedBigInteger(Endian.Little));
            Assert.Equal(0x0102, new byte[] { 0x01, 0x02 }.AsUnsignedBigInteger(Endian.Big));

            var value = new BigInteger(0x8001);
            // 0x8001 has its top bit set, yet no extra sign byte is appended: two bytes, not
            // three.
            Assert.Equal(new byte[] { 0x01, 0x80 }, value.AsByteArray());
            Assert.Equal(new byte[] { 0x80, 0x01 }, value.AsByteArray(Endian.Big));
            // The length overload pads to a fixed width, at the end for little-endian and at the
            // front for big-endian.
            Assert.Equal(new byte[] { 0x01, 0x80, 0, 0 }, value.AsByteArray(4));
            Assert.Equal(new byte[] { 0, 0, 0x80, 0x01 }, value.AsByteArray(4, Endian.Big));
            Assert.Equal(value, value.AsByteArray(4, Endian.Big).AsUnsignedBigInteger(Endian.Big));
            Assert.Equal(value, value.AsByteArray().AsUnsignedBigInteger());
        }

        [Fact]
        public void PrimesAreFound()
        {
            // Both small primes and a prime above 100000 are checked.
            foreach (var prime in new[] { 2, 3, 5, 97, 7919, 104729 })
                Assert.True(new BigInteger(prime).IsPrime(5), prime.ToString());
            // composites whose only strong liars are 1 and n - 1
            foreach (var composite in new[] { 0, 1, 4, 9, 15, 21, 100 })
                Assert.False(new BigInteger(composite).IsPrime(5), composite.ToString());
            // A negative number is rejected rather than reported as not prime.
            Assert.Throws<ArgumentException>(() => new BigInteger(-7).IsPrime());

            for (var i = 0; i < 5; i++)
            {
                var prime = PrimeGenerator.GetRandomPrime(2);
                // Every result is expected to fit in 16 bits and to be at least 2.
                Assert.InRange(prime, 2, 65535);
            }
        }

        [Fact]
        public void DiffieHellmanPartiesShareKey()
        {
            // p is the prime 2^31 − 1. Both sides must arrive at g^(a·b) mod p.
            BigInteger p = 2147483647, g = 7, a = 123456, b = 654321;
            var publicA = DiffieHellman.CalculateA(g, a, p);
            var publicB = DiffieHellman.CalculateB(g, b, p);
            var keyOfA = DiffieHellman.CalculateKey(publicB, a, p);
            Assert.Equal(keyOfA, DiffieHellman.CalculateKey(publicA, b, p));
            Assert.Equal(BigInteger.ModPow(g, a * b, p), keyOfA);

            // a modulus whose top bit is set arrives as a negative number: 0x800B, read as -32757
            var negative = new BigInteger(new byte[] { 0x0B, 0x80 });
            // Both calculations are expected to treat the negative input as its unsigned value.
            Assert.Equal(BigInteger.ModPow(g, b, 0x800B), DiffieHellman.CalculateB(g, b, negative));
            Assert.Equal(BigInteger.ModPow(publicA, b, 0x800B), DiffieHellman.CalculateKey(publicA, b, negative));

            for (var i = 0; i < 20; i++)
                Assert.InRange(DiffieHellman.GetBigRandomNumber(1000), 0, 999);
            // 0 to 199 from one random byte: 0 to 55 would come twice as often by the remainder alone
            var low = Enumerable.Range(0, 2000).Count(i => DiffieHellman.GetBigRandomNumber(200) < 56);
            // Unbiased values land below 56 with probability 56 / 200 = 28%, about 560 of 2000.
            // With the bias, the probability would be 112 / 256 ≈ 44%, about 875, well outside the
            // accepted range.
            Assert.InRange(low, 440, 680);
        }

        private static byte[] Block(BlockIdentification id, byte[] data, uint next)
        {
            // A block is a 40-byte header: a big-endian identification, header version 1.0 and the
            // big-endian data length. Sixteen bytes follow: the data version in reverse order,
            // then year offset, month, day, hour and minute. After eight reserved bytes come the
            // big-endian offset of the next block and four more reserved bytes. The data and four
            // trailing bytes close the block.
            return EndianBitConverter.GetBytes((ushort)id, Endian.Big)
                .Concat(new byte[] { 1, 0 })
                .Concat(EndianBitConverter.GetBytes((uint)data.Length, Endian.Big))
                .Concat(new byte[] { 4, 3, 2, 1, 24, 3, 15, 10, 30, 0, 0, 0, 0, 0, 0, 0 })
                .Concat(new byte[8]).Concat(EndianBitConverter.GetBytes(next, Endian.Big)).Concat(new byte[4])
                .Concat(data).Concat(new byte[4]).ToArray();
        }

        /// <summary>
        /// The first block is 40 + 3 + 4 = 47 bytes, so its next offset of 47 points at the second
        /// block. The second block's next offset is all ones, and the test finds no third block.
        /// </summary>
        private static readonly byte[] Image = Block(BlockIdentification.Cerbo, new byte[] { 0xAA, 0xBB, 0xCC }, 47)
            .Concat(Block(BlockIdentification.FileHeader, new byte[] { 0xDD }, 0xFFFFFFFF)).ToArray();

        [Fact]
        public void FirmwareImageParses()
        {
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, Image);
            try
            {
                // The byte overload and the file overload must give identical results.
                foreach (var file in new[] { CerboFirmwareFileParser.Parse(Image), CerboFirmwareFileParser.Parse(path) })
                {
                    Assert.Equal(2, file.BlocksCount);
                    var first = file.FindFirmwareBlock(0);
                    Assert.Equal(BlockIdentification.Cerbo, first.Header.Identification);
                    Assert.Equal(new Version(1, 0), first.Header.HeaderVersion);
                    Assert.Equal(new Version(1, 2, 3, 4), first.Header.DataVersion);
                    Assert.Equal(new DateTime(2024, 3, 15, 10, 30, 0), first.Header.BuildDate);
                    Assert.Equal(new byte[] { 0xAA, 0xBB, 0xCC }, first.Data);
                    // Length covers the 40-byte header plus the 3 data bytes, not the 4 trailing
                    // bytes.
                    Assert.Equal(43u, first.Length);
                    Assert.Equal(BlockIdentification.FileHeader, file.FindFirmwareBlock(1).Header.Identification);
                    Assert.Equal(new byte[] { 0xDD }, file.FindFirmwareBlock(1).Data);
                    Assert.Null(file.FindFirmwareBlock(2));
                    // Raw bytes come from the image start: the big-endian identification of the
                    // first block.
                    Assert.Equal(new byte[] { 0x00, 0x02 }, file.GetRawBytes(0, 2));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FirmwareErrors()
        {
            var unknownId = (byte[])Image.Clone();
            // Changing the low identification byte yields an id the parser does not know.
            unknownId[1] = 99;
            Assert.Throws<FirmwareParseException>(() => CerboFirmwareFileParser.Parse(unknownId));
            var tooLong = (byte[])Image.Clone();
            // Setting the high length byte makes the data length far exceed the image.
            tooLong[4] = 0x10;
            Assert.Throws<FirmwareParseException>(() => CerboFirmwareFileParser.Parse(tooLong));

            Assert.True(CerboFirmwareFileParser.IsHeaderValid(Image));
            Assert.False(CerboFirmwareFileParser.IsHeaderValid(unknownId));
            // 39 bytes is one short of a full header, so it cannot be valid.
            Assert.False(CerboFirmwareFileParser.IsHeaderValid(Image.Take(39).ToArray()));
        }
    }
}
