// Stand-in for Swashbuckle.Core (Swashbuckle.Swagger.Annotations.SwaggerResponseAttribute), which the
// NuGet mirror does not serve. It only carries the values; no Swagger document is generated here.
using System;
using System.Net;

namespace Swashbuckle.Swagger.Annotations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class SwaggerResponseAttribute : Attribute
    {
        public SwaggerResponseAttribute(HttpStatusCode statusCode, string description = null, Type type = null)
            : this((int)statusCode, description, type)
        {
        }

        public SwaggerResponseAttribute(int statusCode, string description = null, Type type = null)
        {
            StatusCode = statusCode;
            Description = description;
            Type = type;
        }

        public int StatusCode { get; private set; }

        public string Description { get; set; }

        public Type Type { get; set; }
    }
}
