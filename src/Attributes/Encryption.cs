/*
 * Marker for properties; it holds no data, so only its presence matters.
 */
using System;


namespace Resto.Front.Api.ETimsFiscalPlugin.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    internal class Encryption : Attribute
    {
    }
}
