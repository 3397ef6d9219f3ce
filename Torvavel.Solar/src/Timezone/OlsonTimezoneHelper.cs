namespace Torvavel.Solar.Timezone
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Helper class to get windows timezones and olson timezones in combination. 
    /// </summary>
    public static class OlsonTimezoneHelper
    {
        public static readonly IList<TimeZoneInfo> TimeZones;

        private static readonly IList<string> ExistingTimeZones = TimeZoneInfo.GetSystemTimeZones().Select(x => x.Id).ToList();

        /// <summary>
        /// Returns the olson timezone for the Windows Operating system <see cref="TimeZoneInfo"/> as mapped in the xml file windowsZones.xml
        /// </summary>
        /// <param name="timeZoneDotNetId">The id (<see cref="TimeZoneInfo.Id"/> used in the .NET Framework</param>
        /// <returns>The olson timezone</returns>
        public static string GetOlsonTimezoneByTimezoneInfoId(TimeZoneInfo timeZoneDotNetId)
        {
            return (from x in XDocument.Load(typeof(OlsonTimezoneHelper).Assembly.GetManifestResourceStream("Torvavel.Solar.Timezone.windowsZones.xml")).Descendants("mapZone") where x.Attribute("other").Value == timeZoneDotNetId.Id select x.Attribute("type").Value).FirstOrDefault();
        }

        /// <summary>
        /// Returns the <see cref="TimeZoneInfo"/> by a provided timezone definition string for the Olson timezone database
        /// </summary>
        /// <param name="olsonTimezone">The timezone definition string as used in the olson in the olson timezone database e.g. "Europe/London"</param>
        /// <returns>The timezone info if found. Otherwise null</returns>
        public static TimeZoneInfo GetTimezoneInfoIdByOlsonTimezone(string olsonTimezone)
        {
            var timeZoneInfoId = (from x in XDocument.Load(typeof(OlsonTimezoneHelper).Assembly.GetManifestResourceStream("Torvavel.Solar.Timezone.windowsZones.xml")).Descendants("mapZone") where x.Attribute("type").Value.ToLower() == olsonTimezone.ToLower() select x.Attribute("other").Value).FirstOrDefault();
            return timeZoneInfoId == null ? null : TimeZoneInfo.FindSystemTimeZoneById(timeZoneInfoId);
        }

        static OlsonTimezoneHelper()
        {
            TimeZones = (from x in (from x in XDocument.Load(typeof(OlsonTimezoneHelper).Assembly.GetManifestResourceStream("Torvavel.Solar.Timezone.windowsZones.xml")).Descendants("mapZone") select x.Attribute("other").Value).Distinct() where ExistingTimeZones.Contains(x) select TimeZoneInfo.FindSystemTimeZoneById(x)).OrderBy(tzi => tzi.BaseUtcOffset).ToList();
        }
    }
}
