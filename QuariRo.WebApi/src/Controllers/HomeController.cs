/*
 * Answers GET on the site root and is hidden from the API docs: it redirects to the Swagger UI
 * under the configured external URL when that UI is enabled, and otherwise returns 404.
 */
using System.Web.Http;
using System.Web.Http.Description;

namespace QuariRo.WebApi.Controllers
{
    /// <summary>
    /// Контроллер редиректа на API документацию
    /// </summary>
    [ApiExplorerSettings(IgnoreApi = true)]
    public class HomeController : ApiController
    {
        [HttpGet]
        [Route("")]
        public IHttpActionResult Index()
        {
            if (ApiSettings.Default.EnableSwaggerUI)
                return Redirect($"{ApiSettings.Default.ExternalUrl}/swagger/ui/index");

            return NotFound();
        }
    }
}
