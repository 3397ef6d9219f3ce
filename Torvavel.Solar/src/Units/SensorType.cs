/*
 * Lists the physical quantities a sensor can report. Unknown is 0 and the rest count up implicitly
 * from 1, so inserting a member shifts every later value.
 */
namespace Torvavel.Solar.Units
{
    public enum SensorType
    {
        Unknown = 0,
        Energy,
        Voltage,
        Insolation,
        Current,
        Temperature,
        CO2,
        Velocity,
        Pressure,
        Power,
        Volume,
        Percent,
        Resistance,
        Frequency,
        Weight,
        InsolationEnergy,
        Time,
        Rotation,
        Charge,
        ApparentPower,
        Currency
    }
}
