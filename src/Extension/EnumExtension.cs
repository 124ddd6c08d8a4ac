using System;
using System.Linq;
using System.Runtime.Serialization;
using Resto.Front.Api.ETimsFiscalPlugin.Attributes;
using Resto.Front.Api.ETimsFiscalPlugin.Enums;

namespace Resto.Front.Api.ETimsFiscalPlugin.Extension
{
    internal static class EnumExtension
    {
        /// <summary>
        /// Entension for getting EnumMember value
        /// </summary>
        /// <param name="value">Enumeration for search</param>
        /// <returns>EnumMember sring if present or the enum name if not</returns>
        public static string GetEnumMemberValue(this Enum value)
        {
            // A value not defined in the enum, such as a combined flag, finds no member and falls
            // back to its name or number text.
            var member = value.GetType().GetMember(value.ToString());
            if (member.Length <= 0)
                return value.ToString();

            var attributes = member[0].
                GetCustomAttributes(typeof(EnumMemberAttribute), false);
            return attributes.Length > 0 ? (attributes[0] as EnumMemberAttribute).Value : value.ToString();
        }

        /// <summary>
        /// Extension for retrieving SendConfig attribute based on enum value
        /// </summary>
        public static SendConfigAttribute GetConfig(this SendType sendType)
        {
            // Returns null when the value is not a defined field or has no SendConfig attribute,
            // so callers must handle null.
            return sendType.GetType().GetField(sendType.ToString())?.GetCustomAttributes(typeof(SendConfigAttribute), false).FirstOrDefault() as SendConfigAttribute;
        }
    }
}
