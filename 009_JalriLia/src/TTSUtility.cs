using System;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Linq;

namespace JalriLia
{
    /// <summary>
    /// Utility class for supporting textual translation to new form.
    /// </summary>
    public class TTSUtility
    {

        #region Regural expressions
        /// <summary>
        /// A token is a euro, real, ruble, dollar-sign or yuan amount that always carries exactly
        /// two decimals after its separator. Amounts without decimals are not picked up by this
        /// pattern.
        /// </summary>
        private static Regex _currencyTokens = new Regex(@"\s?[0-9]+(,[0-9][0-9])\s?\€|R\$\s?[0-9]+(\,[0-9][0-9])|[0-9]+(\,[0-9][0-9])p\.|\$\s?[0-9]+(\.[0-9][0-9])|\¥\s?[0-9]+(\.[0-9][0-9])");
        /// <summary>
        /// The validators anchor the whole trimmed token, and their decimal group is optional so a
        /// single value can also be passed without cents.
        /// </summary>
        private static Regex _currencyValidator_EU = new Regex(@"^[0-9]+(\,[0-9][0-9])?\s?\€$");
        private static Regex _currencyValidator_Br = new Regex(@"^R\$\s?[0-9]+(\,[0-9][0-9])?$");
        private static Regex _currencyValidator_Ru = new Regex(@"^[0-9]+(\,[0-9][0-9])?p\.$");
        private static Regex _currencyValidator_Mx = new Regex(@"^\$\s?[0-9]+(\.[0-9][0-9])?$");
        private static Regex _currencyValidator_Cn = new Regex(@"^\¥\s?[0-9]+(\.[0-9][0-9])?$");
        #endregion

        #region ReplaceCurrencyValuesWithTTSFriendlyString method
        /// <summary>
        /// Searches the textual content for tokens that represent currency values and translates them into a human friendly string.
        /// </summary>
        /// <param name="currencyName">Name of the currency.</param>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        public static string ReplaceCurrencyValuesWithTTSFriendlyString(string currencyName, string content)
        {
            // The count is discarded; this overload only returns the rewritten text.
            int changeCount = 0;

            return ReplaceCurrencyValuesWithTTSFriendlyString(currencyName, content, ref changeCount);
        }

        /// <summary>
        /// Searches the textual content for tokens that represent currency values and translates them into a human friendly string.
        /// </summary>
        /// <param name="currencyName">Name of the currency.</param>
        /// <param name="content">The content.</param>
        /// <param name="changeCount">The change count.</param>
        /// <returns></returns>
        public static string ReplaceCurrencyValuesWithTTSFriendlyString(string currencyName, string content, ref int changeCount)
        {
            bool isContentModified = false;
            string modifiedValue = string.Empty;

            // it is possible that the content is encoded in a method that will change the currency symbol
            // that is typically encoded in the content so we need to fix that here first
            content = FixCharacterEncoding(content);
            // MatchCollection
            // Represents the set of successful matches found by iteratively applying a Regex pattern to the input string.
            MatchCollection matches = _currencyTokens.Matches(content);

            // The matches are taken from the normalised content before any replacement is made, and
            // rewritten from the last to the first so that each one's index still holds.
            foreach (Match match in matches.Cast<Match>().Reverse())
            {
                string currencyValue = match.Value;

                // Exceptions from parsing are not caught on this path, so an amount whose digits
                // overflow an int throws to the caller.
                modifiedValue = GetTTSFriendlyString(currencyName, currencyValue, ref isContentModified);

                if (isContentModified)
                {
                    // Only this match is rewritten; the space that the euro pattern may take before
                    // the amount is kept.
                    content = content.Remove(match.Index, match.Length).Insert(match.Index, currencyValue.Substring(0, currencyValue.Length - currencyValue.TrimStart().Length) + modifiedValue);
                    // changeCount is added to, not reset, so a caller can total changes across
                    // several calls.
                    changeCount = changeCount + 1;
                }
            }

            return content;
        }

        #endregion

        #region GetTTSFriendlyString methods
        /// <summary>
        /// Gets the TTS friendly string.
        /// </summary>
        /// <param name="currencyValue">The currency value.</param>
        /// <param name="isContentModified">if set to <c>true</c> [is content modified].</param>
        /// <returns></returns>
        /// <remarks>Country/culture unspecified, so this will try to convert it into a string based on our 
        /// levels of supported languages. Values with the '$' unit are left unchanged, as they need a currency name.
        /// </remarks>
        public static string GetTTSFriendlyString(string currencyValue, ref bool isContentModified)
        {
            string modifiedValue = string.Empty;
            try
            {
                // An empty currency name means a dollar-sign amount never matches the peso rule
                // and is returned as it is.
                modifiedValue = GetTTSFriendlyString(string.Empty, currencyValue, ref isContentModified);
            }
            catch
            {
                // mask off exceptions.
                isContentModified = false;
                // On any failure the input is returned untouched and reported as unmodified.
                modifiedValue = currencyValue;
            }

            return modifiedValue;
        }

