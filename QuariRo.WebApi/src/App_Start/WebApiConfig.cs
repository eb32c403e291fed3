using System.Web.Http;

namespace QuariRo.WebApi
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Attribute routes first, so api/Sites/Arm or api/Neva/MobileUsers are not taken as {id}.
            config.MapHttpAttributeRoutes();

            // The name DefaultApi is used by Url.Route in the controllers.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            // JSON only: several models have no parameterless constructor for the XML serializer.
            config.Formatters.Remove(config.Formatters.XmlFormatter);
        }
    }
}
