/*
 * Exposes customer records over Web API: list by site, read one, create, update and delete, each
 * passing the optional userName through to CustomerDao. ApiKeyFilter runs before every action.
 * Exceptions thrown here, such as NoDataException for a missing body, reach
 * ProcessExceptionFilter, which turns validation errors into 400 responses.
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
    public class CustomersController : ApiController
    {
        /// <summary>
        /// A new CustomerDao is built for every controller instance.
        /// </summary>
        private CustomerDao _dao = new CustomerDao();

        [HttpGet]        
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async System.Threading.Tasks.Task<List<Customer>> Get([FromUri] string siteId, string userName = null)
        {
            return  await _dao.GetList(siteId, userName);
        }

        [HttpGet]        
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async System.Threading.Tasks.Task<Customer> GetSingle(string id, string userName = null)
        {
            return await _dao.GetSingle(id, userName);
        }




        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Created, "Data successfully added", typeof(EntityCreatedInfo))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.BadRequest, "Invalid params", typeof(ErrorMessage))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        [SwaggerResponseRemoveDefaultsAttribute]    
        public async System.Threading.Tasks.Task<IHttpActionResult> Post([FromUri] string siteId, [FromBody] CustomerBaseData data, [FromUri] string userName = null)
        {
            // A missing body binds to null, and NoDataException stops the request before the DAO
            // is called.
            if (data == null) throw new NoDataException();
            var id = await _dao.Create(data, siteId, userName);
            // The Location argument is left empty, and the body carries only the new id returned
            // by Create.
            return Created("", new EntityCreatedInfo(id));
        }



        [SwaggerResponseAttribute(System.Net.HttpStatusCode.OK, "Data successfully updated", typeof(Customer))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.BadRequest, "Invalid params", typeof(ErrorMessage))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async System.Threading.Tasks.Task<IHttpActionResult> Put([FromBody] CustomerPutData data, [FromUri] string id, [FromUri] string userName = null)
        {
            if (data == null) throw new NoDataException();
            // The site id comes from the body, not the URI. The response is the record read back
            // after the update, not the data that was submitted.
            await _dao.Update(id, data.siteId, data, userName);
            var info = await _dao.GetSingle(id, userName);
            return Ok(info);
        }

        [SwaggerResponseAttribute(System.Net.HttpStatusCode.BadRequest, "Invalid params", typeof(ErrorMessage))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async System.Threading.Tasks.Task<IHttpActionResult> Delete([FromUri]string id, string userName = null)
        {
            // Returns 200 with no body once the DAO call completes; failures surface through the
            // exception filter.
            await _dao.Delete(id, userName);
            return Ok();
        }

        private static readonly NLog.Logger _log = NLog.LogManager.GetLogger("http-api-cnt");
    }
}
