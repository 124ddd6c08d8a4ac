/*
 * Writes strings unchanged unless the JSON path being written ends in "Password", in which case a
 * fixed mask is written instead; reading returns the token's raw value.
 */
using System;
using Newtonsoft.Json;

namespace Resto.Front.Api.ETimsFiscalPlugin.Attributes
{
    internal class MaskPasswordConverter : JsonConverter<string>
    {
        public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer)
        {
            // Case-insensitive suffix test on the whole path, so both "Config.UserPassword" and
            // "password" are masked.
            if (writer.Path.EndsWith("Password", StringComparison.OrdinalIgnoreCase))
            {
                writer.WriteValue("***MASKED***");
            }
            else
            {
                writer.WriteValue(value);
            }
        }

        public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return (string)reader.Value;
        }
    }
}