        /// <summary>
        /// Gets the TTS friendly string.
        /// </summary>
        /// <param name="currencyName">Name of the currency.</param>
        /// <param name="currencyValue">The currency value.</param>
        /// <returns></returns>
        public static string GetTTSFriendlyString(string currencyName, string currencyValue)
        {
            // The modified flag is local and never returned to the caller.
            bool isContentModified = false;

            try
            {
                // this is the version that doesnt pass back if the content is modified so simply ignore that modifier.
                return GetTTSFriendlyString(currencyName, currencyValue, ref isContentModified);
            }
            catch
            {
                // mask off exceptions
                return currencyValue;
            }

        }

        /// <summary>
        /// Gets the TTS friendly string.
        /// </summary>
        /// <param name="currencyName">Name of the currency.</param>
        /// <param name="currencyValue">The currency value.</param>
        /// <param name="isContentModified">if set to <c>true</c> [is content modified].</param>
        /// <returns></returns>
        /// <remarks>The translation supports euro, real, ruble, peso and yuan values. The value is expected 
        /// without a thousands seperator.
        /// </remarks>
        public static string GetTTSFriendlyString(string currencyName, string currencyValue, ref bool isContentModified)
        {
            // Surrounding whitespace, including the leading space the token pattern may capture,
            // is removed before the anchored validators run.
            currencyValue = currencyValue.Trim();
            // This is normalised again because the method is public and may be called without the
            // scan above.
            currencyValue = FixCharacterEncoding(currencyValue);

            #region Euro support
            
                // rule check for euro disctrutions.
                if (_currencyValidator_EU.IsMatch(currencyValue))
                {
                    // Example: "12,50 €" becomes "12 euro and 50 cent"; the singular and plural
                    // names are the same for euro.
                    isContentModified = true;
                    return TranslateAs_unit_name_and_decimal_name("€", "euro", "euro", ",", "and", "cent", "cent", currencyValue);
                }

                #endregion

            #region Brazil support

            // rule check for Brazilian disctrutions.
            if (_currencyValidator_Br.IsMatch(currencyValue))
            {
                isContentModified = true;
                // Example: "R$ 1,01" becomes "1 real and 1 centavo".
                return TranslateAs_unit_name_and_decimal_name("R$", "real", "reais", ",", "and", "centavo", "centavos", currencyValue);
            }

            #endregion

            #region Russian support
            // rule check for Russian disctrutions.
            if (_currencyValidator_Ru.IsMatch(currencyValue))
            {
                isContentModified = true;
                // Ruble amounts are written with a trailing "p.", which is also why the Cyrillic
                // letter is mapped to a Latin p.
                return TranslateAs_unit_name_and_decimal_name("p.", "ruble", "rubles", ",", "and", "kopek", "kopeks", currencyValue);
            }

            #endregion

            #region Mexican support
            // rule check for Mexican disctrutions.
            if (_currencyValidator_Mx.IsMatch(currencyValue) && IsMexicanCurrency(currencyName))
            {
                isContentModified = true;
                return TranslateAs_unit_name_and_decimal_name("$", "peso", "pesos", ".", "and", "centavo", "centavos", currencyValue);
            }

            #endregion

            #region Chinese support

            // rule check for Chinese (CNY) disctrutions.
            if (_currencyValidator_Cn.IsMatch(currencyValue))
            {
                isContentModified = true;
                // Yuan amounts are read out as yuan, jiao and fen digits rather than through a
                // unit and decimal name.
                return TranslateToChineseFormat(currencyValue);
            }

            #endregion

            // returns the string unchanged
            isContentModified = false;
            return currencyValue;
        }
        #endregion

        #region Support methods

        /// <summary>
        /// Sometimes the encoding of the content results in a diferent currency symbol so fix that here
        /// </summary>
        /// <param name="currencyValue">The currency value.</param>
        /// <returns></returns>
        private static string FixCharacterEncoding(string currencyValue)
        {
            // The full-width yen sign is folded into "¥".
            currencyValue = currencyValue.Replace("￥", "¥");
            // The Cyrillic "р" is folded into the Latin "p" only where it follows a digit and is
            // followed by a dot, as in a ruble amount.
            currencyValue = Regex.Replace(currencyValue, @"(?<=[0-9])р(?=\.)", "p");

            return currencyValue;
        }

