/*
 * Report kinds whose JSON text equals the member name; numeric values run from 1 to 5, so a
 * default of 0 matches no member.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Resto.Front.Api.ETimsFiscalPlugin.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    internal enum ReportType
    {
        [EnumMember(Value = "SERVER_SALES_REPORT")]
        SERVER_SALES_REPORT = 1,

        [EnumMember(Value = "CAFE_SESSION_FULL_REPORT")]
        CAFE_SESSION_FULL_REPORT,

        [EnumMember(Value = "ORDERS_SUMMARY_REPORT")]
        ORDERS_SUMMARY_REPORT,

        [EnumMember(Value = "X_REPORT")]
        X_REPORT,

        [EnumMember(Value = "Z_REPORT")]
        Z_REPORT
    }
}
