/*
 * Logs every exception an action throws. When the exception implements IValidationError, the
 * filter replaces the response with a 400 whose body is the result of GetErrorData.
 */
using QuariRo.WebApi.Exceptions;
using System;
using System.Net;
using System.Web.Http.Filters;
using System.Web.Http;
using System.Net.Http;

namespace QuariRo.WebApi.Controllers.Filters
{
    public class ProcessExceptionFilterAttribute : ExceptionFilterAttribute
    {
        /// <summary>
        /// Logs under the 'http-api-req' name, separate from the controllers' 'http-api-cnt'
        /// loggers.
        /// </summary>
        NLog.Logger Log = NLog.LogManager.GetLogger("http-api-req");

        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Exception != null)
            {
                Log.Error(actionExecutedContext.Exception, actionExecutedContext.Exception.Message);
            }

            if (actionExecutedContext.Exception is IValidationError)
            {
                var errData = (actionExecutedContext.Exception as IValidationError).GetErrorData();
                actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.BadRequest, errData);
            }
            else
            {
                // The base implementation does nothing, so any other exception keeps Web API's
                // default error handling.
                base.OnException(actionExecutedContext);
            }
        }        
    }
}
