/*
 * Pairs an endpoint path with an HTTP method; it is applied to enum members such as SendType's.
 */
using System;
using System.Net.Http;


namespace Resto.Front.Api.ETimsFiscalPlugin.Attributes
{
    internal class SendConfigAttribute : Attribute
    {
        internal string Url { get; }
        internal HttpMethod Method { get; }

        internal SendConfigAttribute(string url, string method)
        {
            Url = url;
            // The verb text becomes an HttpMethod here, so a null or empty verb throws as soon as
            // the attribute is instantiated.
            Method = new HttpMethod(method);
        }
    }
}
