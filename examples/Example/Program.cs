/*
 * Shows the libraries at work on the command line: prints the CRC-8 of the file named by the
 * first argument and, when the file is a firmware image, its blocks. Given an IP address as the
 * second argument, it also prints the setup wizard's URL for a data manager there in
 * configuration mode.
 */
using System;
using System.IO;
using System.Net;
using Torvavel.Algorithms.Crc;
using Torvavel.Solar.Firmware;
using Torvavel.Solar.Models;
using Torvavel.SolarWeb.Live.SetupWizard.Helper;
using Torvavel.SolarWeb.Live.SetupWizard.Model;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Example <file> [<data manager IP address>]");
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
            if (args.Length > 1)
            {
                var dataManager = new DaloBroadcastInfo(new DaloId("example"), IPAddress.Parse(args[1]), 1);
                Console.WriteLine("setup wizard: {0}", SetupWizardHelper.CreateWizardUrl(dataManager, "en", true));
            }
            return 0;
        }
    }
}
