/*
 * Each request kind carries its JSON name and, through SendConfig, a relative path and HTTP verb.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Resto.Front.Api.ETimsFiscalPlugin.Attributes;

namespace Resto.Front.Api.ETimsFiscalPlugin.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    internal enum SendType
    {
        [EnumMember(Value = "Sale")]
        [SendConfig("/api/v1/invoices", "POST")]
        Sale = 1,

        [EnumMember(Value = "AddItems")]
        [SendConfig("/api/v1/items", "POST")]
        AddItems,

        /// <summary>
        /// The only kind whose path lies outside "/api/v1".
        /// </summary>
        [EnumMember(Value = "Initialize")]
        [SendConfig("/vsdc/selectInitInfo", "POST")]
        Initialize,

        /// <summary>
        /// Shares its path with AddItems; only the verb, GET against POST, tells the two apart.
        /// </summary>
        [EnumMember(Value = "GetItems")]
        [SendConfig("/api/v1/items", "GET")]
        GetItems,

        [EnumMember(Value = "AddItemArray")]
        [SendConfig("/api/v1/items/bulk", "POST")]
        AddItemArray
    }
}
