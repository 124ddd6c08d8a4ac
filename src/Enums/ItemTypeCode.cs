/*
 * Two enums whose JSON form is the EnumMember string rather than the number, because
 * StringEnumConverter honours EnumMember values; item types go out as "1" to "3" and sales types
 * as single letters.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Resto.Front.Api.ETimsFiscalPlugin.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    internal enum ItemTypeCode
    {
        [EnumMember(Value = "1")] RawMaterial = 1,
        [EnumMember(Value = "2")] ProductOrDishOrModifierOrCompound,
        [EnumMember(Value = "3")] Service
    }

    [JsonConverter(typeof(StringEnumConverter))]
    internal enum SalesTypeCode
    {
        [EnumMember(Value = "C")] Copy = 1,
        [EnumMember(Value = "N")] Normal,
        [EnumMember(Value = "P")] Proforma,
        [EnumMember(Value = "T")] Training
    }
}
