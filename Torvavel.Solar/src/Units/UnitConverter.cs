/*
 * Converts decimal values between units of the same quantity and maps each ChannelType to the unit
 * its values are normalized to. The constructor fills a dictionary keyed by (from, to) unit pairs
 * with conversion functions. Most come from AddFactors and its lists of scale factors, and
 * Celsius/Fahrenheit uses explicit formulas. TryConvert looks up a pair and returns null when none
 * is registered. Convert and the normalization methods build on it and differ only in how they
 * treat unmapped channels and failed conversions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Torvavel.Solar.Models;

namespace Torvavel.Solar.Units
{
    public class UnitConverter
    {
        /// <summary>
        /// This shared instance is what the UnitExtensions methods use. The constructor is public,
        /// and every other instance builds its own copy of the table.
        /// </summary>
        public static readonly UnitConverter Instance = new UnitConverter();

        private readonly Dictionary<Tuple<Unit, Unit>, Func<decimal, decimal>> _converters =
            new Dictionary<Tuple<Unit, Unit>, Func<decimal, decimal>>();

        public UnitConverter()
        {
            // Each AddFactors call lists the units of one quantity with their size relative to a
            // common base inside that list. Only the ratios matter, so the choice of base is free.
            AddFactors(
                new[] {Unit.Current_mA, Unit.Current_10mA, Unit.Current_100mA, Unit.Current_A, Unit.Current_kA, Unit.Current_MA},
                new[] {0.001M, 0.01M, 0.1M, 1M, 1000M, 1000000M});

            // 1/3600M evaluates to a rounded decimal, so results that pass through Energy_Ws carry
            // that rounding.
            AddFactors(
                new[] {Unit.Energy_Ws, Unit.Energy_Wh, Unit.Energy_kWh, Unit.Energy_MWh, Unit.Energy_GWh},
                new[] {1 / 3600M, 1M, 1000M, 1000000M, 1000000000M});

            AddFactors(
                new[] {Unit.Frequency_1mHz, Unit.Frequency_10mHz, Unit.Frequency_Hz, Unit.Frequency_kHz, Unit.Frequency_MHz},
                new[] {0.001M, 0.01M, 1M, 1000M, 1000000M});

            AddFactors(
                new[] {Unit.Insolation_mW_per_m2, Unit.Insolation_10mW_per_m2, Unit.Insolation_100mW_per_m2, Unit.Insolation_W_per_m2, Unit.Insolation_kW_per_m2, Unit.Insolation_MW_per_m2},
                new[] {0.001M, 0.01M, 0.1M, 1M, 1000M, 1000000M});

            AddFactors(
                new[] {Unit.InsolationEnergy_Ws_per_m2, Unit.InsolationEnergy_Wh_per_m2, Unit.InsolationEnergy_kWh_per_m2},
                new[] {1 / 3600M, 1M, 1000M});

            AddFactors(
                new[] {Unit.Power_mW, Unit.Power_W, Unit.Power_10W, Unit.Power_kW, Unit.Power_MW, Unit.Power_GW},
                new[] {0.001M, 1M, 10M, 1000M, 1000000M, 1000000000M});

            AddFactors(
                new[] {Unit.Pressure_hPa, Unit.Pressure_mbar},
                new[] {1M, 1M});

            AddFactors(
                new[] {Unit.Resistance_Ohm, Unit.Resistance_kOhm, Unit.Resistance_10kOhm, Unit.Resistance_100kOhm, Unit.Resistance_MOhm},
                new[] {1M, 1000M, 10000M, 100000M, 1000000M});

            // Temperatures differ by an offset, so they skip AddFactors and register one formula
            // for each direction. For example, 100 C gives 100*9/5+32 = 212 F, and (212-32)*5/9
            // gives 100 back.
            AddConverter(Unit.Temperature_C, Unit.Temperature_F, value => value*9/5 + 32);
            AddConverter(Unit.Temperature_F, Unit.Temperature_C, value => (value - 32)*5/9);

            AddFactors(
                new[] {Unit.Time_ms, Unit.Time_s, Unit.Time_min, Unit.Time_h},
                new[] {0.001M, 1M, 60M, 3600M});

            // Factors are in metres per second per unit. The (m_per_s, km_per_h) ratio is
            // 1/(1/3.6M), about 3.6, so 36 km/h divides to about 10 m/s.
            AddFactors(
                new[] {Unit.Velocity_m_per_s, Unit.Velocity_km_per_h, Unit.Velocity_mph},
                new[] {1M, 1 / 3.6M, 44704M / 100000M});

            AddFactors(
                new[] {Unit.Voltage_mV, Unit.Voltage_10mV, Unit.Voltage_100mV, Unit.Voltage_V, Unit.Voltage_kV, Unit.Voltage_MV},
                new[] {0.001M, 0.01M, 0.1M, 1M, 1000M, 1000000M});

            AddFactors(
                new[] {Unit.Volume_l, Unit.Volume_m3},
                new[] {1M, 1000M});

            AddFactors(
                new[] {Unit.Weight_kg, Unit.Weight_t, Unit.Weight_kt, Unit.Weight_Mt, Unit.Weight_Gt},
                new[] {1000M, 1000000M, 1000000000M, 1000000000000M, 1000000000000000M});

            // This second resistance list registers pairs that were already added above, and each
            // later function replaces the earlier one. It is the only list that includes
            // Resistance_hOhm.
            AddFactors(
                new[] {Unit.Resistance_Ohm, Unit.Resistance_hOhm, Unit.Resistance_kOhm, Unit.Resistance_100kOhm, Unit.Resistance_MOhm},
                new[] {1M, 100M, 1000M, 100000M, 1000000M});

            AddFactors(
                new[] {Unit.Percent_m, Unit.Percent_c, Unit.Percent_d, Unit.Percent},
                new[] {0.001M, 0.01M, 0.1M, 1M});

            AddFactors(
                new[] {Unit.Charge_mAh, Unit.Charge_cAh, Unit.Charge_Ah},
                new[] {0.001M, 0.01M, 1});

            AddFactors(
                new[] {Unit.Currency_m, Unit.Currency_c, Unit.Currency_d, Unit.Currency, Unit.Currency_k, Unit.Currency_Mio, Unit.Currency_Mrd},
                new[] {0.001M, 0.01M, 0.1M, 1M, 1000M, 1000000M, 1000000000M});

            AddFactors(
               new[] { Unit.CO2_g_per_kWh, Unit.CO2_10g_per_kWh, Unit.CO2_kg_per_kWh },
               new[] { 0.001M, 0.01M, 1 });
            // Here the second factor is the smaller one, so IncomePerWh to IncomePerkWh multiplies
            // by 1/(1/1000) = 1000.
            AddFactors(
                new[] {Unit.IncomePerWh, Unit.IncomePerkWh},
                new[] {1M, 1/1000M});

            AddFactors(
                new[] {Unit.NormEnergy_kWh_per_kWp, Unit.NormEnergy_MWh_per_kWp, Unit.NormEnergy_GWh_per_kWp},
                new[] {1M, 1000M, 1000000M});
        }

        /// <summary>
        /// Assigns through the indexer, so registering an existing pair replaces its function
        /// instead of throwing.
        /// </summary>
        private void AddConverter(Unit from, Unit to, Func<decimal, decimal> converter)
        {
            _converters[Tuple.Create(from, to)] = converter;
        }

        /// <summary>
        /// Registers both directions from one ratio: it multiplies going from→to and divides going
        /// back.
        /// </summary>
        private void AddFactor(Unit from, Unit to, decimal value)
        {
            AddConverter(from, to, v => v*value);
            AddConverter(to, from, v => v / value);
        }

        /// <summary>
        /// Throws ArgumentException when the two lists differ in length. For each pair with i ≤ j,
        /// the ratio factors[i]/factors[j] converts units[i] into units[j]. With Energy_Wh (1) and
        /// Energy_kWh (1000) the ratio is 0.001, so 5 Wh becomes 0.005 kWh and 5 kWh becomes 5000
        /// Wh.
        /// </summary>
        private void AddFactors(Unit[] units, decimal[] factors)
        {
            if (units.Length != factors.Length)
            {
                throw new ArgumentException("units and factors must have the same size.");
            }
            for(int i=0; i<units.Length; i++)
            {
                var unit = units[i];
                // Starting j at i also registers each unit to itself with ratio 1. TryConvert
                // returns early for equal units, so these entries are never consulted.
                for (int j = i; j < units.Length; j++)
                {
                    var otherUnit = units[j];
                    AddFactor(unit, otherUnit, factors[i] / factors[j]);
                }
            }
        }

        /// <summary>
        /// Uses the same lookup as TryConvert, but throws UnitConverterException, an
        /// ArgumentException, when no pair is registered.
        /// </summary>
        public decimal Convert(decimal value, Unit from, Unit to)
        {
            var ret = TryConvert(value, from, to);
            if (ret == null) throw new UnitConverterException($"Cannot convert from {from} in {to}.");
            return (decimal) ret;
        }

        public decimal? TryConvert(decimal value, Unit from, Unit to)
        {
            // Equal units succeed even without a registered converter, so Unknown to Unknown
            // returns the input unchanged.
            if (from == to) return value;

            var key = Tuple.Create(from, to);
            // Returns null for unregistered pairs, which includes units of different quantities
            // such as Power_W to Energy_Wh.
            return !_converters.ContainsKey(key) ? (decimal?) null : _converters[key](value);
        }

        /// <summary>
        /// Holds the target unit for each channel type. Channels missing here have no normalized
        /// unit, and each method below treats that case in its own way.
        /// </summary>
        private static readonly Dictionary<ChannelType, Unit> NormalUnits = new Dictionary<ChannelType, Unit>
        {
            {ChannelType.DevWork, Unit.Energy_Wh},
            {ChannelType.DevWorkPerKwp, Unit.NormEnergy_kWh_per_kWp},
            {ChannelType.Power, Unit.Power_W},
            {ChannelType.IACMeanL1, Unit.Current_A},
            {ChannelType.IACMeanL2, Unit.Current_A},
            {ChannelType.IACMeanL3, Unit.Current_A},
            {ChannelType.IDCMean, Unit.Current_A},
            {ChannelType.UACMeanL1, Unit.Voltage_V},
            {ChannelType.UACMeanL2, Unit.Voltage_V},
            {ChannelType.UACMeanL3, Unit.Voltage_V},
            {ChannelType.UACMeanLine1, Unit.Voltage_V},
            {ChannelType.UACMeanLine2, Unit.Voltage_V},
            {ChannelType.UACMeanLine3, Unit.Voltage_V},
            {ChannelType.UDCMean, Unit.Voltage_V},
            {ChannelType.Insolation, Unit.Insolation_W_per_m2},
            {ChannelType.AmbientTempMean, Unit.Temperature_C},
            {ChannelType.Temperature1, Unit.Temperature_C},
            {ChannelType.Temperature2, Unit.Temperature_C},
            {ChannelType.InverterTempMean, Unit.Temperature_C},
            {ChannelType.PModuleTempMean, Unit.Temperature_C},
            {ChannelType.SACMean, Unit.ApparentPower_VA},
            {ChannelType.PCBTempMean, Unit.Temperature_C},
            {ChannelType.Income, Unit.Currency},
            {ChannelType.DevWorkReactiveCapacitive, Unit.ApparentPower_VA},
            {ChannelType.DevWorkReactiveInductive, Unit.ApparentPower_VA},
            {ChannelType.AcModuleTempMean, Unit.Temperature_C},
            {ChannelType.DcModuleTempMean, Unit.Temperature_C},
            {ChannelType.DcModuleTempMean2, Unit.Temperature_C},
            {ChannelType.IDCMean2, Unit.Current_A},
            {ChannelType.CO2, Unit.Weight_kg},
            {ChannelType.PowerPct, Unit.Percent},
            {ChannelType.InsolationEnergy, Unit.InsolationEnergy_Ws_per_m2},
            {ChannelType.Digital1Energy, Unit.Energy_Wh},
            {ChannelType.Digital2Energy, Unit.Energy_Wh},
            {ChannelType.Digital3Energy, Unit.Energy_Wh},
            {ChannelType.EnergyGridPlus, Unit.Energy_Wh},
            {ChannelType.EnergyGridMinus, Unit.Energy_Wh},
            {ChannelType.EnergyLoad, Unit.Energy_Wh},
            {ChannelType.DevWorkEx, Unit.Energy_Wh},
            {ChannelType.EnergyGridMinusAbs, Unit.Energy_Wh},
            {ChannelType.EnergyGridPlusAbs, Unit.Energy_Wh},
            {ChannelType.EnergyLoadAbs, Unit.Energy_Wh},
            {ChannelType.DevWorkExAbs, Unit.Energy_Wh},

        };

        /// <summary>
        /// Throws ArgumentException for a channel with no entry instead of returning a default
        /// unit.
        /// </summary>
        [SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator")]
        public Unit GetNormalizedUnit(ChannelType channelType)
        {
            if (NormalUnits.ContainsKey(channelType))
            {
                return NormalUnits[channelType];
            }
            throw new ArgumentException($"No normalized unit found for channel {channelType}", nameof(channelType));
        }

        /// <summary>
        /// An unmapped channel passes its value through unchanged. A mapped channel whose unit
        /// cannot be converted throws UnitConverterException from Convert.
        /// </summary>
        public decimal ConvertToNormalizedUnit(ChannelType channelType, decimal value, Unit unit)
        {
            if (NormalUnits.ContainsKey(channelType))
            {
                return Convert(value, unit, NormalUnits[channelType]);
            }
            return value;
        }

        /// <summary>
        /// Throws ArgumentException for an unmapped channel and UnitConverterException for a unit
        /// that cannot be converted.
        /// </summary>
        public ValueUnit ConvertToNormalizedUnit(ChannelType channelType, ValueUnit value)
        {
            if (!NormalUnits.ContainsKey(channelType))
            {
                throw new ArgumentException($"No normalized unit found for channel {channelType}", nameof(channelType));
            }

            var normUnit = NormalUnits[channelType];
            var conv = Convert(value.Value, value.Unit, normUnit);

            return new ValueUnit(conv, normUnit);
        }

        /// <summary>
        /// Never throws. An unmapped channel returns its input as is, and a failed conversion
        /// returns zero in the target unit. Callers that need to tell a failure apart from a real
        /// zero can check CanConvertToNormalizedUnit first.
        /// </summary>
        public ValueUnit TryConvertToNormalizedUnit(ChannelType channelType, ValueUnit value)
        {
            if (NormalUnits.ContainsKey(channelType))
            {
                var tgtUnit = NormalUnits[channelType];
                var conv = TryConvert(value.Value, value.Unit, tgtUnit);
                return conv != null 
                    ? new ValueUnit((decimal)conv, tgtUnit)
                    : new ValueUnit(0m, tgtUnit);
            }
            return value;
        }

        /// <summary>
        /// Returns false both when the channel has no normalized unit and when the unit has no
        /// conversion to it.
        /// </summary>
        public bool CanConvertToNormalizedUnit(ChannelType channelType, ValueUnit value)
        {
            return NormalUnits.ContainsKey(channelType) && 
                TryConvert(value.Value, value.Unit, NormalUnits[channelType]).HasValue;
        }

        /// <summary>
        /// Converts nothing: it treats value as already being in the channel's normalized unit and
        /// only tags it. Throws ArgumentException for an unmapped channel.
        /// </summary>
        public ValueUnit FromNormalizedUnit(decimal value, ChannelType channel)
        {
            return new ValueUnit(value, GetNormalizedUnit(channel));
        }

        /// <summary>
        /// Unlike the (channelType, value, unit) overload, this one throws for an unmapped channel
        /// instead of passing the value through.
        /// </summary>
        public decimal ConvertToNormalizedUnit(decimal value, Unit unit, ChannelType channelType)
        {
            return Convert(value, unit, GetNormalizedUnit(channelType));
        }

        /// <summary>
        /// Scans every registered pair instead of doing a keyed lookup, and gives the same answer
        /// as whether TryConvert would return a value.
        /// </summary>
        public bool CanConvert(Unit from, Unit to)
        {
            return from == to || _converters.Any(x => x.Key.Item1 == from && x.Key.Item2 == to);
        }
    }
}
