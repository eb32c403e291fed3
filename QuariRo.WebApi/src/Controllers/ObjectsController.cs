using System;
using System.Collections.Generic;
using System.Net;
using System.Web.Http;
using Swashbuckle.Swagger.Annotations;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Models;
using QuariRo.WebApi.DataAccess;
using NLog;
using System.Threading.Tasks;
using QuariRo.WebApi.Controllers.Filters;

namespace QuariRo.WebApi.Controllers
{
    [ApiKeyFilter]
    [ProcessExceptionFilter]
    public class ObjectsController : ApiController
    {

        private SecurityObjectDao _dao = new SecurityObjectDao();
        private static Logger _log = LogManager.GetCurrentClassLogger();

        // GET api/<controller>
        [HttpGet]
        [SwaggerResponse(HttpStatusCode.Forbidden, "Доступ запрещен (некорректный apiKey)")]
        public async Task<List<SecurityObject>> Get(string userName = null, string contractNumber = null,
                                                     int startFrom = 1, int? pageSize = null) {
            // A missing pageSize falls back to the configured default, so the list is always
            // paged. An explicit value is passed on unchanged.
            if (!pageSize.HasValue) {
                pageSize = ApiSettings.Default.DefaultPageSize;
            }
            return await _dao.GetList(userName: userName, contractNumber: contractNumber, startFrom: startFrom, pageSize: pageSize);
        }

        // GET api/<controller>/5
        [HttpGet]
        [SwaggerResponse(HttpStatusCode.Forbidden, "Доступ запрещен (некорректный apiKey)")]
        public async Task<SecurityObject> Get(string id, string userName = null)
        {
            return await _dao.GetSingle(id, userName: userName);
        }

        // POST api/<controller>
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(EntityCreatedInfo), Description = "Успешное добавление данных")]
        [SwaggerResponse(HttpStatusCode.BadRequest, Type = typeof(ErrorMessage), Description = "Некорректные данные")]
        [SwaggerResponse(HttpStatusCode.Forbidden, "Доступ запрещен (некорректный apiKey)")]
        [SwaggerResponseRemoveDefaults]
        public async Task<IHttpActionResult> Post([FromBody]SecurityObjectBaseData data, [FromUri] string userName = null)
        {
            // An empty or unparseable body binds to null. The exception filter then turns
            // NoDataException into an error response.
            if (data == null)
            {
                throw new NoDataException();
            }

            //если debtInformLevel дан неправильно, мы его не прогоняем через валидацию, а просто убираем его отсюда, чтобы в БД было значение по умолчанию 
            CheckDebtInformLevel(data);

            // Objects have no parent, so objectId is null here.
            var id = await _dao.Create(data, objectId: null, userName: userName);

            //сформируем адрес для объекта на основе маршрута, по которому пришел запрос и его ID
            //адрес нужен для проставления в заголовок Location у результата
            var url = Url.Route("DefaultApi", new { url = "objects", id = id });
            //Вернем также ObjectNumber объекта, чтобы клиент его мог отобразить для пользователя
            var createdObject = await _dao.GetSingle(id, userName);
            var ret = new EntityCreatedInfo(id, url, createdObject.AccountNumber.ToString());
            return Created(url, ret);
        }

        // PUT api/<controller>/5
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(SecurityObject), Description = "Успешное обновление данных")]
        [SwaggerResponse(HttpStatusCode.BadRequest, Type = typeof(ErrorMessage), Description = "Некорректные данные")]
        [SwaggerResponse(HttpStatusCode.Forbidden, "Доступ запрещен (некорректный apiKey)")]
        public async Task<IHttpActionResult> Put([FromBody]SecurityObjectBaseData data, [FromUri]string id, [FromUri] string userName = null)
        {
            if (data == null)
            {
                throw new NoDataException();
            }
            //если debtInformLevel дан неправильно, мы его не прогоняем через валидацию, а просто убираем его отсюда, чтобы в БД было значение по умолчанию 
            CheckDebtInformLevel(data);

            // The object is read back after the update so the response shows the stored state,
            // including defaults the database has filled in.
            await _dao.Update(id, objectId: null, data: data, userName: userName);
            var retData = await _dao.GetSingle(id, userName);
            return Ok(retData);
        }

        // DELETE api/<controller>/5
        [ApiKeyFilter]
        [SwaggerResponse(HttpStatusCode.BadRequest, Type = typeof(ErrorMessage), Description = "Некорректные данные")]
        [SwaggerResponse(HttpStatusCode.Forbidden, "Доступ запрещен (некорректный apiKey)")]
        [SwaggerResponse(HttpStatusCode.OK, "Данные удалены")]
        public async Task<IHttpActionResult> Delete([FromUri]string id, string userName = null)
        {
            await _dao.Delete(id, userName);
            return Ok();
        }

        /// <summary>
        /// Если уровень ограничения кривой, то мы его убираем сразу, тем самым кладя значение по умолчанию в БД
        /// </summary>
        /// <param name="data"></param>
        private void CheckDebtInformLevel(SecurityObjectBaseData data) {
            // The accepted range is -1 to 3 inclusive. Any value outside it becomes -1; for
            // example, 5 becomes -1 and 2 is kept. A null value is left as is.
            if (data.DebtInformLevel != null && (data.DebtInformLevel < -1 || data.DebtInformLevel > 3)) {
                //Бывает, что в REST проверка на корректные значения не срабатывает, поэтому доп. проверяем тут
                data.DebtInformLevel = -1;
            }
        }

    }
}
