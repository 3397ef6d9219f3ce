/*
 * Tests for the fault analysis, which compares measured power against irradiance, voltage and
 * temperature series. Synthetic days of five-minute readings are built with a constant irradiance
 * and a chosen power-to-irradiance quotient. The tests then check the detected error types, the
 * median quotients, the energy deviation and the constructor's input checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvavel.Solar.Algorithms;
using Torvavel.Solar.Analysis;
using Xunit;

namespace Torvavel.Tests
{
    public class FaultFinderTests
    {
        private static readonly DateTime Morning = new DateTime(2024, 6, 1, 8, 0, 0);

        // 120 five-minute values from 08:00 to 17:55.
        private static Dictionary<DateTime, DataPoint> Day(Func<int, double> value)
        {
            // Every point is valid and lasts five minutes, so a test changes only the values or
            // the Valid flags it cares about.
            return Enumerable.Range(0, 120).ToDictionary(i => Morning.AddMinutes(5 * i),
                i => new DataPoint { Value = value(i), Valid = true, Duration = TimeSpan.FromMinutes(5) });
        }

        /// <summary>
        /// Irradiance is fixed at 800, so the power series' value over irradiance equals
        /// powerQuotient. Voltage is 400 and temperature is left unset.
        /// </summary>
        private static FaultFinderArgs Args(double powerQuotient)
        {
            return new FaultFinderArgs
            {
                KWp = 5,
                IrrValues = Day(i => 800),
                PowerValues = Day(i => 800 * powerQuotient),
                UdcValues = Day(i => 400)
            };
        }

        [Fact]
        public void AnalyzeFindsShortCircuitAndMedians()
        {
            var args = Args(0);
            // power quotients 4, 5 and 6 in turn: their median is 5
            args.PowerValues = Day(i => 800 * (4 + i % 3));
            foreach (var night in new[] { Morning.AddHours(12), Morning.AddHours(13) })
            {
                // These night points at 20:00 and 21:00 fall after the 17:55 end of the regular
                // grid. They pair zero irradiance with real power, which is what the short-circuit
                // check looks for.
                args.IrrValues[night] = new DataPoint { Value = 0, Valid = true, Duration = TimeSpan.FromMinutes(5) };
                args.PowerValues[night] = new DataPoint { Value = 3000, Valid = true, Duration = TimeSpan.FromMinutes(5) };
            }
            // the first night's irradiance is invalid, so only the second one counts
            args.IrrValues[Morning.AddHours(12)].Valid = false;

            var result = new FaultFinder(args).Analyze();

            var error = Assert.Single(result.Errors);
            Assert.Equal(FaultFinder.ErrorType.SensorShortCircuitError, error.Type);
            Assert.Equal(Morning.AddHours(13), error.DateTime);
            // Pqa is the median quotient, and Vqa the median voltage of the constant 400 series.
            Assert.Equal(5, result.Pqa, 9);
            Assert.Equal(400, result.Vqa, 9);
            // Only the 120 daytime points enter the voltage quotients. The two night points with
            // zero irradiance are left out.
            Assert.Equal(120, result.PowerQuotientsVoltage.Count);
            Assert.InRange(result.EnergyDeviation, 0, 15);
        }

        [Fact]
        public void AnalyzeComparesMeasuredWithExpectedEnergy()
        {
            // A measured quotient of 7.5 against an expected 5 gives 7.5 / 5 − 1 = +50%, reported
            // as a dirty sensor.
            var sensorDirty = Args(7.5);
            sensorDirty.AveragePowerQuotient = 5;
            var result = new FaultFinder(sensorDirty).Analyze();
            Assert.Equal(FaultFinder.ErrorType.SensorDirtyError, Assert.Single(result.Errors).Type);
            Assert.Equal(50, result.EnergyDeviation, 9);

            // A quotient of 2.5 against 5 gives −50%, reported as dirty modules. Temperature
            // replaces voltage here, so the analysis also runs without Udc values.
            var moduleDirty = Args(2.5);
            moduleDirty.AveragePowerQuotient = 5;
            moduleDirty.UdcValues = null;
            moduleDirty.TempValues = Day(i => 25);
            result = new FaultFinder(moduleDirty).Analyze();
            Assert.Equal(FaultFinder.ErrorType.ModuleDirtyError, Assert.Single(result.Errors).Type);
            Assert.Equal(-50, result.EnergyDeviation, 9);

            // When the measured and expected quotients agree, no errors are reported.
            Assert.Empty(new FaultFinder(Args(5)).Analyze().Errors);
        }

        [Fact]
        public void InvalidArgumentsThrow()
        {
            var noIrradiance = Args(5);
            noIrradiance.IrrValues = null;
            // Missing irradiance is rejected in the constructor, before Analyze is called.
            Assert.Throws<ArgumentException>(() => new FaultFinder(noIrradiance));

            var noTemperatureOrVoltage = Args(5);
            // An empty voltage series with no temperature series leaves nothing to normalise
            // against, and is rejected as well.
            noTemperatureOrVoltage.UdcValues.Clear();
            Assert.Throws<ArgumentException>(() => new FaultFinder(noTemperatureOrVoltage));
        }
    }
}
