/*
 * Query kinds serialized by name; None is 0, so an unset field of this type reads as None.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Resto.Front.Api.ETimsFiscalPlugin.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    internal enum QueryInfoType
    {
        [EnumMember(Value = "None")] None = 0,
        [EnumMember(Value = "PrintReceipt")] PrintReceipt = 1,
        [EnumMember(Value = "SendItems")] SendItems = 2
    }
}
