/*
 * Extension methods on ILog that prefix each message with the caller's file name, line and member,
 * captured through caller-info attributes, and hand it to Info, Warn or Error. Payloads are
 * serialized to indented JSON with enums written as strings. Start and Finish messages can mask
 * password-named fields, while the other helpers never mask.
 */
using System.Runtime.CompilerServices;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.IO;
using Resto.Front.Api.ETimsFiscalPlugin.Models;
using Resto.Front.Api.ETimsFiscalPlugin.Attributes;

namespace Resto.Front.Api.ETimsFiscalPlugin.Extension
{
    internal static class PluginLog
    {
        /// <summary>
        /// Used only when ignorePassword is true: adds MaskPasswordConverter, so string values
        /// under paths ending in "Password" are written masked.
        /// </summary>
        private static readonly JsonSerializerSettings ForLogging = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Formatting = Formatting.Indented,
            Converters =
            {
                new StringEnumConverter(),
                new MaskPasswordConverter()
            }
        };

        /// <summary>
        /// Same as ForLogging minus the masking converter; Serialize uses it by default.
        /// </summary>
        private static readonly JsonSerializerSettings ForSending = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter() }
        };

        private const string StartFunction = "Start";

        private const string FinishFunction = "Finish";

        /// <summary>
        /// Logs at Info as "Start:: text: data"; the caller-info parameters are filled in at the
        /// call site unless passed explicitly.
        /// </summary>
        public static void StartMethod(this ILog log, string text = "", object data = null, bool ignorePassword = false,
        [CallerMemberName] string functionName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), Message(StartFunction, text, data, ignorePassword), log.Info);
        }

        public static void FinishMethod(this ILog log, string text = "", object data = null, bool ignorePassword = false,
        [CallerMemberName] string functionName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), Message(FinishFunction, text, data, ignorePassword), log.Info);
        }

        /// <summary>
        /// Data goes through Serialize unmasked, giving "text:" followed by a newline and the JSON;
        /// with no data the message ends at the colon.
        /// </summary>
        public static void DebugInfo(this ILog log, string text = "", object data = null,
        [CallerMemberName] string functionName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), $"{text}:{Serialize(data)}", log.Info);
        }

        public static void DebugWarn(this ILog log, string text = "", object data = null,
        [CallerMemberName] string functionName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), $"{text}:{Serialize(data)}", log.Warn);
        }

        /// <summary>
        /// Adds the inner exception's message, if any, and the stack trace on separate lines.
        /// </summary>
        public static void DebugError(this ILog log, string text, Exception ex,
        [CallerMemberName] string functionName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), $"{text}: ERROR: {ex.Message}{Environment.NewLine}{ex.InnerException?.Message}{Environment.NewLine} StackTrace: {ex?.StackTrace}", log.Error);
        }

        public static void DebugError(this ILog log, Exception ex,
        [CallerMemberName] string functionName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), $"ERROR: {ex.Message}{Environment.NewLine}{ex.InnerException?.Message}{Environment.NewLine} StackTrace: {ex?.StackTrace}", log.Error);
        }

        /// <summary>
        /// An Exception argument binds to the overload taking Exception; any other object lands
        /// here and is serialized as data.
        /// </summary>
        public static void DebugError(this ILog log, string errorText = "", object data = null,
        [CallerMemberName] string functionName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), $"{errorText}: ERROR: {errorText}:{Serialize(data)}", log.Error);
        }

        private static string Serialize(object data, bool ignorePassword = false)
        {
            // Null yields an empty string, so no newline is added for missing data.
            if (data == null)
            {
                return string.Empty;
            }

            // The leading newline puts the JSON block below the header line.
            return "\n" + JsonConvert.SerializeObject(data, ignorePassword ? ForLogging : ForSending);
        }

        private static void LogMessage(string baseMessage, string content, Action<string> logMethod)
        {
            // A null delegate drops the message silently.
            if (logMethod != null)
            {
                logMethod($"{baseMessage} :: {content}");
            }
        }

        private static string BaseMessage([CallerMemberName] string functionName = "",
        [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            var filenameOnly = Path.GetFileName(filename);
            return $"(File: {filenameOnly}, line {lineNumber}), Function:: {functionName}";
        }

        private static string Message(string function, string text, object data, bool ignorePassword = false)
        {
            string dataText = string.Empty;
            // Sale item responses are summarized to status, code, message and request count
            // instead of being serialized whole.
            if (data is SalesItemResponse response)
            {
                dataText = $"Status: {response.Status}, StatusCode: {response.StatusCode}, Message: {response.Message}, response.DataRequest?.Count {response?.DataRequest?.Count} ";
            }
            else if (data != null)
            {
                if (data is byte[] array)
                {
                    // Byte arrays appear as spaced hex pairs, e.g. { 10, 255 } gives "0A FF".
                    dataText = BitConverter.ToString(array).Replace('-', ' ');
                }
                else
                {
                    // Other objects are prefixed with their runtime type name.
                    dataText = $"{data.GetType()} is:{Serialize(data, ignorePassword)}";
                }
            }

            return $"{function}:: {text}: {dataText}";
        }
    }
}
