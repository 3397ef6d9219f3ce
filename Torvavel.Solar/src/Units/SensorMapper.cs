/*
 * Classifies each Unit by the physical quantity it measures and returns a SensorType such as
 * Current or Energy. A single static switch does this, and all scaled variants of a quantity
 * (milli, kilo, mega and so on) share one return, so a unit's magnitude never affects the result.
 * Any unit that is not listed, including Unit.Unknown, yields SensorType.Unknown, so the method
 * never throws. Two units in the same category are not necessarily convertible, because
 * UnitConverter keeps its own table of conversions.
 */
using System.Diagnostics.CodeAnalysis;

namespace Torvavel.Solar.Units
{
    public static class SensorMapper
    {
        [SuppressMessage("ReSharper", "RedundantCaseLabel"),
         SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        public static SensorType GetTypeFromUnit(Unit unit)
        {
            // Stacked case labels fall through to a shared return, so a new scaled unit only needs
            // one more label in its group. If that label is left out, the unit reaches the default
            // branch and gets Unknown.
            switch (unit)
            {
                // Only volt-ampere maps to ApparentPower, since this group has no scaled variants.
                case Unit.ApparentPower_VA:
                    return SensorType.ApparentPower;

                case Unit.Current_mA:
                case Unit.Current_10mA:
                case Unit.Current_100mA:
                case Unit.Current_A:
                case Unit.Current_kA:
                case Unit.Current_MA:
                    return SensorType.Current;

                case Unit.Energy_Ws:
                case Unit.Energy_Wh:
                case Unit.Energy_kWh:
                case Unit.Energy_MWh:
                case Unit.Energy_GWh:
                    return SensorType.Energy;

                case Unit.Frequency_1mHz:
                case Unit.Frequency_10mHz:
                case Unit.Frequency_Hz:
                case Unit.Frequency_kHz:
                case Unit.Frequency_MHz:
                    return SensorType.Frequency;

                case Unit.Insolation_mW_per_m2:
                case Unit.Insolation_10mW_per_m2:
                case Unit.Insolation_100mW_per_m2:
                case Unit.Insolation_W_per_m2:
                case Unit.Insolation_kW_per_m2:
                case Unit.Insolation_MW_per_m2:
                    return SensorType.Insolation;

                case Unit.InsolationEnergy_Ws_per_m2:
                case Unit.InsolationEnergy_Wh_per_m2:
                case Unit.InsolationEnergy_kWh_per_m2:
                    return SensorType.InsolationEnergy;

                case Unit.Power_mW:
                case Unit.Power_W:
                case Unit.Power_10W:
                case Unit.Power_kW:
                case Unit.Power_MW:
                case Unit.Power_GW:
                    return SensorType.Power;

                case Unit.Pressure_mbar:
                case Unit.Pressure_bar:
                case Unit.Pressure_hPa:
                    return SensorType.Pressure;

                case Unit.Resistance_Ohm:
                case Unit.Resistance_hOhm:
                case Unit.Resistance_kOhm:
                case Unit.Resistance_10kOhm:
                case Unit.Resistance_100kOhm:
                case Unit.Resistance_MOhm:
                    return SensorType.Resistance;

                // Celsius and Fahrenheit share a category even though they differ by an offset
                // rather than a factor, because the category ignores how values convert.
                case Unit.Temperature_C:
                case Unit.Temperature_F:
                    return SensorType.Temperature;

                case Unit.Time_ms:
                case Unit.Time_s:
                case Unit.Time_min:
                case Unit.Time_h:
                    return SensorType.Time;

                case Unit.Velocity_m_per_s:
                case Unit.Velocity_km_per_h:
                case Unit.Velocity_mph:
                    return SensorType.Velocity;

                case Unit.Voltage_mV:
                case Unit.Voltage_10mV:
                case Unit.Voltage_100mV:
                case Unit.Voltage_V:
                case Unit.Voltage_kV:
                case Unit.Voltage_MV:
                    return SensorType.Voltage;

                case Unit.Volume_l:
                case Unit.Volume_m3:
                    return SensorType.Volume;

                case Unit.Weight_kg:
                case Unit.Weight_t:
                case Unit.Weight_kt:
                case Unit.Weight_Mt:
                case Unit.Weight_Gt:
                    return SensorType.Weight;

                case Unit.Rotation_rpm:
                    return SensorType.Rotation;

                case Unit.Percent_m:
                case Unit.Percent_c:
                case Unit.Percent_d:
                case Unit.Percent:
                    return SensorType.Percent;

                case Unit.Charge_mAh:
                case Unit.Charge_cAh:
                case Unit.Charge_Ah:
                    return SensorType.Charge;

                case Unit.Currency_m:
                case Unit.Currency_c:
                case Unit.Currency_d:
                case Unit.Currency:
                case Unit.Currency_k:
                case Unit.Currency_Mio:
                case Unit.Currency_Mrd:
                    return SensorType.Currency;

                case Unit.CO2_g_per_kWh:
                case Unit.CO2_10g_per_kWh:
                case Unit.CO2_kg_per_kWh:
                    return SensorType.CO2;

                // This case is listed explicitly, although the default branch would return the
                // same value.
                case Unit.Unknown:
                    return SensorType.Unknown;

                // Catches units with no case here, such as IncomePerWh, IncomePerkWh and the
                // NormEnergy units, which UnitConverter can still convert among themselves.
                default:
                    return SensorType.Unknown;
            }
        }
    }
}
