/*
 * Exercises the solar unit layer through the shared UnitConverter instance and the ValueUnit
 * helpers. It covers conversion within a unit family and between Celsius and Fahrenheit, and
 * conversion to and from the unit each channel type is normalized to. It also covers the mapping
 * between numeric unit codes and units, display strings and sensor types, and aggregates over
 * ValueUnit sequences whose units differ. Unconvertible cases are checked for each way they fail:
 * a null result, a zero result, or a thrown exception.
 */
using System;
using System.Linq;
using Torvavel.Solar.Models;
using Torvavel.Solar.Units;
using Xunit;

namespace Torvavel.Tests
{
    public class UnitsTests
    {
        /// <summary>
        /// Every test uses the single shared Instance and never a new converter.
        /// </summary>
        private static readonly UnitConverter Converter = UnitConverter.Instance;

        [Fact]
        public void ConvertWithinFamilyAndBetweenTemperatures()
        {
            Assert.Equal(1.5m, Converter.Convert(1500m, Unit.Power_W, Unit.Power_kW));
            Assert.Equal(1500m, Converter.Convert(1.5m, Unit.Power_kW, Unit.Power_W));
            Assert.Equal(2.5m, Converter.Convert(2500m, Unit.Energy_Wh, Unit.Energy_kWh));
            // 100 °C becomes 212 °F, so temperature conversion applies an offset as well as a
            // factor.
            Assert.Equal(212m, Converter.Convert(100m, Unit.Temperature_C, Unit.Temperature_F));
            Assert.Equal(100m, Converter.Convert(212m, Unit.Temperature_F, Unit.Temperature_C));
            // When source and target unit are the same, the value comes back unchanged, even for
            // Unknown.
            Assert.Equal(7m, Converter.TryConvert(7m, Unit.Unknown, Unit.Unknown));
            // Across families, TryConvert returns null, while Convert below throws
            // UnitConverterException.
            Assert.Null(Converter.TryConvert(1m, Unit.Power_W, Unit.Voltage_V));
            Assert.Throws<UnitConverterException>(() => Converter.Convert(1m, Unit.Power_W, Unit.Voltage_V));
            Assert.True(Unit.Voltage_mV.CanConvertTo(Unit.Voltage_kV));
            Assert.False(Unit.Voltage_mV.CanConvertTo(Unit.Current_A));
        }

        [Fact]
        public void NormalizedUnitOfChannel()
        {
            Assert.Equal(Unit.Power_W, Converter.GetNormalizedUnit(ChannelType.Power));
            // CosPhi has no normalized unit, so asking for one throws.
            Assert.Throws<ArgumentException>(() => Converter.GetNormalizedUnit(ChannelType.CosPhi));

            var normalized = 2m.Unit(Unit.Power_kW).ConvertToNormalizedUnit(ChannelType.Power);
            Assert.Equal(2000m, normalized.Value);
            Assert.Equal(Unit.Power_W, normalized.Unit);
            // 20000 mV normalizes to 20 for UDCMean, a factor of 1000, matching volts.
            Assert.Equal(20m, Converter.ConvertToNormalizedUnit(ChannelType.UDCMean, 20000m, Unit.Voltage_mV));
            // The converter method returns a CosPhi value unchanged, while the ValueUnit extension
            // on the next line throws for the same channel.
            Assert.Equal(3m, Converter.ConvertToNormalizedUnit(ChannelType.CosPhi, 3m, Unit.Voltage_mV));
            Assert.Throws<ArgumentException>(() => 1m.Celsius().ConvertToNormalizedUnit(ChannelType.CosPhi));

            // Celsius cannot become watts, so the Try variant returns 0 in the normalized unit and
            // does not throw.
            var unconvertible = 1m.Celsius().TryConvertToNormalizedUnit(ChannelType.Power);
            Assert.Equal(0m, unconvertible.Value);
            Assert.Equal(Unit.Power_W, unconvertible.Unit);
            // For a channel without a normalized unit, the Try variant keeps the input unit.
            Assert.Equal(Unit.Temperature_C, 1m.Celsius().TryConvertToNormalizedUnit(ChannelType.CosPhi).Unit);
            Assert.True(Converter.CanConvertToNormalizedUnit(ChannelType.AmbientTempMean, 50m.Unit(Unit.Temperature_F)));
            Assert.Equal(Unit.Energy_Wh, Converter.FromNormalizedUnit(5m, ChannelType.DevWork).Unit);
        }

        [Fact]
        public void UnitMapperStringsAndSensorTypes()
        {
            // Both codes share the high byte 0x0e, which GetBaseUnit maps to watts below, and both
            // resolve to kW.
            Assert.Equal(Unit.Power_kW, UnitMapper.GetUnit(0x0e07));
            Assert.Equal(Unit.Power_kW, UnitMapper.GetUnit(0x0e77));
            Assert.Equal(Unit.Power_W, UnitMapper.GetBaseUnit(0x0e));
            // A code whose family is not mapped yields Unknown.
            Assert.Equal(Unit.Unknown, UnitMapper.GetUnit(0x7f04));
            // The reverse lookup gives 0x0e07 for kW, not 0x0e77.
            Assert.Equal(0x0e07, UnitMapper.GetValue(Unit.Power_kW));
            Assert.Equal(0x1807, UnitMapper.GetValue(Unit.Weight_t));

            Assert.Equal("°C", UnitStrings.Get(Unit.Temperature_C));
            Assert.Equal("kWh/kWp", UnitStrings.Get(Unit.NormEnergy_kWh_per_kWp));
            // A value outside the enum falls back to its number as text.
            Assert.Equal("999", UnitStrings.Get((Unit)999));

            Assert.Equal(SensorType.Power, SensorMapper.GetTypeFromUnit(Unit.Power_kW));
            Assert.Equal(SensorType.Power, SensorMapper.GetTypeFromUnit(Unit.Power_MW));
            Assert.Equal(SensorType.Temperature, SensorMapper.GetTypeFromUnit(Unit.Temperature_F));
            // WattPeak maps to no sensor type.
            Assert.Equal(SensorType.Unknown, SensorMapper.GetTypeFromUnit(Unit.WattPeak));
        }

        [Fact]
        public void AggregatesOverMixedUnits()
        {
            var values = new[] { 1m.Unit(Unit.Power_kW), 1500m.Unit(Unit.Power_W), 0.5m.Unit(Unit.Power_kW) };

            // Sum converts every element to the first element's unit: 1 + 1.5 + 0.5 = 3 kW.
            var sum = values.Sum();
            Assert.Equal(3m, sum.Value);
            Assert.Equal(Unit.Power_kW, sum.Unit);
            Assert.Equal(3m, values.Sum(v => v).Value);
            // Average is 3 kW / 3 = 1 kW, again in the first element's unit.
            var average = values.Average();
            Assert.Equal(1m, average.Value);
            Assert.Equal(Unit.Power_kW, average.Unit);
            // Max compares after conversion but returns the original element, 1500 W, so its value
            // stays 1500.
            Assert.Equal(1500m, values.Max().Value);
            Assert.Equal(0.5m, values.Min().Value);
            // The comparison operators convert before comparing, so 1 kW beats 999 W.
            Assert.True(1m.Unit(Unit.Power_kW) > 999m.Unit(Unit.Power_W));

            // An empty sequence has no unit to sum in and throws.
            Assert.Throws<ArgumentException>(() => new ValueUnit[0].Sum());
            // Celsius and watts cannot be compared, so Max throws.
            Assert.Throws<UnitConverterException>(() => new[] { 1m.Celsius(), 1m.Unit(Unit.Power_W) }.Max());
        }
    }
}
