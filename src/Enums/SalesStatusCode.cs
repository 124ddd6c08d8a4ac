/*
 * Sale status codes are sent as two-digit strings "01" to "06"; the numeric values 1 to 6 match,
 * so Approved is 2 in code and "02" in JSON.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Resto.Front.Api.ETimsFiscalPlugin.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    internal enum SalesStatusCode
    {
        [EnumMember(Value = "01")] WaitForApproval = 1,
        [EnumMember(Value = "02")] Approved,
        [EnumMember(Value = "03")] CreditNoteRequested,
        [EnumMember(Value = "04")] Canceled,
        [EnumMember(Value = "05")] CreditNoteGenerated,
        [EnumMember(Value = "06")] Transferred
    }
}
