/*
 * Strips everything except digits and '+' from a phone number, so "+12 (34) 56-7" becomes
 * "+1234567".
 */
using System;
using System.Text.RegularExpressions;

namespace Torvavel.SolarWeb.Infrastructure
{
    public static class StringExtension
    {
        public static string GetSendablePhoneNumber(this string origString)
        {
            return Regex.Replace(origString, "[^+0-9]+", "", RegexOptions.Compiled);
        }
    }
}
