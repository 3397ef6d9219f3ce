/*
 * Tests for the device catalogue and reference data of the solar library. They look up device
 * families and product details by node type and device type, standard device names and bus
 * addresses, and inverter error texts by device type and code. They also cover merging of date
 * ranges per logger id, setup code definitions and mapping between Windows and Olson timezone ids.
 * The expected values depend on the bundled device, error and setup code lists.
 */
using System;
using System.Linq;
using Torvavel.Solar.DeviceFamilies;
using Torvavel.Solar.Errors;
using Torvavel.Solar.Models;
using Torvavel.Solar.SetupCodeDefinitions;
using Torvavel.Solar.Timezone;
using Xunit;

namespace Torvavel.Tests
{
    public class SolarDataTests
    {
        [Fact]
        public void DeviceFamilyByNodeType()
        {
            // Several node types belong to one family, for example three inverter node types and
            // two PC program node types. A node type outside every range maps to Unknown.
            var expected = new[]
            {
                Tuple.Create(96, DeviceFamily.Inverter), Tuple.Create(195, DeviceFamily.Inverter), Tuple.Create(196, DeviceFamily.Inverter),
                Tuple.Create(3, DeviceFamily.StringControl), Tuple.Create(51, DeviceFamily.Sensorcard), Tuple.Create(1, DeviceFamily.BusMaster),
                Tuple.Create(62, DeviceFamily.RemoteControl), Tuple.Create(32, DeviceFamily.PublicDisplay), Tuple.Create(16, DeviceFamily.PcProgram),
                Tuple.Create(17, DeviceFamily.PcProgram), Tuple.Create(61, DeviceFamily.Interface), Tuple.Create(14, DeviceFamily.WindowsPc),
                Tuple.Create(220, DeviceFamily.Unknown)
            };
            foreach (var pair in expected)
                Assert.Equal(pair.Item2, LocalNetHelper.GetDeviceFamily((byte)pair.Item1));
        }

        [Fact]
        public void DeviceInfoFromTheLists()
        {
            // Node type 97 with device type 2 gives the inverter-specific info type, with
            // catalogue data and additional series and casing data.
            var inverter = Assert.IsType<InverterDeviceInfo>(LocalNetHelper.GetDeviceInfo(97, 2));
            Assert.True(LocalNetHelper.IsInverter(inverter));
            Assert.Equal("Torvavel Primo 5.0-1", inverter.ProductName);
            Assert.Equal("Torvavel Primo", inverter.Inverter.InverterFamily);
            Assert.Equal(5000u, inverter.Inverter.NominalPowerAc);
            Assert.Equal(InverterRegions.Nafta | InverterRegions.Eu | InverterRegions.Oceania, inverter.Inverter.Regions);
            Assert.Equal(InverterSeries.ReCerbo, inverter.Additional.Series);
            Assert.Equal(InverterCasing.Symo, inverter.Additional.Casing);
            Assert.Equal(800u, inverter.Additional.MppMax);
            // Regions are flags, so a single inverter can list several regions, while device type
            // 1 lists only one.
            Assert.Equal(InverterRegions.Eu, LocalNetHelper.InverterXmlListItems.Single(i => i.DeviceType == 1).Regions);

            var stringControl = Assert.IsType<StringControlDeviceInfo>(LocalNetHelper.GetDeviceInfo(3, 2));
            Assert.Equal(25u, stringControl.Strings);
            Assert.Equal("Torvavel String Control 250/25", stringControl.ProductName);

            var sensorCard = LocalNetHelper.GetDeviceInfo(52, 1);
            Assert.Equal(DeviceFamily.Sensorcard, sensorCard.DeviceFamilyInfo.DeviceFamily);
            Assert.Equal("Torvavel Sensor Card", sensorCard.ProductName);
            Assert.False(LocalNetHelper.IsInverter(sensorCard));

            // An unlisted combination still yields info: family Unknown, a placeholder product
            // name, and a node type list holding just the queried node type.
            var unknown = LocalNetHelper.GetDeviceInfo(220, 7);
            Assert.Equal(DeviceFamily.Unknown, unknown.DeviceFamilyInfo.DeviceFamily);
            Assert.Equal("UnknownProduct", unknown.ProductName);
            Assert.Equal(new byte[] { 220 }, unknown.NodeTypes);
        }

