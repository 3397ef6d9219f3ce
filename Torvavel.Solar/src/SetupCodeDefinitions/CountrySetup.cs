/*
 * Immutable record of one setup code, holding its number, short name, country, device and change
 * date, all set once by the constructor.
 */
namespace Torvavel.Solar.SetupCodeDefinitions
{
    using System;

    public class CountrySetup
    {
        public readonly uint Number;
        public readonly string ShortName;
        public readonly string Country;
        public readonly string Device;
        /// <summary>
        /// DateTime.MinValue when SetupCodeDefinitions finds no parsable date.
        /// </summary>
        public readonly DateTime ChangeDate;

        public CountrySetup(uint number, string shortName, string country, string device, DateTime changeDate)
        {
            this.Number = number;
            this.ShortName = shortName;
            this.Country = country;
            this.Device = device;
            this.ChangeDate = changeDate;
        }
    }
}
