/*
 * Assembly-level attribute that keeps a build date as raw text and parses it again on every read
 * of BuildDateTime.
 */
using System;
using System.Globalization;

namespace Resto.Front.Api.ETimsFiscalPlugin.Attributes
{
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    internal sealed class BuildDateTimeAttribute : System.Attribute
    {
        private readonly string _date;

        public BuildDateTimeAttribute(string buildDateTime)
        {
            _date = buildDateTime;
        }

        public DateTime BuildDateTime
        {
            get
            {
                // Only the exact two-digit day, two-digit month, four-digit year form separated by
                // dots parses; other text throws FormatException when the property is read, not
                // when the attribute is built.
                return DateTime.ParseExact(_date, "dd.MM.yyyy", new CultureInfo("en-US"));
            }
        }
    }
}
