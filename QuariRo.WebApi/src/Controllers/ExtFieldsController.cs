/*
 * Provides CRUD endpoints for the extended fields attached to a site, each a thin wrapper over
 * ExtFieldDao. Post and Put reject a missing body with NoDataException before touching the DAO.
 * Post answers 201 with the new id, and Put reads the field back after updating it so the response
 * shows the stored state. Exceptions from the DAO are left to ProcessExceptionFilter.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;

using QuariRo.WebApi.Controllers.Filters;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Models;
using QuariRo.WebApi.Exceptions;

using NLog;

namespace QuariRo.WebApi.Controllers
{
    [ApiKeyFilter]
    [ProcessExceptionFilter]
    public class ExtFieldsController : ApiController
    {
        private static readonly Logger _log = LogManager.GetLogger("http-api-cnt");

        private ExtFieldDao _dao = new ExtFieldDao();

        /// <summary>
        /// Получить список расширенных полей по объекту
        /// </summary>
        /// <remarks>
        /// Получить расширенные поля объекта по его идентификатору
        /// </remarks>
		[HttpGet]
		[ApiKeyFilter]
		[Swashbuckle.Swagger.Annotations.SwaggerResponse(403, "Access is denied (invalid apiKey)")]
		public async Task<System.Collections.Generic.List<ExtField>> Get([FromUri] string siteId, string userName = null)
		{
            // Named arguments keep siteId and userName from being swapped, since both are strings.
            return await _dao.GetList(siteId: siteId, userName: userName);
		}

        /// <summary>
        /// Получить одно расширенное поле по его идентификатору
        /// </summary>
        /// <remarks>
        /// Получить расширенное поля объекта
        /// </remarks>
        [HttpGet]
        [ApiKeyFilter]
        [Swashbuckle.Swagger.Annotations.SwaggerResponse(403, "Access is denied (invalid apiKey)")]
        public async Task<ExtField> GetSingle(String id, String userName = null)
        {
             // The DAO result is returned as is, and this method does not check whether the field
             // was found.
             return await _dao.GetSingle(id, userName);
        }


        /// <summary>
        /// Добавить расширенное поля к объекту
        /// </summary>
        /// <remarks>
        /// Добавить расширенное поле к объекту по его идентификатору
        /// </remarks>
		[Swashbuckle.Swagger.Annotations.SwaggerResponse(201, "Data successfully added", typeof(EntityCreatedInfo))]
		[Swashbuckle.Swagger.Annotations.SwaggerResponse(400, "Invalid params", typeof(ErrorMessage))]
		[Swashbuckle.Swagger.Annotations.SwaggerResponse(403, "Access is denied (invalid apiKey)")]
		[Swashbuckle.Swagger.Annotations.SwaggerResponseRemoveDefaults]
		public async Task<IHttpActionResult> Post([FromUri] String siteId, [FromBody] ExtFieldBaseData data, [FromUri] String userName = null)
        {
            if (null == data)
            {
				// Web API binds an empty request body to null, so this stops a request that has no
				// body.
				throw new NoDataException();
            }

            // Create yields the new id as a string, and it is wrapped in EntityCreatedInfo as the
            // 201 body.
            String id = await _dao.Create(data, siteId, userName);

            return Created("", new EntityCreatedInfo(id));
        }

        /// <summary>
        /// Изменить данные ранее добавленного расширенного поля
        /// </summary>
        /// <remarks>
        /// Изменить данные ранее добавленного расширенного поля
        /// </remarks>
        [Swashbuckle.Swagger.Annotations.SwaggerResponse(200, "Data successfully updated", typeof(Customer))]
        [Swashbuckle.Swagger.Annotations.SwaggerResponse(400, "Invalid params", typeof(ErrorMessage))]
        [Swashbuckle.Swagger.Annotations.SwaggerResponse(403, "Access is denied (invalid apiKey)")]
        [ApiKeyFilter]
        public async Task<IHttpActionResult> Put([FromBody] ExtFieldPutData data, [FromUri] String id, [FromUri] String userName = null)
        {
            if (null == data)
            {
                throw new NoDataException();
            }

            // The owning site comes from the body's ObjectId, while the field id comes from the
            // URL.
            await _dao.Update(id, data.ObjectId, data, userName);

            // A second read returns the field as it was stored after the update, rather than
            // echoing the request data.
            ExtField updatedField = await _dao.GetSingle(id, userName);
            return Ok(updatedField);
        }

		/// <summary>
		/// Удалить ранее добавленного расширенное поле
		/// </summary>
		/// <remarks>
		/// Удалить ранее добавленного расширенного поля по его идентификатору
		/// </remarks>
		[Swashbuckle.Swagger.Annotations.SwaggerResponse(400, "Invalid params", typeof(ErrorMessage))]
		[Swashbuckle.Swagger.Annotations.SwaggerResponse(403, "Access is denied (invalid apiKey)")]
		[HttpDelete]
		public async Task<IHttpActionResult> Delete([FromUri] String id, [FromUri] String userName = null)
        {
            // Once the DAO call completes, the answer is 200 with no body, and any failure
            // surfaces only as an exception.
            await _dao.Delete(id, userName);
            return Ok();
        }
    }
}
