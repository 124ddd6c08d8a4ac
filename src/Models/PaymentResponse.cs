/*
 * Response whose JSON "data" field is read as a Request. The constructor passes null as the base
 * class's last argument and keeps this payload in DataRequest.
 */
using System.Net;
using Newtonsoft.Json;

namespace Resto.Front.Api.ETimsFiscalPlugin.Models
{
    internal class PaymentResponse : Response
    {
        [JsonConstructor]
        private PaymentResponse(HttpStatusCode status, string statusCode, string message, Request dataRequest)
            : base(status, statusCode, message, null)
        {
            DataRequest = dataRequest;
        }

        [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
        public Request DataRequest { get; private set; }
    }
}
