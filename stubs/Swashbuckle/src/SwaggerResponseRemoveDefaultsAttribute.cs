// Stand-in for Swashbuckle.Core (Swashbuckle.Swagger.Annotations.SwaggerResponseRemoveDefaultsAttribute),
// which the NuGet mirror does not serve. A marker only; no Swagger document is generated here.
using System;

namespace Swashbuckle.Swagger.Annotations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class SwaggerResponseRemoveDefaultsAttribute : Attribute
    {
    }
}
