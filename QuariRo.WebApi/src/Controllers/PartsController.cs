/*
 * Manages the parts of a site over Web API, and every action passes the optional userName to the
 * DAO. CRUD calls go straight to PartDao. Arm and Disarm first look the part up, then send its
 * transmitter id and part number to ArmDisarm. ApiKeyFilter guards all actions, and
 * ProcessExceptionFilter maps validation exceptions to 400.
 */
using QuariRo.WebApi.Controllers.Filters;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Web.Http;
using Swashbuckle.Swagger.Annotations;
using System.Net;
using QuariRo.WebApi.Attributes;

namespace QuariRo.WebApi.Controllers
{
    [ApiKeyFilter]
    [ProcessExceptionFilter]
    public class PartsController : ApiController
    {
        /// <summary>
        /// A new PartDao is built for each controller instance.
        /// </summary>
        private PartDao _dao = new PartDao();

        [HttpGet]        
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async System.Threading.Tasks.Task<List<Part>> Get([FromUri] string siteId, string userName = null)
        {
            return await _dao.GetList(siteId, userName);
        }

        [HttpGet]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async System.Threading.Tasks.Task<Part> GetSingle(string id, string userName = null)
        {
            return await _dao.GetSingle(id, userName);
        }

        /// <summary> Регистрация раздела </summary>
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Created, "Data successfully added", typeof(EntityCreatedInfo))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.BadRequest, "Invalid params", typeof(ErrorMessage))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        [SwaggerResponseRemoveDefaultsAttribute]
        public async System.Threading.Tasks.Task<IHttpActionResult> Post([FromUri] string siteId, [FromBody] PartBaseData data, [FromUri] string userName = null)
        {
            // A null body means nothing was sent; NoDataException is reported through the
            // exception filter.
            if (data == null) throw new NoDataException();
            var id = await _dao.Create(data, siteId, userName);
            // Location is left empty, and the body holds only the id returned by Create.
            return Created(string.Empty, new EntityCreatedInfo(id));            
        }

        [SwaggerResponseAttribute(System.Net.HttpStatusCode.OK, "Data successfully updated", typeof(Customer))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.BadRequest, "Invalid params", typeof(ErrorMessage))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async System.Threading.Tasks.Task<IHttpActionResult> Put([FromBody] PartPutData data, [FromUri] string id, [FromUri] string userName = null)
        {
            if (data == null) throw new NoDataException();
            // The site id is taken from the body. The updated part is then read back so the client
            // sees the stored values.
            await _dao.Update(id, data.siteId, data, userName);
            var info = await _dao.GetSingle(id, userName);
            return Ok(info);
        }

        [SwaggerResponseAttribute(System.Net.HttpStatusCode.BadRequest, "Invalid params", typeof(ErrorMessage))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.OK, "Data successfully updated", typeof(Customer))]
        public async System.Threading.Tasks.Task<IHttpActionResult> Delete([FromUri]string id, string userName = null)
        {
            await _dao.Delete(id, userName);
            return Ok();
        }

        [HttpPost()]
        [Route("api/Parts/Arm")]
        [HideLog("/api/Parts/Arm", "code")]
        public async System.Threading.Tasks.Task<IHttpActionResult> Arm(string id, string code = null, string userName = null)
        {
            // GetSingle runs first so that the transmitter id and part number come from stored
            // data rather than from the request.
            var part = await _dao.GetSingle(id, userName);

            // PartNumber.Value would throw on a null number, so this check turns that case into a
            // BadRequestException before any command is sent.
            if (!part.PartNumber.HasValue) throw new QuariRo.WebApi.Exceptions.BadRequestException("PartNumber is null");

            // Passing true arms the part; Disarm calls the same method with false. code may be
            // null when the client omits it.
            await _dao.ArmDisarm(part.TransmitterID, part.PartNumber.Value, true, code);

            return Ok();
        }


        [HttpPost()]
        [Route("api/Parts/Disarm")]
        [HideLog("/api/Parts/Disarm", "code")]
        public async System.Threading.Tasks.Task<IHttpActionResult> Disarm(string id, string code = null, string userName = null)
        {
            var part = await _dao.GetSingle(id, userName);
            if (!part.PartNumber.HasValue) throw new QuariRo.WebApi.Exceptions.BadRequestException("PartNumber is null");
            // Same steps as Arm, with false as the arm flag.
            await _dao.ArmDisarm(part.TransmitterID, part.PartNumber.Value, false, code);
            return Ok();
        }

        private static readonly NLog.Logger _log = NLog.LogManager.GetLogger("http-api-cnt");
    }
}
