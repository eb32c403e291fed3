/*
 * Returns the event class list from EventClassDao for an optional user name, behind the API key
 * and exception filters.
 */
using QuariRo.WebApi.Controllers.Filters;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Models;
using NLog;
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Threading.Tasks;

namespace QuariRo.WebApi.Controllers
{
	[ApiKeyFilter]
    [ProcessExceptionFilter]
    public class EventClassesController : ApiController
    {
		private static readonly Logger _log = LogManager.GetLogger("http-api-cnt");

		private EventClassDao _dao = new EventClassDao();

		/// <summary>
		/// Получить типы тревог
		/// </summary>
		/// <remarks>
		/// Получить список типов тревог
		/// </remarks>
		[HttpGet]
		[Swashbuckle.Swagger.Annotations.SwaggerResponse(403, "Access is denied (invalid apiKey)")]
		public async Task<List<EventClassModel>> Get([FromUri] String userName = null)
		{
			// userName is passed through as given, so any filtering by user happens in the DAO.
			return await _dao.GetList(userName);
		}
    }
}
