/*
 * Reads each SetupCode element from an embedded XML resource into a CountrySetup array once, in
 * the static constructor, so Setups is filled before its first use. A missing ShortName, Country,
 * Device or ChangeDate becomes an empty string or DateTime.MinValue rather than an error.
 */
namespace Torvavel.Solar.SetupCodeDefinitions
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;

    public static class SetupCodeDefinitions
    {
        public static CountrySetup[] Setups { get; private set; }

        static SetupCodeDefinitions()
        {
            Setups = Parse();
        }

        private static CountrySetup[] Parse()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (Stream stream = assembly.GetManifestResourceStream("Torvavel.Solar.DeviceFamilies.CommonLNDefinitions.SCD.SetupCodeDefinitions.xml"))
            {
                XDocument doc = XDocument.Load(stream);
                // Descendants matches SetupCode elements at any depth and keeps document order.
                return doc.Descendants("SetupCode").Select(ParseSetupCode).ToArray();
            }
        }

        private static CountrySetup ParseSetupCode(XElement element)
        {
            // A missing or non-numeric nr attribute throws here, inside the static constructor, so
            // the type fails to initialise.
            uint number = Convert.ToUInt32(element.Attribute("nr").Value);
            string shortName = GetStringNodeValue(element, "ShortName");
            string country = GetStringNodeValue(element, "Country");
            string device = GetStringNodeValue(element, "Device");

            DateTime changeDate = GetDtNodeValue(element, "ChangeDate");

            return new CountrySetup(number, shortName, country, device, changeDate);
        }

        private static string GetStringNodeValue(XContainer element, string elementName)
        {
            XElement valueElement = element.Element(elementName);
            return valueElement == null ? string.Empty : valueElement.Value;
        }

        private static DateTime GetDtNodeValue(XContainer element, string elementName)
        {
            XElement valueElement = element.Element(elementName);
            var value = DateTime.MinValue;
            if (valueElement == null)
            {
                return value;
            }

            DateTime result;
            // TryParse uses the current culture, and unparsable text such as an empty value falls
            // back to DateTime.MinValue instead of throwing.
            return DateTime.TryParse(valueElement.Value, out result) ? result : value;
        }
    }
}
