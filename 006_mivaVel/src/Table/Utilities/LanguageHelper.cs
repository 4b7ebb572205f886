using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace mivaVel.Table.Utilities
{
    /// <summary>
    /// Static utility methods for language codes and text content.
    /// </summary>
    public class LanguageHelper
    {
        /// <summary>
        /// Make sure we have SDA language code that is the same for backend and here. Mainly return all country code 
        /// from (like en_US and en_us) to en_us.
        /// </summary>
        /// <param name="countryCode">en_US, en_us, en-CA, fr-CA etc. acutally convert _ to - and convert all to lower case.</param>
        /// <returns>Return the generalized language country code.</returns>
        public static string GeneralizeCountryCode(String countryCode)
        {
            // For example, "en_US" becomes "en-us".
            var generalizedCode = countryCode.Replace("_", "-");
            // ToLower uses the current culture.
            generalizedCode = generalizedCode.ToLower();  
            return generalizedCode;
            
        }

        /// <summary>
        /// Determines if the ocntent has any Arabic characters. This is done becuase Arabic characters look 
        /// wrong when textwrapping is enabled on a screen.
        /// </summary>
        /// <param name="text">Text content to examine.</param>
        /// <returns>True if the content has any Arabic characters.</returns>
        public static bool ContainsArabicCharacters(String text)
        {
            // The pattern matches any character in the Arabic Unicode block.
            var rgx = new Regex(@"\p{IsArabic}+");
            return rgx.IsMatch(text);
        }

    }
}
