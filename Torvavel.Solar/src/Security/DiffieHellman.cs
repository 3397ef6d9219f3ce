/*
 * Draws an evenly spread random BigInteger below a bound from one shared cryptographic generator
 * and performs the modular exponentiations of a Diffie–Hellman exchange. The calculations produce
 * a public value from a base, an exponent and a modulus, and a shared key from the other side's
 * public value. CalculateB and CalculateKey first turn negative inputs into their unsigned byte
 * form, while CalculateA hands them to ModPow unchanged.
 */
using System.Diagnostics;
using System.Numerics;
using System.Security.Cryptography;
using Torvavel.Solar.Extensions;

namespace Torvavel.Solar.Security
{
    public static class DiffieHellman
    {
        /// <summary>
        /// One generator instance serves every call.
        /// </summary>
        private static readonly RNGCryptoServiceProvider CryptoServiceProvider = new RNGCryptoServiceProvider();

        public static BigInteger GetBigRandomNumber(BigInteger max)
        {
            byte[] maxBytes = max.AsByteArray(Conversion.Endian.Big);

            // The random buffer has as many bytes as max, matching the 256 to the power of that
            // length used for the limit below.
            var randomNumberBytes = new byte[maxBytes.Length];
            CryptoServiceProvider.GetBytes(randomNumberBytes);
            BigInteger randomNumber = randomNumberBytes.AsUnsignedBigInteger(Conversion.Endian.Big);

            // Numbers in the last, incomplete multiple of max are drawn again, so each remainder is
            // equally likely.
            var limit = BigInteger.Pow(256, randomNumberBytes.Length) / max * max;
            // The limit is the largest multiple of max that fits: with max 100 and one byte the
            // limit is 200, and a draw of 150 passes and returns 150 % 100 = 50. A max of zero
            // throws DivideByZeroException at the division.
            while (randomNumber >= limit)
            {
                CryptoServiceProvider.GetBytes(randomNumberBytes);
                randomNumber = randomNumberBytes.AsUnsignedBigInteger(Conversion.Endian.Big);
            }

            if (randomNumber >= max)
                return randomNumber % max;

            Debug.Assert((randomNumber < max));
            return randomNumber;
        }

        public static BigInteger CalculateA(BigInteger g, BigInteger a, BigInteger p)
        {
            // ModPow throws ArgumentOutOfRangeException for a negative exponent and
            // DivideByZeroException for a zero modulus.
            return BigInteger.ModPow(g, a, p);
        }

        public static BigInteger CalculateB(BigInteger g, BigInteger b, BigInteger p)
        {
            // A negative value is rebuilt from its two's complement bytes through
            // AsUnsignedBigInteger, so -1, whose ToByteArray is FF, is read back from that single
            // byte.
            var g2 = g.Sign < 0 ? g.ToByteArray().AsUnsignedBigInteger(Conversion.Endian.Little) : g;
            var b2 = b.Sign < 0 ? b.ToByteArray().AsUnsignedBigInteger(Conversion.Endian.Little) : b;
            var p2 = p.Sign < 0 ? p.ToByteArray().AsUnsignedBigInteger(Conversion.Endian.Little) : p;

            return BigInteger.ModPow(g2, b2, p2);
        }

        public static BigInteger CalculateKey(BigInteger A, BigInteger b, BigInteger p)
        {
            // This is the same conversion as in CalculateB, with the other side's public value A
            // as the base.
            var A2 = A.Sign < 0 ? A.ToByteArray().AsUnsignedBigInteger(Conversion.Endian.Little) : A;
            var b2 = b.Sign < 0 ? b.ToByteArray().AsUnsignedBigInteger(Conversion.Endian.Little) : b;
            var p2 = p.Sign < 0 ? p.ToByteArray().AsUnsignedBigInteger(Conversion.Endian.Little) : p;

            return BigInteger.ModPow(A2, b2, p2);
        }
    }
}
