/*
 * Stores typed values in the operation service's string custom-data slots as JSON and reads them
 * back into T. Both methods reject a null service or key with ArgumentNullException before
 * touching the service.
 */
using System;
using Newtonsoft.Json;

namespace Resto.Front.Api.ETimsFiscalPlugin.Extension
{
    internal static class OperationServiceExternal
    {
        internal static void AddOrUpdateCustomData<T>(this IOperationService operationService, string key, T value)
        {
            if (operationService == null)
                throw new ArgumentNullException(nameof(operationService));
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            // A null value serializes to the text "null", which is stored rather than removed.
            string jsonString = JsonConvert.SerializeObject(value);
            operationService.AddOrUpdateCustomData(key, jsonString);
        }

        internal static T TryGetCustomData<T>(this IOperationService operationService, string key)
        {
            if (operationService == null)
                throw new ArgumentNullException(nameof(operationService));
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            string jsonString = operationService.TryGetCustomData(key);
            // For string, the stored text is returned as is, with no JSON decoding.
            if (jsonString != null && typeof(T) == typeof(string))
            {
                return (T)(object)jsonString;
            }

            if (jsonString != null)
            {
                var obj = JsonConvert.DeserializeObject<T>(jsonString);
                // Stored "null" decodes to null and comes back as default(T).
                if (obj == null)
                {
                    return default(T);
                }

                return obj;
            }

            // When no text comes back for the key, the result is default(T): null for reference
            // types, zero for numbers.
            return default(T);
        }
    }
}
