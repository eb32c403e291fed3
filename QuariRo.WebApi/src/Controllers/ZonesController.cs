/*
 * Manages the zones of a site over Web API, passing list, read, create, update and delete to
 * ZoneDao along with the optional userName. Create and update both accept ZonePutData and share
 * CheckData for the null-body check. Update takes the site id from the body and returns the zone
 * as read back after saving.
 */
using QuariRo.WebApi.Controllers.Filters;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Swashbuckle.Swagger.Annotations;

namespace QuariRo.WebApi.Controllers
{
    [ApiKeyFilter]
    [ProcessExceptionFilter]
    public class ZonesController : ApiController
    {
        /// <summary>
        /// A new ZoneDao is built for each controller instance.
        /// </summary>
        private ZoneDao _dao = new ZoneDao();

        [HttpGet]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async Task<List<Zone>> Get([FromUri]string siteId, string userName = null)
        {
            return await _dao.GetList(siteId, userName);
        }

        [HttpGet]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async Task<Zone> GetSingle(string id, string userName = null)
        {
            return await _dao.GetSingle(id, userName);
        }

        /// <summary> Регистрация зоны </summary>
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Created, "Data successfully added", typeof(EntityCreatedInfo))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.BadRequest, "Invalid params", typeof(ErrorMessage))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        [SwaggerResponseRemoveDefaultsAttribute]
        public async Task<IHttpActionResult> Post([FromUri] string siteId, [FromBody] ZonePutData data, [FromUri] string userName = null)
        {
            // Create uses the same ZonePutData shape as update, but here the site id comes from
            // the URI.
            CheckData(data);
            var id = await _dao.Create(data, siteId, userName);
            // Location is left empty, and the body returns only the new id from Create.
            return Created("", new EntityCreatedInfo(id));
        }

        [SwaggerResponseAttribute(System.Net.HttpStatusCode.OK, "Data successfully updated", typeof(Customer))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.BadRequest, "Invalid params", typeof(ErrorMessage))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async Task<IHttpActionResult> Put([FromBody] ZonePutData data, [FromUri] string id, [FromUri] string userName = null)
        {
            CheckData(data);
            await _dao.Update(id, data.siteId, data, userName);
            // Reading the zone back after Update returns the stored values rather than echoing the
            // request.
            var info = await _dao.GetSingle(id, userName);
            return Ok(info);
        }

        private void CheckData(ZonePutData data)
        {
            // Null-body check shared by Post and Put, so both report NoDataException the same way.
            if (data == null) throw new NoDataException();
        }

        [SwaggerResponseAttribute(System.Net.HttpStatusCode.BadRequest, "Invalid params", typeof(ErrorMessage))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async Task<IHttpActionResult> Delete([FromUri]string id, string userName = null)
        {
            // Returns an empty 200 once the DAO finishes; errors flow to ProcessExceptionFilter.
            await _dao.Delete(id, userName);
            return Ok();
        }

        private static readonly NLog.Logger _log = NLog.LogManager.GetLogger("http-api-cnt");
    }
}
