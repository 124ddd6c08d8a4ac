/*
 * Base shape of a service reply: HTTP status, status code text, message and error list, plus a
 * derived success flag. CreateError builds a failed reply of any subtype without calling its
 * constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace Resto.Front.Api.ETimsFiscalPlugin.Models
{
    internal class Response
    {
        /// <summary>
        /// True only for status OK with no errors and no message containing "already exists", so a
        /// duplicate report counts as a failure even with status OK.
        /// </summary>
        [JsonProperty("IsSuccessful")]
        public bool IsSuccessful => Status == HttpStatusCode.OK && !(Message?.Contains("already exists") ?? false) && (Errors == null || Errors.Count() == 0);
        
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public HttpStatusCode Status { get; private set; }

        [JsonProperty("statusCode", NullValueHandling = NullValueHandling.Ignore)]
        public string StatusCode { get; private set; }

        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public string Message { get; private set; }

        [JsonProperty("errors", NullValueHandling = NullValueHandling.Ignore)]
        public List<Error> Errors { get; private set; }
        
        [JsonConstructor]
        protected Response(HttpStatusCode status, string statusCode, string message, List<Error> errors = null)
        {
            Status = status;
            StatusCode = statusCode;
            Message = message;
            Errors = errors;
        }

        internal static T CreateError<T>(string error) where T : Response
        {
            // Round-trips an anonymous object through JSON: the status name reads back as
            // InternalServerError, 500 lands in StatusCode as the text "500", and the message is
            // kept as given.
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(new { statusCode = 500, status = HttpStatusCode.InternalServerError.ToString(), message = error }));
        }
    }
}
