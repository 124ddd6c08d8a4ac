/*
 * Models one item line for JSON exchange, with two uses: sale lines built from cheque sales, with
 * tourist tax stripped from the price and sum, and catalog items built from products for
 * registration. Properties have private setters, so values come only from the three constructors.
 * Any property left null is dropped from the JSON. Two instances are equal when their item code,
 * tax code and name match; all other fields are ignored for equality.
 */
using Newtonsoft.Json;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.ETimsFiscalPlugin.Enums;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using System;
using System.Collections.Generic;

namespace Resto.Front.Api.ETimsFiscalPlugin.Models
{
    internal class SalesItem : IEquatable<SalesItem>
    {
        /// <summary>
        /// Newtonsoft uses this constructor when deserializing and binds each parameter to the JSON
        /// property of the same name, ignoring case. Renaming a parameter away from its property
        /// name (for example itemTypeCode) would leave that value unset after deserialization.
        /// </summary>
        [JsonConstructor]
        private SalesItem(
            ItemTypeCode itemTypeCode,
            long initialStock,
            string pkgUnitCode,
            string qtyUnitCode,
            string orgCountryCode,
            string itemCode,
            double? qty,
            int? pkg,
            decimal? unitPrice,
            decimal? amount,
            decimal? discountAmount,
            int? itemSeq,
            string itemClassCode,
            string taxCode,
            decimal? taxAmount,
            decimal? taxableAmount,
            string qtyCode,
            string pkgCode,
            int? itemId,
            string name,
            int? discountRate,
            int? discount
            )
        {
            InitialStock = initialStock;
            PkgUnitCode = pkgUnitCode;
            QtyUnitCode = qtyUnitCode;
            ItemType = itemTypeCode;
            OrgCountryCode = orgCountryCode;
            ItemCode = itemCode;
            Qty = qty;
            Pkg = pkg;
            UnitPrice = unitPrice;
            Amount = amount;
            DiscountAmount = discountAmount;
            ItemSeq = itemSeq;
            ItemClassCode = itemClassCode;
            TaxCode = taxCode;
            TaxAmount = taxAmount;
            TaxableAmount = taxableAmount;
            QtyCode = qtyCode;
            PkgCode = pkgCode;
            ItemId = itemId;
            Name = name;
            DiscountRate = discountRate;
            Discount = discount;
        }

        /// <summary>
        /// Used for sale lines: only code, quantity, package, price, amount, discount and tax code
        /// are set. Every other property stays null, so it is omitted from the serialized JSON.
        /// </summary>
        private SalesItem(
            string itemCode,
            double qty,
            int pkg,
            decimal unitPrice,
            decimal amount,
            decimal discountAmount,
            string taxCode)
        {
            DiscountAmount = discountAmount;
            UnitPrice = unitPrice;
            ItemCode = itemCode;
            TaxCode = taxCode;
            Amount = amount;
            Qty = qty;
            Pkg = pkg;
        }

        /// <summary>
        /// Used for catalog registration. Quantity, amount, discount and tax amounts stay null and
        /// are therefore left out of the JSON.
        /// </summary>
        private SalesItem(
            string name,
            string orgCountryCode,
            decimal unitPrice,
            ItemTypeCode itemTypeCode,
            string taxCode,
            string qtyUnitCode,
            string pkgUnitCode,
            string itemClassCode,
            long initialStock,
            string itemCode)
        {
            OrgCountryCode = orgCountryCode;
            ItemClassCode = itemClassCode;
            InitialStock = initialStock;
            QtyUnitCode = qtyUnitCode;
            PkgUnitCode = pkgUnitCode;
            ItemType = itemTypeCode;
            UnitPrice = unitPrice;
            ItemCode = itemCode;
            TaxCode = taxCode;
            Name = name;
        }

        /// <summary>
        /// Nullable even though the constructors take a long, so that sale lines, which never set
        /// it, serialize without an initialStock field.
        /// </summary>
        [JsonProperty("initialStock", NullValueHandling = NullValueHandling.Ignore)]
        public long? InitialStock { get; private set; }

        [JsonProperty("pkgUnitCode", NullValueHandling = NullValueHandling.Ignore)]
        public string PkgUnitCode { get; private set; }

