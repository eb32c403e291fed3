/*
 * Lists user actions through UserActionDao, optionally filtered by a userName taken from the query
 * string. ApiKeyFilter guards the call, and ProcessExceptionFilter handles errors.
 */
using QuariRo.WebApi.Controllers.Filters;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Web.Http;
using Swashbuckle.Swagger.Annotations;

namespace QuariRo.WebApi.Controllers
{
    [ApiKeyFilter]
    [ProcessExceptionFilter]
    public class UserActionsController : ApiController
    {
        private UserActionDao _dao = new UserActionDao();

        [HttpGet]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async System.Threading.Tasks.Task<List<UserActionModel>> Get([FromUri] string userName = null)
        {
            // A null userName is passed to the DAO as it is, and the DAO decides what to return
            // for it.
            return await _dao.GetList(userName);
        }

        private static readonly NLog.Logger _log = NLog.LogManager.GetLogger("http-api-cnt");
    }
}
