/*
 * Refuses a request with 403 unless its apiKey header matches the configured key, with both sides
 * compared after trimming whitespace.
 */
using System;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Net.Http;
using System.Net;
using System.Linq;


namespace QuariRo.WebApi.Controllers
{
    /// <summary>
    /// Фильтр для проверки заголовка запроса
    /// </summary>
    public class ApiKeyFilterAttribute : AuthorizationFilterAttribute
    {
        private const String HEADER_NAME = "apiKey";
        private const String EmptyApiKey = "";

        public override void OnAuthorization(HttpActionContext actionContext)
        {
			// A blank configured key refuses every request before the header is read, so no header
			// value can ever match it.
			if (EmptyApiKey == ApiSettings.Default.ApiKey.Trim())
			{
				actionContext.Response = new HttpResponseMessage(HttpStatusCode.Forbidden);
				return;
			}

			HttpRequestMessage request = actionContext.Request;
            // Only the first apiKey header value counts, and a missing header is treated as empty,
            // which fails the comparison below.
            String headerValue = (request.Headers.Contains(HEADER_NAME) ? request.Headers.GetValues(HEADER_NAME).FirstOrDefault() : String.Empty);

            if (headerValue.Trim() != ApiSettings.Default.ApiKey.Trim())
            {
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.Forbidden);
            }
        }
    }
}
