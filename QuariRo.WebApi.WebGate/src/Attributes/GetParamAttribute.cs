/*
 * Marks a request property with the query parameter name it is sent under and whether its value
 * gets URL-encoded.
 */
using System;

namespace QuariRo.WebApi.WebGate.Attributes
{
    internal class GetParamAttribute: Attribute
    {
        public string Name { get; }
        public bool IsUrlEncode { get; }
        public GetParamAttribute(string name, bool isUrlEncode = false)
        {
            this.Name = name;
            this.IsUrlEncode = isUrlEncode;
        }
    }
}
