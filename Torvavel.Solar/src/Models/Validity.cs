namespace Torvavel.Solar.Models
{
    /// <summary>
    /// Specifies the validity of values transmitted by the Solar API
    /// </summary>
    public enum Validity
    {
        Valid = 0,
        ManualStandby = 1,
        NotAvailable = 2,
        Calculated = 3,
        Error = 4,
        SensorError = 5
    }
}
