/*
 * Serves the api/Neva endpoints for mobile users: a paged list of users, one user's name looked up
 * by phone, and a paged list of sites linked to a phone. Paged calls take startFrom, defaulting to
 * 1, and a pageSize that falls back to the configured default and is capped at MaxPageSize before
 * it reaches NevaDao. Phone-based calls read the phone from the request body and check it against
 * the same pattern before any query runs.
 */
using Swashbuckle.Swagger.Annotations;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using NLog;
using System;
using QuariRo.WebApi.Models;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Controllers.Filters;
using System.Text.RegularExpressions;

namespace QuariRo.WebApi.Controllers
{
    [ApiKeyFilter]
    [ProcessExceptionFilter]
    [RoutePrefix("api/Neva")]
    public class NevaController : ApiController
    {
        private static readonly Logger _log = LogManager.GetLogger("http-api-fenrelor");
        private NevaDao _dao = new NevaDao();

        /// <summary>
        /// Upper bound on rows per page; a request for 500 rows gets 200.
        /// </summary>
        private const int MaxPageSize = 200;

        [HttpGet]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        [Route("MobileUsers")]
        public async Task<List<NevaNumberedMobileUserModel>> MobileUsers(int startFrom = 1, int? pageSize = null)
        {
            if (!pageSize.HasValue)
                pageSize = ApiSettings.Default.DefaultPageSize;
            if(pageSize > MaxPageSize)
                pageSize = MaxPageSize;

            return await _dao.GetMobileUsers(startFrom, pageSize.Value);
        }
        [HttpGet]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        [Route("MobileUser")]
        public async Task<NevaMobileUserModel> MobileUser([FromBody]NevaMobileUserModel data)
        {
            // A null body or a null phone becomes an empty string, which fails the pattern, so
            // both produce BadRequestException instead of a NullReferenceException.
            var phoneRegex = new Regex(@"^\+[0-9]{11,25}$", RegexOptions.IgnoreCase);
            if (!phoneRegex.IsMatch(data?.Phone ?? string.Empty))
            {
                throw new BadRequestException($"Phone is not valid. Please correct customer's Mobile phone number.");
            }
            return await _dao.GetMobileUserFIO(data.Phone);
        }
        [HttpGet]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        public async Task<List<SecurityNumberedObject>> MobileUserSites([FromBody]NevaMobileUserModel data,int startFrom = 1, int? pageSize = null)
        {
            if (!pageSize.HasValue)
                pageSize = ApiSettings.Default.DefaultPageSize;
            // Paging is settled before the phone check, so an invalid phone is rejected whatever
            // the page size.
            if (pageSize > MaxPageSize)
                pageSize = MaxPageSize;
            var phoneRegex = new Regex(@"^\+[0-9]{11,25}$", RegexOptions.IgnoreCase);
            if (!phoneRegex.IsMatch(data?.Phone ?? string.Empty))
            {
                throw new BadRequestException($"Phone is not valid. Please correct customer's Mobile phone number.");
            }
            return await _dao.GetObjects(data.Phone, startFrom, pageSize.Value);
        }
    }
}
