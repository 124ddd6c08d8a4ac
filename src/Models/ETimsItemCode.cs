/*
 * Builds the item code sent to eTIMS from a front product. Create reads the product's tags, type
 * and measuring unit, and from them picks a country code, an item type, a package unit and a
 * quantity unit, falling back to defaults where needed. GetCode then joins these with a sequence
 * number padded with zeros to seven characters. The struct cannot be changed once built, and every
 * instance shares the static unit map and default constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.ETimsFiscalPlugin.Enums;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;

namespace Resto.Front.Api.ETimsFiscalPlugin.Models
{
    /// <summary>
    /// Код товара, который отправляется в eTIMS 
    /// </summary>
    internal struct ETimsItemCode
    {
        /// <summary>
        /// The value of a tag in this group supplies the country code; TryGetCountryCode compares
        /// the group name exactly, so case matters.
        /// </summary>
        private const string _defaultGroupTagName = "orgCountryCode";
        private const string _defaultOrgCountryCode = "KE";
        private const string _defaultPkgUnitCode = "OU";

        /// <summary>
        /// Lookup ignores case, so "PCS" and "pcs" both give "U".
        /// </summary>
        private static readonly Dictionary<string, string> _mapTalrodexToETimsUint = 
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "pcs", "U" },
            { "serv", "U" },
            { "l", "L" },
            { "kg", "KG" }
        };

        private ETimsItemCode(ItemTypeCode itemTypeCode, string pkgUnitCode, string qtyUnitCode, string orgCountryCode)
        {
            ItemTypeCode = itemTypeCode;
            PkgUnitCode = pkgUnitCode;
            QtyUnitCode = qtyUnitCode;
            OrgCountryCode = orgCountryCode;
        }

        /// <summary>
        /// Код вида товара
        /// </summary>
        internal ItemTypeCode ItemTypeCode { get; private set; }

        /// <summary>
        /// Код единицы измерения упаковки
        /// </summary>
        internal string PkgUnitCode { get; private set; }

        /// <summary>
        /// Код единицы измерения количества
        /// </summary>
        internal string QtyUnitCode { get; private set; }

        /// <summary>
        /// Код страны
        /// </summary>
        internal string OrgCountryCode { get; private set; }

        /// <summary>
        /// For example, OrgCountryCode "KE", item type value X, PkgUnitCode "OU", QtyUnitCode "U"
        /// and sequenceNumber "15" give "KE" + X + "OUU0000015". PadLeft only adds zeros, so a
        /// sequence number longer than seven characters is kept whole, and a null sequenceNumber
        /// throws.
        /// </summary>
        internal readonly string GetCode(string sequenceNumber)
        {
            return OrgCountryCode + 
                   ItemTypeCode.GetEnumMemberValue() + 
                   PkgUnitCode + 
                   QtyUnitCode + 
                   sequenceNumber.PadLeft(7, '0');
        }

        internal static ETimsItemCode Create(IProduct product)
        {
            var orgCountryCode = TryGetCountryCode(product.ProductTags);
            // A missing tag list, an empty list, no matching tag and an empty tag value all fall
            // back to "KE".
            if (string.IsNullOrEmpty(orgCountryCode))
            {
                orgCountryCode = _defaultOrgCountryCode;
            }

            var itemTypeCode = GetItemTypeCode(product.Type);
            var pkgUnitCode = _defaultPkgUnitCode;
            var qtyUnitCode = GetQtyUnitCode(product);
            
            return new ETimsItemCode(itemTypeCode, pkgUnitCode, qtyUnitCode, orgCountryCode);
        }

        private static string GetQtyUnitCode(IProduct product)
        {
           
            return MapUnit(product.MeasuringUnitName);
        }
        
        /// <summary>
        /// A null unit name makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static string MapUnit(string talrodexUnit)
        {
            if (_mapTalrodexToETimsUint.TryGetValue(talrodexUnit, out var etimsUnit))
                return etimsUnit;

            // An unknown unit falls back to the value of whichever entry the dictionary enumerates
            // first.
            return _mapTalrodexToETimsUint.FirstOrDefault().Value;
        }

        private static string TryGetCountryCode(IReadOnlyList<IProductTag> productTags)
        {
            if (productTags is null)
            {
                return string.Empty;
            }

            if (productTags.Count == 0)
            {
                return string.Empty;
            }

            // Takes the first tag whose group name matches; the null-conditional skips tags that
            // have no group.
            var tag = productTags.FirstOrDefault(x => x.Group?.Name == _defaultGroupTagName);
            return tag?.Value ?? string.Empty;
        }

        /// <summary>
        /// Dish and Modifier share one code, Service maps to Service, and Goods or any other type
        /// maps to RawMaterial.
        /// </summary>
        private static ItemTypeCode GetItemTypeCode(ProductType productType)
        {
            switch (productType)
            {
                case ProductType.Dish:
                    return ItemTypeCode.ProductOrDishOrModifierOrCompound;
                case ProductType.Service:
                    return ItemTypeCode.Service;
                case ProductType.Modifier:
                    return ItemTypeCode.ProductOrDishOrModifierOrCompound;
                case ProductType.Goods:
                    return ItemTypeCode.RawMaterial;
                default:
                    return ItemTypeCode.RawMaterial;
            }
        }
    }
}
