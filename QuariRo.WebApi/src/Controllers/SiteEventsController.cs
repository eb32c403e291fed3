/*
 * Returns received events for one site id through ReceivedEventDao. The filter is read from the
 * body of a GET request, a missing body is replaced by a default EventFilterData, and the DAO is
 * always called with the fixed paging arguments 1 and 1000.
 */
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Models;
using NLog;
using Swashbuckle.Swagger.Annotations;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Controllers.Filters;

namespace QuariRo.WebApi.Controllers
{
    [ApiKeyFilter]
    [ProcessExceptionFilter]
    public class SiteEventsController : ApiController
    {
        private static readonly Logger _log = LogManager.GetLogger("http-api-fenrelor");
        private ReceivedEventDao _dao = new ReceivedEventDao();

        [HttpGet]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        public async Task<List<ReceivedEvent>> Get([FromUri]string id, [FromBody]EventFilterData filterData, [FromUri] string userName = null)
        {
            return await _dao.GetEventList(id, filterData ?? new EventFilterData(), 1, 1000);
        }
    }
}
