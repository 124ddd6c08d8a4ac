using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Resto.Front.Api.ETimsFiscalPlugin.Enums
{
    //Код типа товарной накладной S – продажа; R – кредитное примечание
    [JsonConverter(typeof(StringEnumConverter))]
    internal enum ReceiptTypeCode
    {
        /// <summary>
        /// The numeric values 83 and 82 are the character codes of 'S' and 'R'.
        /// </summary>
        [EnumMember(Value = "S")] Sale = 83,
        [EnumMember(Value = "R")] Credit_Note = 82
    }
}
