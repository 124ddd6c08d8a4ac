/*
 * Immutable holder for a customer PIN and name. Json.NET fills it through the private constructor,
 * and other code builds it with Create or CreateEmpty. A null field is left out when the object is
 * serialized.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.ETimsFiscalPlugin.Models
{
    internal sealed class CustomerPinData
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "CustomerPin")]
        public string CustomerPin { get; private set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "CustomerName")]
        public string CustomerName { get; private set; }

        [JsonConstructor]
        private CustomerPinData(string customerPin, string customerName)
        {
            CustomerPin = customerPin;
            CustomerName = customerName;
        }

        internal static CustomerPinData Create(string customerPin, string customerName) => 
            new CustomerPinData(customerPin, customerName);

        /// <summary>
        /// Uses empty strings rather than null, so both fields are still written out, because
        /// NullValueHandling.Ignore skips only null values.
        /// </summary>
        internal static CustomerPinData CreateEmpty() =>
            new CustomerPinData(string.Empty, string.Empty);
    }
}
