/*
 * Parses JSON into T without throwing: every failure becomes false, a default result and an error
 * text, and failures after the input check are also logged.
 */
using Newtonsoft.Json;
using System;

namespace Resto.Front.Api.ETimsFiscalPlugin.Extension
{
    internal static class ExtensionJson
    {
        /// <summary>
        /// Unknown JSON properties are skipped rather than failing the parse.
        /// </summary>
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            MissingMemberHandling = MissingMemberHandling.Ignore
        };

        internal static bool TryParseJson<T>(this string obj, out T result, out string error)
        {
            error = string.Empty;
            // Null, empty or whitespace input fails before the parser runs and is not logged.
            if (string.IsNullOrWhiteSpace(obj))
            {
                error = "Input string is null or empty";
                result = default(T);
                return false;
            }

            try
            {
                var r = JsonConvert.DeserializeObject<T>(obj, _settings);
                // The literal JSON "null" deserializes to null; throwing here routes it to the
                // general handler, so the error reads "Error: Null DeserializeObject".
                if (r == null)
                {
                    throw new Exception("Null DeserializeObject");
                }

                result = r;
                return true;
            }
            catch (JsonException ex)
            {
                PluginLog.DebugError(PluginContext.Log, $"JSON parse error: {ex.Message}, data:", (object)obj);
                error = $"JSON Error: {ex.Message}";
            }
            catch (Exception ex)
            {
                PluginLog.DebugError(PluginContext.Log, $"General error in TryParseJson: data: {obj}", ex);
                error = $"Error: {ex.Message}";
            }

            result = default(T);
            return false;
        }
    }
}
