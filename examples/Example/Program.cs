/*
 * Shows the libraries at work on the command line: prints the CRC-8 of the file named by the
 * first argument and, when the file is a firmware image, its blocks.
 */
using System;
using System.IO;
using Torvavel.Algorithms.Crc;
using Torvavel.Solar.Firmware;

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
            if (CerboFirmwareFileParser.IsHeaderValid(bytes))
            {
                var firmware = CerboFirmwareFileParser.Parse(bytes);
                for (var i = 0; i < firmware.BlocksCount; i++)
                {
                    var block = firmware.FindFirmwareBlock(i);
                    Console.WriteLine("block {0}: {1}, version {2}, {3} data bytes", i, block.Header.Identification, block.Header.DataVersion, block.Data.Length);
                }
            }
            return 0;
        }
    }
}
