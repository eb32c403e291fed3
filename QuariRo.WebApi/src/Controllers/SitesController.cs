/*
 * Manages security sites over Web API: a paged and filtered list, single reads, create, update,
 * delete, and arm/disarm of a whole site. Create and update first normalise DebtInformLevel and
 * reject a negative ContractPrice. They then call SecurityObjectDao and read the site back. Arm
 * and Disarm use PartDao to check that the site has no parts before sending the command for the
 * site's transmitter.
 */
using QuariRo.WebApi.Attributes;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Models;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Hosting;
using System.Web.Http;
using QuariRo.WebApi.Controllers.Filters;

namespace QuariRo.WebApi.Controllers
{
    [ApiKeyFilter]
    [ProcessExceptionFilter]
    public class SitesController : ApiController
    {
        /// <summary>
        /// A new SecurityObjectDao is built for each controller instance.
        /// </summary>
        private SecurityObjectDao _dao = new SecurityObjectDao();

        /// <summary>
        /// Upper bound applied to pageSize in the list call.
        /// </summary>
        private const int MaxPageSize = 200;

        [HttpGet]        
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async Task<List<SecurityNumberedObject>> Get([FromBody] SecurityObjectFilter dataFilter, string userName = null, string contractNumber = null, int startFrom = 1, int? pageSize = null)
        { 
            // Example: with no pageSize, ApiSettings.Default.DefaultPageSize is used, and
            // pageSize=500 becomes 200. Only the upper bound is applied here, and startFrom is
            // passed on unchanged.
            if (!pageSize.HasValue)
                pageSize = ApiSettings.Default.DefaultPageSize;
            if (pageSize > MaxPageSize)
                pageSize = MaxPageSize;
            // A missing filter in the body is replaced by an empty SecurityObjectFilter, so the
            // DAO always receives an object.
            return await _dao.GetNumberedSiteList(userName, contractNumber, dataFilter ?? new SecurityObjectFilter(), startFrom, pageSize);
        }

        [HttpGet]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async Task<SecurityObject> Get(string id, string userName = null)
        {
            return await _dao.GetSingle(id, userName);
        }

        /// <summary> Регистрация Объекта </summary>
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Created, "Data successfully added", typeof(SiteCreatedInfo))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.BadRequest, "Invalid params", typeof(ErrorMessage))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        [SwaggerResponseRemoveDefaultsAttribute]
        public async Task<IHttpActionResult> Post([FromBody] SecurityObjectBaseData data, [FromUri] string userName = null)
        {
            if (data == null) throw new NoDataException();
            // Runs before validation and before the DAO call, so an out-of-range level is stored
            // as -1 instead of being rejected.
            CheckDebtInformLevel(data);

            // A negative monthly contract price throws BadRequestException, which the filter turns
            // into a 400.
            ValidateSecurityObjectBaseData(data);

            // A null parent id is passed. The site is then read back to return its AccountNumber
            // alongside the new id.
            var id = await _dao.Create(data, null, userName);
            var siteInfo = await _dao.GetSingle(id, userName);
            return Created("", new SiteCreatedInfo(id, siteInfo.AccountNumber.Value));
        }
               

        /// <summary> Редактирование Объекта </summary>
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.OK, "Data successfully updated", typeof(SecurityObject))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.BadRequest, "Invalid params", typeof(ErrorMessage))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async Task<IHttpActionResult> Put([FromBody] SecurityObjectBaseData data, [FromUri] string id, [FromUri] string userName = null)
        {
            if (data == null) throw new NoDataException();
            CheckDebtInformLevel(data);
            ValidateSecurityObjectBaseData(data);
            // Runs the same checks as Post in the same order, then reads the updated site back for
            // the response.
            await _dao.Update(id, null, data, userName);
            var siteInfo = await _dao.GetSingle(id, userName);
            return Ok(siteInfo);
        }

        private void CheckDebtInformLevel(SecurityObjectBaseData data)
        {
            // Null and the values -1 through 3 are kept. Any other value, for example 7 or -5, is
            // overwritten with -1 on the object passed in.
            if (data.DebtInformLevel != null && (data.DebtInformLevel < -1 || data.DebtInformLevel > 3))
            {
                data.DebtInformLevel = -1;
            }
        }

        private void ValidateSecurityObjectBaseData(SecurityObjectBaseData data)
        {
            // Zero is allowed; only values below zero are rejected.
            if (data.ContractPrice < 0)
            {
                throw new BadRequestException("Ежемесячный платёж по договору не может быть отрицательным.");
            }
        }

        [SwaggerResponseAttribute(System.Net.HttpStatusCode.BadRequest, "Invalid params", typeof(ErrorMessage))]
        [SwaggerResponseAttribute(System.Net.HttpStatusCode.Forbidden, "Access is denied (invalid apiKey)")]
        public async Task<IHttpActionResult> Delete([FromUri]string id, string userName = null)
        {       
            await _dao.Delete(id, userName);
            return Ok();
        }

        [HttpPost()]
        [Route("api/Sites/Arm")]
        [HideLog("/api/Sites/Arm", "code")]
        public async Task<IHttpActionResult> Arm(string id, string code = null, string userName = null)
        {
            // The site is read first to get its TransmitterID, and the parts check uses the same
            // id.
            var site = await _dao.GetSingle(id, userName);

            // A site that has parts is refused with a 400, so this action only arms sites without
            // parts.
            if ((await new PartDao().GetList(id, userName)).Count > 0) throw new BadRequestException("Object has parts");

            await _dao.ArmDisarm(site.TransmitterID, true, code);

            return Ok();
        }

        [HttpPost()]
        [Route("api/Sites/Disarm")]
        [HideLog("/api/Sites/Disarm", "code")]
        public async Task<IHttpActionResult> Disarm(string id, string code = null, string userName = null)
        {
            var site = await _dao.GetSingle(id, userName);

            if ((await new PartDao().GetList(id, userName)).Count > 0) throw new BadRequestException("Object has parts");

            // Mirrors Arm, with false as the arm flag.
            await _dao.ArmDisarm(site.TransmitterID, false, code);

            return Ok();
        }

        private static readonly NLog.Logger _log = NLog.LogManager.GetLogger("http-api-cnt");
    }
}
