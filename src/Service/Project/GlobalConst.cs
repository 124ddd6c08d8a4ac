/*
 * Holds plugin-wide constants and builds the keys under which per-order data is stored, each key
 * prefixed with the executing assembly's name.
 */
using System;
using System.Reflection;
using static System.TimeSpan;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project
{
    internal class GlobalConst
    {
        internal static readonly TimeSpan TimeOutMessage = new TimeSpan(0, 0, 30);

        internal static readonly string NamePlugin = Assembly.GetExecutingAssembly().GetName().Name;
        internal static readonly TimeSpan TrialPeriod = FromDays(7);

        internal const string IconGeometryCustomerPin = "F1 M 12,2 C 9.79,2 8,3.79 8,6 C 8,8.21 9.79,10 12,10 C 14.21,10 16,8.21 16,6 C 16,3.79 14.21,2 12,2 Z M 4,18 L 4,16 C 4,14.09 7.58,12 12,12 C 12.9,12 13.76,12.12 14.55,12.34 C 13.58,13.12 12.89,14.22 12.64,15.5 L 4,15.5 Z M 15,16 L 15,22 L 23,22 L 23,16 Z M 21.5,16 L 21.5,15 C 21.5,13.62 20.38,12.5 19,12.5 C 17.62,12.5 16.5,13.62 16.5,15 L 16.5,16 Z M 20.5,16 L 20.5,15 C 20.5,14.17 19.83,13.5 19,13.5 C 18.17,13.5 17.5,14.17 17.5,15 L 17.5,16 Z M 19,18.75 C 19.55,18.75 20,18.3 20,17.75 C 20,17.2 19.55,16.75 19,16.75 C 18.45,16.75 18,17.2 18,17.75 C 18,18.3 18.45,18.75 19,18.75 Z M 18.5,18.75 L 19.5,18.75 L 19.5,20.5 L 18.5,20.5 Z";

        private const string _pluginKeyReturn = "PluginReturnKey";

        /// <summary>
        /// With an assembly name of "P", order 42 gives "P-42"; QueryInfoManager looks up saved
        /// receipt documents by this key.
        /// </summary>
        internal static string GetPluginKey(int orderNumber) => $"{NamePlugin}-{orderNumber}";

        /// <summary>
        /// Joins the parts with hyphens, so with an assembly name of "P" the result is
        /// "PluginReturnKey-P-" followed by the Guid in its default 36-character hyphenated form.
        /// </summary>
        internal static string GetPluginReturnKey(Guid orderId) => string.Join("-", _pluginKeyReturn, NamePlugin, orderId);
    }
}
