/*
 * Answers GET requests with a list of received numbered events, passing the request's id, body
 * filter and paging values to the data-access object.
 */
using QuariRo.WebApi.Controllers.Filters;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Models;
using NLog;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace QuariRo.WebApi.Controllers
{
    /// <summary>
    /// Both filter attributes sit on the class, so they apply to every action in this controller.
    /// </summary>
    [ApiKeyFilter]
    [ProcessExceptionFilter]
    public class EventsController : ApiController
    {
        private static readonly Logger _log = LogManager.GetLogger("http-api-fenrelor");
        /// <summary>
        /// Web API creates a controller per request by default, so each request normally gets its
        /// own data-access object.
        /// </summary>
        private ReceivedEventDao _dao = new ReceivedEventDao();

        /// <summary>
        /// The filter comes from the request body, while id, startFrom (default 1) and pageSize
        /// (default null) bind from the query string.
        /// </summary>
        [HttpGet]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        public async Task<List<ReceivedNumberedEvent>> Get([FromBody] EventFilterData filterData, int startFrom = 1, int? pageSize = null, string id = null)
        {
            // A missing filter body is replaced with an empty filter; paging values are passed on
            // as given.
            return await _dao.GetNumberedEventList(id, filterData ?? new EventFilterData(), startFrom, pageSize);
        }
    }
}
