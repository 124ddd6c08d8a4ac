/*
 * Carries one name string; with no AttributeUsage it may be placed on any target, once per target.
 */
using System;

namespace Resto.Front.Api.ETimsFiscalPlugin.Attributes
{
    internal class NullableAttribute : Attribute
    {
        internal string Name { get; private set; }

        public NullableAttribute(string name)
        {
            Name = name;
        }
    }
}
