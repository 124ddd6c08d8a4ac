/*
 * Payment codes are serialized as two-digit strings through StringEnumConverter; the numeric
 * values 1 to 7 line up with those codes, so Cash is 1 in code and "01" in JSON.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace Resto.Front.Api.ETimsFiscalPlugin.Enums
{
    //Код типа платежа  01 – наличные 02 – кредит 03 – наличные/кредит 04 – банковский чек 05 - дебетная/кредитная карта 06 – мобильные деньги 07 - прочие
    [JsonConverter(typeof(StringEnumConverter))]
    internal enum PaymentTypeCode
    {
        [EnumMember(Value = "01")] Cash = 1,
        [EnumMember(Value = "02")] Credit,
        [EnumMember(Value = "03")] Cash_Credit,
        [EnumMember(Value = "04")] BankCheck,
        [EnumMember(Value = "05")] Debit_Credit_Card,
        [EnumMember(Value = "06")] Mobile_Money,
        [EnumMember(Value = "07")] Other
    }
}
