/*
 * Reads two values from a product's tax category name when it has the form of one character, a
 * plus sign and a number: the character is returned as the tax code and the number as the tourist
 * tax. Names that do not match give the whole name as the code and zero tax. Both methods run the
 * same pattern independently.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Resto.Front.Api.Data.Assortment;

namespace Resto.Front.Api.ETimsFiscalPlugin.Extension
{
    internal static class ProductExtension
    {
        /// <summary>
        /// One character, a literal "+", one to three digits, then an optional "." or "," with up
        /// to two more digits; e.g. "B+2,5" yields "B" and "2,5", while "VAT" or "AB+2" does not
        /// match.
        /// </summary>
        private static readonly string _pattern = @"^(.)\+(\d{1,3}[\.\,]?\d{0,2}?)$";

        private static readonly int _indexOfTouristTax = 2;

        private static readonly int _indexOfCharacterTax = 1;

        internal static decimal GetTouristTax(this IProduct product)
        {
            var match = Regex.Match(product.TaxCategory.Name, _pattern, RegexOptions.Compiled);
            if (!match.Success)
            {
                return decimal.Zero;
            }

            if (match.Groups.Count <= 1)
            {
                return decimal.Zero;
            }

            decimal touristTax;
            // Either mark is the decimal point, whatever the machine locale: "2,5" and "2.5" give 2.5.
            if (decimal.TryParse(match.Groups[_indexOfTouristTax].Value.Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out touristTax))
            {
                return touristTax;
            }

            return decimal.Zero;
        }

        internal static string GetTaxCode(this IProduct product)
        {
            var match = Regex.Match(product.TaxCategory.Name, _pattern, RegexOptions.Compiled);
            if (!match.Success)
            {
                return product.TaxCategory.Name;
            }

            if (match.Groups.Count <= _indexOfCharacterTax)
            {
                return product.TaxCategory.Name;
            }

            return match.Groups[_indexOfCharacterTax].Value;
        }
    }
}
