/*
 * Read-only error entry that Json.NET fills from the JSON fields index, itemCode and message
 * through the private constructor.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.ETimsFiscalPlugin.Models
{
    internal sealed class Error
    {
        /// <summary>
        /// Json.NET matches the constructor parameters to the JSON property names, so renaming a
        /// parameter breaks deserialization.
        /// </summary>
        [JsonConstructor]
        private Error(int index, string itemCode, string message)
        {
            Index = index;
            ItemCode = itemCode;
            Message = message;
        }

        [JsonProperty("index")]
        public int Index { get; private set; }

        [JsonProperty("itemCode")]
        public string ItemCode { get; private set; }

        [JsonProperty("message")]
        public string Message { get; private set; }
    }
}
