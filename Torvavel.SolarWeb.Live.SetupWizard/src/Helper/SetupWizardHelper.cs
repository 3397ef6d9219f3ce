/*
 * Builds the URLs the wizard opens on a discovered device. A device in config mode gets the wizard
 * page with the local language, currency and Olson time zone as query parameters, and any other
 * device gets its root page with just a language. Unsupported languages fall back to "en".
 */
using System;
using System.Globalization;
using System.Linq;
using Torvavel.Solar.Timezone;
using Torvavel.SolarWeb.Live.SetupWizard.Model;

namespace Torvavel.SolarWeb.Live.SetupWizard.Helper
{
    public static class SetupWizardHelper
    {
        private static readonly string[] SupportedLanguages = { "cs", "da", "de", "el", "en", "es", "fr", "hu", "it", "nl", "pl", "ru", "se", "sk", "tr"};

        public static string AddLanguageToUrl(string baseUrl, string lang)
        {
            lang = GetLanguageOrDefault(lang);
            return String.Format("{0}?lang={1}", baseUrl, lang);
        }

        public static string CreateWizardUrl(DaloBroadcastInfo daloBroadcastInfo, string lang, bool isEasy)
        {
            // Without an address there is no URL to build, so the empty string is returned and
            // callers have to check for it.
            if (daloBroadcastInfo == null || daloBroadcastInfo.IPAddress == null)
                return String.Empty;

            var app = "true";

            var currency = GetCurrentCurrency();
            
            var timeZone = OlsonTimezoneHelper.GetOlsonTimezoneByTimezoneInfoId(System.TimeZoneInfo.Local);

            var wizardUrl = String.Format("http://{0}/", daloBroadcastInfo.IPAddress);

            if (daloBroadcastInfo.IsConfigMode)
            {
                wizardUrl += String.Format("wizard?lang={0}&app={1}&easy={2}&currency={3}&timezone={4}", GetLanguageOrDefault(lang), app, isEasy.ToString().ToLower(), currency, timeZone);
            }
            else
            {
                wizardUrl = AddLanguageToUrl(wizardUrl, lang);
            }

            return wizardUrl;
        }

        private static string GetCurrentCurrency()
        {
            var currency = "EUR";
            try
            {
                // Falls back to "EUR" when no region can be built from the current culture.
                var regional = new RegionInfo(CultureInfo.CurrentCulture.LCID);
                currency = regional.ISOCurrencySymbol;
            }
            catch (Exception)
            {
            }

            return currency;
        }

        private static string GetLanguageOrDefault(string lang)
        {
            // Matching is exact and case-sensitive, so "DE" and null both give "en".
            return SupportedLanguages.Contains(lang)? lang : "en";
        }
    }
}