        /// <summary>
        /// translates this format [¥01.45]
        /// </summary>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        private static string TranslateToChineseFormat(string content)
        {
            // get unit(yuan)
            // get decimal (jiao)
            string stripped = content.Replace("¥", string.Empty);
            // The digits before the dot are the yuan.
            string unit = stripped.Split(".".ToCharArray())[0];
            // A value with no dot is treated as having "00" in the two digits after it, so the
            // indexing below always has two characters.
            string jiao = stripped.Contains(".") ? stripped.Split(".".ToCharArray())[1] : "00";
            string t = string.Empty;

            // Example: "¥12.05" gives "12 yuan" here and " 5 fen" below, so the result is "12 yuan
            // 5 fen".
            if (int.Parse(unit) > 0)
            {
                t += unit.Trim() + " yuan";
            }
            else if (int.Parse(unit) == 0 && int.Parse(jiao) == 0)
            {
                // this means check nil
                t = "0 yuan";
            }

            // The first decimal digit is the jiao count and the second is the fen count. Zero
            // digits are left out, so "¥0.30" gives "3 jiao".
            char c = jiao[0];

            if (int.Parse(c.ToString()) > 0)
            {
                t = t + " " + jiao[0] + " jiao";
            }

            if (int.Parse(jiao[1].ToString()) > 0)
            {
                t = t + " " + jiao[1] + " fen";

            }
            return t.Trim();
        }

        /// <summary>
        /// Translates a format where the currency culture specifies a form like this. 
        /// [[unit symbol][unit]...[decimal symbol][decimal][thousands seperator][separator]]
        /// </summary>
        /// <param name="currencySymbol">The currency symbol.</param>
        /// <param name="unitName">Name of the unit.</param>
        /// <param name="pluralUnitName">Name of the plural unit.</param>
        /// <param name="separatorSymbol">The separator symbol.</param>
        /// <param name="separatorName">Name of the separator.</param>
        /// <param name="decimalName">Name of the decimal.</param>
        /// <param name="pluralDecimalName">Name of the plural decimal.</param>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        private static string TranslateAs_unit_name_and_decimal_name(string currencySymbol, string unitName, string pluralUnitName, string separatorSymbol, string separatorName, string decimalName, string pluralDecimalName, string content)
        {
            // for this culture the decimal ruler is part of the unit value after the decimal seperator and the 
            // unit is before it we need to remove the unit symbol
            int unitValue = 0;
            int decimalValue = 0;

            // so we first remove unit symbol
            string unitAndDecimal = content.Replace(currencySymbol, string.Empty);
            
            // and then split the unit from the decimal
            string[] parts;
            // Without the separator the whole remainder is the unit value and the decimal stays 0.
            if (unitAndDecimal.Contains(separatorSymbol))
            {
                parts = unitAndDecimal.Split(separatorSymbol.ToCharArray());

                // With any other number of parts both values stay 0, which is read out as nil.
                if (parts.Count() == 2)
                {
                    unitValue = int.Parse(parts[0].Trim());
                    // int.Parse accepts leading and trailing whitespace, so a space left before
                    // the removed symbol does not fail here.
                    decimalValue = int.Parse(parts[1]);
                }
            }
            else
            {
                unitValue = int.Parse(unitAndDecimal);
            }

            // the output part
            string output = string.Empty;
            // A unit of exactly 1 takes the singular name; 2 and above take the plural.
            if (unitValue > 0)
            {
                if (unitValue > 1)
                {
                    output = string.Format("{0} {1}", unitValue, pluralUnitName);
                }
                else
                {
                    output = string.Format("{0} {1}", unitValue, unitName);
                }

            }
            else if (unitValue == 0 && decimalValue == 0)
            {
                // this means check nil
                output = string.Format("{0} {1}", unitValue, unitName);
            }

            // The decimal part is read as a whole number, so "05" gives 5 and "50" gives 50.
            if (decimalValue > 0)
            {
                // The separator word is added only when a unit part exists, so "0,50 €" becomes
                // "50 cent".
                if (output.Length > 0)
                {
                    output = string.Format("{0} {1}", output, separatorName);
                }

                if (decimalValue > 1)
                {
                    output = string.Format("{0} {1} {2}", output, decimalValue, pluralDecimalName);
                }
                else
                {
                    output = string.Format("{0} {1} {2}", output, decimalValue, decimalName);
                }
            }

            return output.Trim();
        }

        private static bool IsMexicanCurrency(string currencyName)
        {

            // Only the exact, case-sensitive names "MXN" and "Mexico" count; null and empty names
            // never match.
            return !string.IsNullOrEmpty(currencyName) && currencyName.Length > 1 && (string.Compare(currencyName, "MXN") == 0 || string.Compare(currencyName, "Mexico") == 0);
        }
        #endregion
    }
}
