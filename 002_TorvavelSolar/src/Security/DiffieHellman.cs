using System.Diagnostics;
using System.Numerics;
using System.Security.Cryptography;
using Torvavel.Solar.Extensions;

namespace Torvavel.Solar.Security
{
    public static class DiffieHellman
    {
        private static readonly RNGCryptoServiceProvider CryptoServiceProvider = new RNGCryptoServiceProvider();

        public static BigInteger GetBigRandomNumber(BigInteger max)
        {
            byte[] bStorage = max.AsByteArray(Conversion.Endian.Big);

            var randomNumberBytes = new byte[bStorage.Length];
            CryptoServiceProvider.GetBytes(randomNumberBytes);
            BigInteger randomNumber = randomNumberBytes.AsUnsignedBigInteger(Conversion.Endian.Big);

            if (randomNumber >= max)
                return randomNumber % max;

            Debug.Assert((randomNumber < max));
            return randomNumber;
        }

        public static BigInteger CalculateA(BigInteger g, BigInteger a, BigInteger p)
        {
            var retVal = BigInteger.ModPow(g, a, p);
            return retVal;
        }

        public static BigInteger CalculateB(BigInteger g, BigInteger b, BigInteger p)
        {
            var g2 = g.Sign < 0 ? g.ToByteArray().AsUnsignedBigInteger(Conversion.Endian.Big) : g;
            var b2 = b.Sign < 0 ? b.ToByteArray().AsUnsignedBigInteger(Conversion.Endian.Big) : b;
            var p2 = p.Sign < 0 ? p.ToByteArray().AsUnsignedBigInteger(Conversion.Endian.Big) : p;

            var retVal = BigInteger.ModPow(g2, b2, p2);
            return retVal;
        }

        public static BigInteger CalculateKey(BigInteger A, BigInteger b, BigInteger p)
        {
            var A2 = A.Sign < 0 ? A.ToByteArray().AsUnsignedBigInteger(Conversion.Endian.Big) : A;
            var b2 = b.Sign < 0 ? b.ToByteArray().AsUnsignedBigInteger(Conversion.Endian.Big) : b;
            var p2 = p.Sign < 0 ? p.ToByteArray().AsUnsignedBigInteger(Conversion.Endian.Big) : p;

            var retVal = BigInteger.ModPow(A2, b2, p2);
            return retVal;
        }
    }
}
