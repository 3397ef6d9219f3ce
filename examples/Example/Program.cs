/*
 * Shows the libraries at work on the command line: prints the CRC-8 of the file named by the
 * first argument.
 */
using System;
using System.IO;
using Torvavel.Algorithms.Crc;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Example <file>");
                return 1;
            }
            var bytes = File.ReadAllBytes(args[0]);
            Console.WriteLine("CRC-8 of {0}: 0x{1:X2}", args[0], Crc8.GetCrc(bytes));
            return 0;
        }
    }
}