        [Fact]
        public void StandardNamesAddressesAndSeries()
        {
            Assert.Equal("Primo 3.0-1", LocalNetHelper.GetStandardDeviceName(96, 1));
            Assert.Equal("Public Display", LocalNetHelper.GetStandardDeviceName(33, 1));
            // Unlisted combinations fall back to the pattern Unknown_<node type>_<device type>.
            Assert.Equal("Unknown_51_9", LocalNetHelper.GetStandardDeviceName(51, 9));
            Assert.Equal("Unknown_96_99", LocalNetHelper.GetStandardDeviceName(96, 99));

            // The expected addresses equal the node type minus the family's first node type in the
            // table above: 98 − 96 = 2, 197 − 96 = 101 and 53 − 51 = 2.
            Assert.Equal(2, LocalNetHelper.GetDeviceAddress(98));
            Assert.Equal(101, LocalNetHelper.GetDeviceAddress(197));
            Assert.Equal(2, LocalNetHelper.GetDeviceAddress(53));
            // Some families, such as string controls, get the address passed in explicitly. A bus
            // master has no address and gives null.
            Assert.Equal(5, LocalNetHelper.GetDeviceAddress(3, 5));
            Assert.Null(LocalNetHelper.GetDeviceAddress(1));

            Assert.Equal(InverterSeries.ReCerbo, LocalNetHelper.GetInverterSeries(2));
            // An unlisted series number falls back to Standard.
            Assert.Equal(InverterSeries.Standard, LocalNetHelper.GetInverterSeries(99));
        }

        [Fact]
        public void InverterErrorsByDeviceTypeAndCode()
        {
            var errors = new InverterErrorsFactory().CreateInverterErrors();
            var known = errors.GetError(2, 301);
            Assert.Equal("Overtemperature", known.Name);
            Assert.Equal(2, known.Causes.Length);
            Assert.Single(known.Solutions);

            // A code known for one device type is not reused for another: the caller gets the
            // generic unknown error, with the code kept.
            var unknownCode = errors.GetError(3, 301);
            Assert.Equal(301, unknownCode.Code);
            Assert.Equal(Error.GetUnknownError(301).Name, unknownCode.Name);
            // An unknown device type also falls back to the generic unknown error for that code.
            Assert.Equal(Error.GetUnknownError(102).Name, errors.GetError(99, 102).Name);
        }

        [Fact]
        public void SimplifyMergesOverlappingRangesPerDaloId()
        {
            var day = new DateTime(2024, 1, 1);
            Func<string, int, int, DaloIdDateRange> range = (id, start, end) =>
                new DaloIdDateRange { DaloId = new DaloId(id), Start = day.AddDays(start), End = day.AddDays(end) };

            // A's first three ranges overlap and merge into days 1 to 5. Days 6 to 7 leave a gap
            // after day 5 and stay separate. B's range never merges with A's.
            var simplified = DaloIdDateRange.SimplifyDaloIdRanges(new[]
            {
                range("A", 1, 3), range("B", 1, 2), range("A", 2, 5), range("A", 3, 4), range("A", 6, 7)
            });

            // The result is grouped by id and ordered by start within each id.
            Assert.Equal(new[] { range("A", 1, 5), range("A", 6, 7), range("B", 1, 2) }, simplified);
        }

        [Fact]
        public void SetupCodesFromResource()
        {
            var setups = SetupCodeDefinitions.Setups;
            Assert.Equal(new uint[] { 1, 2, 3 }, setups.Select(s => s.Number));
            Assert.Equal("DE", setups[0].ShortName);
            Assert.Equal("Germany", setups[0].Country);
            Assert.Equal(new DateTime(2012, 5, 1), setups[0].ChangeDate);
            // A setup with no change date gets DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, setups[2].ChangeDate);
        }

        [Fact]
        public void OlsonTimezones()
        {
            // A custom zone given a Windows id is enough to look up its Olson name.
            var windowsZone = TimeZoneInfo.CreateCustomTimeZone("W. Europe Standard Time", TimeSpan.FromHours(1), "W. Europe", "W. Europe");
            Assert.Equal("Europe/Berlin", OlsonTimezoneHelper.GetOlsonTimezoneByTimezoneInfoId(windowsZone));
            Assert.Equal("UTC", OlsonTimezoneHelper.GetTimezoneInfoIdByOlsonTimezone("Etc/UTC").Id);
            // An Olson name that is not known gives null instead of an exception.
            Assert.Null(OlsonTimezoneHelper.GetTimezoneInfoIdByOlsonTimezone("Mars/Olympus"));
        }
    }
}
