/*
 * Tags a request class with the endpoint path given to its constructor.
 */
using System;

namespace QuariRo.WebApi.WebGate.Attributes
{
    internal class RequestAttribute: Attribute
    {
        public string Uri;
        public RequestAttribute(string uri)
        {
            Uri = uri;
        }
    }
}
