using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using Torvavel.Conversion;
using Torvavel.Extensions;

namespace Torvavel.Solar.Extensions
{
    public static class BigIntegerExtensions
    {
        /// <summary>
        /// Converts the byte array into an unsigned BigInteger regardless of source. Use IndexToFrom conversion
        /// to set the Endian if necessary.
        /// </summary>
        /// <param name="bytes">ref. IndexToFrom</param>
        /// <param name="endian"></param>
        /// <returns></returns>
        public static BigInteger AsUnsignedBigInteger(this byte[] bytes, Endian endian = Endian.Little)
        {
            // Converts the array depending on the source Endianess. An array containing all values{0x00}
            // is interpreted as "0".
            if (endian == Endian.Big) bytes = bytes.Reverse();

            // Extends the array by adding an additional byte with the leading byte beeing 0.
            // This positive BigInteger is not being translated to its two's complement, but kept unsigned.
            bytes = bytes.ExtendTo(bytes.Length + 1);
            return new BigInteger(bytes);
        }

        public static byte[] AsByteArray(this BigInteger i, Endian endian = Endian.Little)
        {
            // Removes the leading zero, which does not affect the rest of the array.
            byte[] values = i.ToByteArray();
            if (values[values.Length - 1] == 0) values = values.Take(values.Length - 1).ToArray();
            return endian == Endian.Big ? values.Reverse() : values;
        }

        public static byte[] AsByteArray(this BigInteger i, int length, Endian endian = Endian.Little)
        {
            // Removes the leading zero, which does not affect the rest of the array.
            return i.AsByteArray(endian).ExtendTo(length, endian);
        }

        /// <summary>
        ///   Uses the Miller-Rabin primality test to find out if a BigInteger is a prime
        /// </summary>
        public static bool IsPrime(this BigInteger possiblePrime, int accuracy = 1)
        {
            if (possiblePrime < 0) throw new System.ArgumentException("PossiblePrime should be a positive integer.", "possiblePrime");
            if (possiblePrime < 2 || (possiblePrime != 2 && possiblePrime.IsEvenNumber())) return false;
            if (possiblePrime == 2 || possiblePrime == 3) return true;

            var d = possiblePrime - 1;

            var s = 0;

            while (d % 2 == 0)
            {
                d /= 2;
                s += 1;
            }

            var i = 0;
            while (i < accuracy)
            {
                BigInteger a = GetRandomBigInteger(2, possiblePrime - 2, possiblePrime.ToByteArray().Count());
                BigInteger result = BigInteger.ModPow(a, d, possiblePrime);
                if (result != 1 && result != possiblePrime - 1)
                {
                    for (var r = 0; r <= s - 1; r++)
                    {
                        result = BigInteger.ModPow(result, 2, possiblePrime);
                        if (result == 1) return false;
                        if (result == possiblePrime - 1) break;
                    }

                    if (result != possiblePrime - 1) return false;
                }
                i = i + 1;
            }
            return true;
        }

        /// <summary>
        ///   Gets a random BigInteger not greater than the desired max
        /// </summary>
        /// <param name="min">Minimum value inclusive</param>
        /// <param name="max">Maximum value inclusive</param>
        /// <returns>A randomBigInteger</returns>
        private static BigInteger GetRandomBigInteger(int min, BigInteger max, int byteCount)
        {
            var rng = RandomNumberGenerator.Create();

            BigInteger result;
            do
            {
                var bytes = new byte[byteCount];
                rng.GetBytes(bytes);
                result = bytes.AsUnsignedBigInteger();
            }
            while (result < min || result > max);
            rng.Dispose();
            return result;
        }

        private static bool IsEvenNumber(this BigInteger possiblePrime)
        {
            return possiblePrime % 2 == 0;
        }
    }
}