        [JsonProperty("qtyUnitCode", NullValueHandling = NullValueHandling.Ignore)]
        public string QtyUnitCode { get; private set; }

        [JsonProperty("orgCountryCode", NullValueHandling = NullValueHandling.Ignore)]
        public string OrgCountryCode { get; private set; }

        [JsonProperty("itemTypeCode", NullValueHandling = NullValueHandling.Ignore)]
        public ItemTypeCode? ItemType { get; private set; }

        [JsonProperty("itemCode", NullValueHandling = NullValueHandling.Ignore)]
        public string ItemCode { get; private set; }

        /// <summary>
        /// 수량
        /// </summary>
        [JsonProperty("qty", NullValueHandling = NullValueHandling.Ignore)]
        public double? Qty { get; private set; }

        /// <summary>
        /// 포장 수량
        /// </summary>
        [JsonProperty("pkg", NullValueHandling = NullValueHandling.Ignore)]
        public int? Pkg { get; private set; }

        /// <summary>
        /// 단가
        /// </summary>
        [JsonProperty("unitPrice", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? UnitPrice { get; private set; }

        /// <summary>
        /// 가격
        /// </summary>
        [JsonProperty("amount", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Amount { get; private set; }

        /// <summary>
        /// 할인금액
        /// </summary>
        [JsonProperty("discountAmount", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? DiscountAmount { get; private set; }

        /// <summary>
        /// 품목 고유 번호
        /// </summary>
        [JsonProperty("itemSeq", NullValueHandling = NullValueHandling.Ignore)]
        public int? ItemSeq { get; private set; }

        /// <summary>
        /// 품목 분류 코드
        /// </summary>
        [JsonProperty("itemClassCode", NullValueHandling = NullValueHandling.Ignore)]
        public string ItemClassCode { get; private set; }

        /// <summary>
        /// 세금 코드
        /// </summary>
        [JsonProperty("taxCode", NullValueHandling = NullValueHandling.Ignore)]
        public string TaxCode { get; private set; }

        /// <summary>
        /// 세금 금액
        /// </summary>
        [JsonProperty("taxAmount", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TaxAmount { get; private set; }

        [JsonProperty("taxableAmount", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TaxableAmount { get; private set; }

        /// <summary>
        /// 수량 단위 코드
        /// </summary>
        [JsonProperty("qtyCode", NullValueHandling = NullValueHandling.Ignore)]
        public string QtyCode { get; private set; }

        /// <summary>
        /// 포장 수량 단위 코드
        /// </summary>
        [JsonProperty("pkgCode", NullValueHandling = NullValueHandling.Ignore)]
        public string PkgCode { get; private set; }

        [JsonProperty("itemId", NullValueHandling = NullValueHandling.Ignore)]
        public int? ItemId { get; private set; }

        /// <summary>
        /// 품목 명
        /// </summary>
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; private set; }

        /// <summary>
        /// 할인 비율
        /// </summary>
        [JsonProperty("discountRate", NullValueHandling = NullValueHandling.Ignore)]
        public int? DiscountRate { get; private set; }

        /// <summary>
        /// 할인
        /// </summary>
        [JsonProperty("discount", NullValueHandling = NullValueHandling.Ignore)]
        public int? Discount { get; private set; }

        /// <summary>
        /// Produces one sale line per cheque sale, in input order. The product is looked up by id
        /// to build its item code and read its tourist-tax percentage, which is then removed from
        /// both the line sum and the unit price.
        /// </summary>
        internal static List<SalesItem> CreateFoSells(
            List<ChequeSale> sales,
            IPluginContextWrapper pluginContext)
        {
            var result = new List<SalesItem>();

            foreach (var s in sales)
            {
                var product = pluginContext.Operation.TryGetProductById(s.ProductId);

                var productCode = ETimsItemCode.Create(product);

                var touristTax = product.GetTouristTax();

                // A missing VAT is treated as 0, and so is a missing sum. With both tourist tax
                // and VAT at 0, the sum passes through unchanged apart from rounding.
                var salesWithoutTouristTax = GetSumWithoutTouristTax(
                    s.Vat.GetValueOrDefault(),
                    touristTax,
                    s.Sum.GetValueOrDefault());

                var priceWithoutTouristTax = GetSumWithoutTouristTax(
                    s.Vat.GetValueOrDefault(),
                    touristTax,
                    s.Price.GetValueOrDefault());

                // Quantity defaults to 1 when the sale has no amount, and the discount defaults to
                // 0. The package count is always 0, and a missing sale code is passed to GetCode
                // as an empty string.
                result.Add(new SalesItem(
                      productCode.GetCode(s.Code ?? string.Empty),
                      (double)s.Amount.GetValueOrDefault(1),
                      pkg: 0,
                      priceWithoutTouristTax,
                      salesWithoutTouristTax,
                      s.DiscountSum ?? 0,
                      s.TaxId));
            }

            return result;
        }

        /// <summary>
        /// Treats commonTax as the full tax percentage, including the tourist share, and keeps only
        /// the part of the gross amount that excludes tourist tax. Example: commonTax 16,
        /// touristTax 2, resultSum 116 gives 116 / 116 × 114 = 114.00. A commonTax of -100 would
        /// make the divisor zero.
        /// </summary>
        private static decimal GetSumWithoutTouristTax(
            decimal commonTax,
            decimal touristTax,
            decimal resultSum)
        {
            var commonTaxPercent = (100 + commonTax);

            var resultTax = 100 + commonTax - touristTax;

            // Dividing before multiplying keeps the intermediate value small. Rounding happens
            // only once, at the end.
            var result = resultSum / commonTaxPercent * resultTax;

            var mathRound = 2;

            // decimal.Round without a MidpointRounding argument uses banker's rounding, so 1.005
            // becomes 1.00 and 1.015 becomes 1.02.
            return decimal.Round(result, mathRound);
        }

        /// <summary>
        /// Builds one registration item per product, all sharing the same itemClassCode. If
        /// building an item for a product throws, the error is logged and that product is skipped,
        /// so the result can be shorter than the input with no error raised to the caller.
        /// </summary>
        internal static List<SalesItem> CreateForStoreItem(
            IEnumerable<IProduct> sales,
            string itemClassCode,
            ILog log)
        {
            var result = new List<SalesItem>();

            foreach (var s in sales)
            {
                try
                {
                    var itemCode = ETimsItemCode.Create(s);
                    // The same fixed value is sent as the initial stock for every product.
                    var initialStock = 999999999999;
                    var taxCode = s.GetTaxCode();

                    // The origin country, item type and unit codes all come from the ETimsItemCode
                    // built for the product. The final item code comes from that object's GetCode
                    // applied to the product number.
                    result.Add(new SalesItem(
                       s.Name,
                       itemCode.OrgCountryCode,
                       s.Price,
                       itemCode.ItemTypeCode,
                       taxCode,
                       itemCode.QtyUnitCode,
                       itemCode.PkgUnitCode,
                       itemClassCode,
                       initialStock,
                       itemCode.GetCode(s.Number)));
                }
                catch (Exception ex)
                {
                    log.DebugError(ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Only ItemCode, TaxCode and Name are compared, with ordinal string equality. Two lines
        /// that differ only in quantity, price or amounts count as equal.
        /// </summary>
        public bool Equals(SalesItem other)
        {
            // This null test goes through the overloaded == below. That operator relies on the
            // default comparer's own null handling, so it does not call back into this method.
            if (other == null)
            {
                return false;
            }

            return ItemCode == other.ItemCode
                && TaxCode == other.TaxCode
                && Name == other.Name;
        }

        public override bool Equals(object obj)
        {

            // An argument of any other type becomes null through the as cast, so the method
            // returns false.
            return Equals(obj as SalesItem);
        }

        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, so equal items always share a
            // hash code. Changing the compared fields in one place requires the same change here.
            return HashCode.Combine(ItemCode, TaxCode, Name);
        }

        public static bool operator ==(SalesItem left, SalesItem right)
        {
            // The default comparer returns true when both sides are null and false when only one
            // is. Otherwise it calls Equals(SalesItem), so the operator never throws on null
            // operands.
            return EqualityComparer<SalesItem>.Default.Equals(left, right);
        }

        public static bool operator !=(SalesItem left, SalesItem right)
        {
            return !(left == right);
        }
    }
}
