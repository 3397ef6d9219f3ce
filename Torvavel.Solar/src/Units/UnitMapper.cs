/*
 * Translates 16-bit unit codes to Unit values and back through one lookup table, filled once by
 * the static constructor. In the table the high byte selects the quantity and the low nibble the
 * scale, with 0x04 as the base step. GetUnit clears bits 0x00F0 before looking up a code.
 * GetBaseUnit builds a code from a quantity byte and passes it to GetUnit, while GetValue searches
 * the same table in reverse.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torvavel.Solar.Units
{
    public static class UnitMapper
    {
        /// <summary>
        /// Written only in the static constructor. Keys must keep bits 0x00F0 clear, because
        /// GetUnit clears those bits before lookup and a key with them set could never match.
        /// </summary>
        private static readonly Dictionary<ushort, Unit> UnitMap;

        static UnitMapper()
        {
            UnitMap = new Dictionary<ushort, Unit>();

            UnitMap[0x0102] = Unit.Energy_Ws;
            UnitMap[0x0104] = Unit.Energy_Wh;
            UnitMap[0x0107] = Unit.Energy_kWh;
            UnitMap[0x010a] = Unit.Energy_MWh;
            UnitMap[0x010d] = Unit.Energy_GWh;
            UnitMap[0x1101] = Unit.Voltage_mV;
            UnitMap[0x1102] = Unit.Voltage_10mV;
            UnitMap[0x1103] = Unit.Voltage_100mV;
            UnitMap[0x1104] = Unit.Voltage_V;
            UnitMap[0x1107] = Unit.Voltage_kV;
            UnitMap[0x110a] = Unit.Voltage_MV;
            UnitMap[0x1b01] = Unit.Insolation_mW_per_m2;
            UnitMap[0x1b02] = Unit.Insolation_10mW_per_m2;
            UnitMap[0x1b03] = Unit.Insolation_100mW_per_m2;
            UnitMap[0x1b04] = Unit.Insolation_W_per_m2;
            UnitMap[0x1b07] = Unit.Insolation_kW_per_m2;
            UnitMap[0x1b0a] = Unit.Insolation_MW_per_m2;
            UnitMap[0x1001] = Unit.Current_mA;
            UnitMap[0x1002] = Unit.Current_10mA;
            UnitMap[0x1003] = Unit.Current_100mA;
            UnitMap[0x1004] = Unit.Current_A;
            UnitMap[0x1007] = Unit.Current_kA;
            UnitMap[0x100a] = Unit.Current_MA;
            UnitMap[0x1404] = Unit.Temperature_C;
            UnitMap[0x1504] = Unit.Temperature_F;
            UnitMap[0xf004] = Unit.CO2_kg_per_kWh;
            UnitMap[0x0704] = Unit.Velocity_km_per_h;
            UnitMap[0x1a04] = Unit.Currency;
            UnitMap[0x0804] = Unit.Velocity_mph;
            UnitMap[0x0c01] = Unit.Pressure_mbar;
            UnitMap[0x0c04] = Unit.Pressure_bar;
            UnitMap[0x0e01] = Unit.Power_mW;
            UnitMap[0x0e04] = Unit.Power_W;
            UnitMap[0x0e05] = Unit.Power_10W;
            UnitMap[0x0e07] = Unit.Power_kW;
            UnitMap[0x0e0a] = Unit.Power_MW;
            UnitMap[0x0304] = Unit.Volume_l;
            UnitMap[0x0404] = Unit.Volume_m3;
            UnitMap[0x0604] = Unit.Velocity_m_per_s;
            UnitMap[0x0a02] = Unit.Percent_c;
            UnitMap[0x0a04] = Unit.Percent;
            UnitMap[0x0d04] = Unit.Pressure_hPa;
            UnitMap[0x1204] = Unit.Resistance_Ohm;
            UnitMap[0x1206] = Unit.Resistance_hOhm;
            UnitMap[0x1207] = Unit.Resistance_kOhm;
            UnitMap[0x1208] = Unit.Resistance_10kOhm;
            UnitMap[0x1209] = Unit.Resistance_100kOhm;
            UnitMap[0x120a] = Unit.Resistance_MOhm;
            UnitMap[0x1302] = Unit.Frequency_10mHz;
            UnitMap[0x1304] = Unit.Frequency_Hz;
            UnitMap[0x1307] = Unit.Frequency_kHz;
            UnitMap[0x130a] = Unit.Frequency_MHz;
            UnitMap[0x1804] = Unit.Weight_kg;
            UnitMap[0x1807] = Unit.Weight_t;
            // 0x1807 and 0x1904 both give Weight_t, and 0x5c04 and 0x1d04 both give
            // InsolationEnergy_Wh_per_m2, so GetValue returns only one of the two keys for such a
            // unit.
            UnitMap[0x1904] = Unit.Weight_t;
            UnitMap[0x5c04] = Unit.InsolationEnergy_Wh_per_m2;
            UnitMap[0x5c07] = Unit.InsolationEnergy_kWh_per_m2;
            UnitMap[0x1d04] = Unit.InsolationEnergy_Wh_per_m2;
            UnitMap[0x2004] = Unit.Time_h;
            UnitMap[0x2104] = Unit.Time_min;
            UnitMap[0x2204] = Unit.Time_s;
            UnitMap[0x2504] = Unit.Rotation_rpm;
            UnitMap[0x2604] = Unit.Charge_Ah;
            UnitMap[0x2804] = Unit.ApparentPower_VA;
            UnitMap[0x2904] = Unit.ReactivePower_var;
            UnitMap[0x2a04] = Unit.PercentPerSecond;
            UnitMap[0x2b04] = Unit.PercentPerHertz;
            UnitMap[0x2c04] = Unit.Cycles;

            // Gives Unknown a code, so GetValue(Unit.Unknown) returns 0xff0f instead of throwing;
            // this key passes the mask unchanged.
            UnitMap[0xff0f] = Unit.Unknown;
        }

        /// <summary>
        /// For example, 0x11 becomes 0x1104, which is Voltage_V, while 0xFF becomes 0xFF04, which
        /// has no entry and yields Unknown.
        /// </summary>
        public static Unit GetBaseUnit(byte unitId)
        {
            return GetUnit((ushort)((unitId << 8) | 0x04));
        }

        public static Unit GetUnit(ushort unitId)
        {
            // Codes that differ only in bits 4 to 7 share a unit, so 0x1184 and 0x1104 both yield
            // Voltage_V; any code left unmapped yields Unknown.
            unitId &= 0xFF0F;
            Unit result;
            return UnitMap.TryGetValue(unitId, out result) ? result : Unit.Unknown;
        }

        public static ushort GetValue(Unit unit)
        {
            // Scans the table linearly. First throws InvalidOperationException when no key maps to
            // the unit, and for a unit with two keys the result follows dictionary enumeration
            // order.
            return UnitMap.First(um => um.Value == unit).Key;
        }
    }
}
