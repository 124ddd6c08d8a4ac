/*
 * Reply whose data member is read into a list of SalesItem entries, while status, message, errors
 * and the success check come from the base Response.
 */
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;

namespace Resto.Front.Api.ETimsFiscalPlugin.Models
{
    internal class SalesItemResponse : Response
    {
        [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
        public List<SalesItem> DataRequest { get; private set; }

        [JsonConstructor]
        private SalesItemResponse(HttpStatusCode status, string statusCode, string message, List<SalesItem> dataRequest) 
            : base(status, statusCode, message)
        {
            DataRequest = dataRequest;
        }
    }
}
