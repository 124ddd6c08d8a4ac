/*
 * Holds the three identifiers sent to initialize a device, written to JSON under exactly the keys
 * Tin, BhfId and DvcSrlNo.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.ETimsFiscalPlugin.Models
{
    internal class RequestInitialize
    {
        [JsonProperty("Tin")]
        public string Tin { get; private set; }

        [JsonProperty("BhfId")]
        public string BhfId { get; private set; }

        [JsonProperty("DvcSrlNo")]
        public string DvcSrlNo { get; private set; }

        [JsonConstructor]
        private RequestInitialize(string tin, string bhfId, string dvcSrlNo)
        {
            Tin = tin;
            BhfId = bhfId;
            DvcSrlNo = dvcSrlNo;
        }

        /// <summary>
        /// The only way to build one from code, since the constructor is private; values are stored
        /// as given, with no checks.
        /// </summary>
        internal static RequestInitialize Create(string tin, string bhfId, string dvcSrlNo)
        {
            return new RequestInitialize(tin, bhfId, dvcSrlNo);
        }
    }
}
