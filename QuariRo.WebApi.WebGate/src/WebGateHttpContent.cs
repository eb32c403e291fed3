/*
 * Turns a request object into query parameters by reflection and acts as HTTP content with an
 * empty body. The constructor reads each public property, names it by its GetParam attribute or
 * else the property name, drops null values and formats the rest as name=value, URL-encoding only
 * where the attribute asks. GetParams joins these into a query string.
 */
using QuariRo.WebApi.WebGate.Attributes;
using QuariRo.WebApi.WebGate.Requests;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;

namespace QuariRo.WebApi.WebGate
{
    public class WebGateHttpContent: HttpContent
    {
        private List<string> _getParams;

        public WebGateHttpContent(IRequest data)
        {
           Type type = data.GetType();
                      
            // Int properties are boxed and never null, so they always pass the filter.
            this._getParams = type.GetProperties()
                .ToList()
                .Select(propInfo => new {
                    Name = propInfo.GetCustomAttribute<GetParamAttribute>()?.Name ?? propInfo.Name, 
                    Data = propInfo.GetValue(data),
                    IsUrlEncode = propInfo.GetCustomAttribute<GetParamAttribute>()?.IsUrlEncode ?? false
                })
                .Where(a => a.Data != null)
                .Select(a => string.Format("{0}={1}", a.Name, (a.IsUrlEncode ? HttpUtility.UrlEncode(a.Data.ToString()) : a.Data.ToString())))
                .ToList();
        }

        public string GetParams()
        {
            // With no parameters this returns an empty string, not a bare ?.
            if (!this._getParams.Any())
            {
                return string.Empty;
            }

            // Entries a=1 and b=2 give ?a=1&b=2.
            return "?" + string.Join("&", this._getParams);
        }


        protected override Task SerializeToStreamAsync(System.IO.Stream stream, TransportContext context)
        {
            // Writes nothing, so the request data travels only in the query string.
            return Task.FromResult<object>(null);
        }

        protected override bool TryComputeLength(out long length)
        {
            // Returning false reports that no length can be computed.
            length = -1;
            return false;
        }
    }
}
