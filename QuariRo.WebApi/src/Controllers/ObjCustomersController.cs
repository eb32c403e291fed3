/*
 * Exposes HTTP endpoints for the customers attached to an object, and each action hands its work
 * straight to ObjCustomerDao. Reads either list the customers of one object, whose id comes from
 * the route, or fetch one customer by its own id. Writes create, update or delete a record, and
 * create and update answer with data taken from the DAO. A missing request body is reported by
 * throwing NoDataException instead of returning a response.
 */
using QuariRo.WebApi.Controllers.Filters;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Models;
using NLog;
using Swashbuckle.Swagger.Annotations;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace QuariRo.WebApi.Controllers
{
    [ApiKeyFilter]
    [ProcessExceptionFilter]
    public class ObjCustomersController : ApiController
    {
        /// <summary>
        /// Web API builds a new controller for each request, so each request gets its own DAO
        /// instance.
        /// </summary>
        private ObjCustomerDao _dao = new ObjCustomerDao();

        private static Logger _log = LogManager.GetCurrentClassLogger();

        
        [HttpGet]
        [SwaggerResponse(HttpStatusCode.Forbidden, "Доступ запрещен (некорректный apiKey)")]
        [Route("api/Objects/{objectId}/ObjCustomers")]
        public async Task<List<ObjCustomer>> Get([FromUri] string objectId, string userName = null)
        {
            // objectId comes from the route segment, and the optional userName query value is
            // passed to the DAO unchanged.
            return await _dao.GetList(objectId, userName);
        }

        
        [HttpGet]
        [SwaggerResponse(HttpStatusCode.Forbidden, "Доступ запрещен (некорректный apiKey)")]
        public async Task<ObjCustomer> GetSingle(string id, string userName = null)
        {
            return await _dao.GetSingle(id, userName: userName);
        }

        // POST api/<controller>
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(EntityCreatedInfo), Description = "Успешное добавление данных")]
        [SwaggerResponse(HttpStatusCode.BadRequest, Type = typeof(ErrorMessage), Description = "Некорректные данные")]
        [SwaggerResponse(HttpStatusCode.Forbidden, "Доступ запрещен (некорректный apiKey)")]
        [SwaggerResponseRemoveDefaults]
        [Route("api/Objects/{objectId}/ObjCustomers")]
        public async Task<IHttpActionResult> Post([FromUri] string objectId,[FromBody] ObjCustomerBaseData data, [FromUri] string userName = null)
        {
            // An absent or unbindable body arrives as null, and throwing here keeps the DAO from
            // being called without data.
            if (data == null)
            {
                throw new NoDataException();
            }
            
            // On create the owning object is taken from the URI, whereas Put reads it from the
            // body.
            var id = await _dao.Create(data, objectId: objectId, userName: userName);
            //сформируем адрес для объекта на основе маршрута, по которому пришел запрос и его ID
            //адрес нужен для проставления в заголовок Location у результата
            var url = Url.Route("DefaultApi", new { controller = "ObjCustomers", id });
            // The constant "-1" fills the slot where ObjectsController puts the created object's
            // AccountNumber.
            var ret = new EntityCreatedInfo(id, url, "-1");

            // Answers 201 with url in the Location header and the creation info as the body.
            return Created(url, ret);
        }



        // PUT api/<controller>/5
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(ObjCustomer), Description = "Успешное обновление данных")]
        [SwaggerResponse(HttpStatusCode.BadRequest, Type = typeof(ErrorMessage), Description = "Некорректные данные")]
        [SwaggerResponse(HttpStatusCode.Forbidden, "Доступ запрещен (некорректный apiKey)")]
        public async Task<IHttpActionResult> Put([FromBody] ObjCustomerPutData data, [FromUri]string id, [FromUri] string userName = null)
        {
            if (data == null)
            {
                throw new NoDataException();
            }
            // ObjectId comes from the body, where ObjCustomerPutData marks it Required, not from
            // the URI.
            await _dao.Update(id, objectId: data.ObjectId, data: data, userName: userName);

            // Reading the record back after the update returns what the database stored rather
            // than echoing the request.
            var ret = await _dao.GetSingle(id, userName);
            return Ok(ret);
        }

        // DELETE api/<controller>/5
        [ApiKeyFilter]
        [SwaggerResponse(HttpStatusCode.BadRequest, Type = typeof(ErrorMessage), Description = "Некорректные данные")]
        [SwaggerResponse(HttpStatusCode.Forbidden, "Доступ запрещен (некорректный apiKey)")]
        [SwaggerResponse(HttpStatusCode.OK, "Данные удалены")]
        public async Task<IHttpActionResult> Delete([FromUri]string id, string userName = null)
        {
            // Deletes by customer id alone, and success returns 200 with no body.
            await _dao.Delete(id, userName);
            return Ok();
        }

    }
}
