/*
 * Starts a panic-button check on a site and fetches its outcome, with both steps delegated to
 * CheckPanicDao. The start endpoint fills any omitted options from ApiSettings and bounds the
 * interval before the DAO is called. The result endpoint passes its optional arguments through
 * untouched.
 */
using QuariRo.WebApi.Controllers.Filters;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Models;
using NLog;
using System.Threading.Tasks;
using System.Web.Http;

namespace QuariRo.WebApi.Controllers
{
    [ApiKeyFilter]
    [ProcessExceptionFilter]
    public class CheckPanicController : ApiController
    {
        /// <summary>
        /// These are inclusive bounds for checkInterval, in seconds.
        /// </summary>
        private const int MinCheckPanicInterval = 30;
        private const int MaxCheckPanicInterval = 180;

        private static Logger _log = LogManager.GetLogger("http-api-cnt");

        private CheckPanicDao _dao = new CheckPanicDao();

        /// <summary>
        /// Запуск проверки кнопки тревоги
        /// </summary>
        /// <remarks>
        /// Запуск проверки кнопки тревоги путем нажатия отписанной мобильным приложением кнопки тревоги
        /// </remarks>
        [HttpGet]
        [Swashbuckle.Swagger.Annotations.SwaggerResponse(200, "Результат проверки - в теле ответа", typeof(CheckPanicActionResult))]
        [Swashbuckle.Swagger.Annotations.SwaggerResponse(403, "Access is denied (invalid apiKey)")]
        public async Task<CheckPanicActionResult> CheckPanicGetResult(string checkPanicId = null, string userName = null)
        {
            // Both arguments may be null, and they pass to the DAO exactly as received.
            return await _dao.CheckPanicGetResult(checkPanicId, userName);
        }

        /// <summary>
        /// Старт проверки кнопки тревоги
        /// </summary>
        /// <remarks>
        /// Старт проверки кнопки тревоги путем нажатия отписанной мобильным приложением кнопки тревоги
        /// </remarks>
        /// <param name="checkInterval">Интервал выполнения проверки в секундах. Минимум 30 секунд, максимум 180 секунд</param>
        /// <param name="stopOnEvent">Завершать ли проверку сразу после того как от объекта будет получено тревожное событие (иными словами длительность ожидания результата проверки - произвольная)</param>
        [HttpPost]
        [Swashbuckle.Swagger.Annotations.SwaggerResponse(200, "Результат выполнения операции - в теле ответа", typeof(CheckPanicStartResult))]
        [Swashbuckle.Swagger.Annotations.SwaggerResponse(403, "Access is denied (invalid apiKey)")]
        [Swashbuckle.Swagger.Annotations.SwaggerResponseRemoveDefaults]
        public async Task<CheckPanicStartResult> CheckPanicStart(string siteId, int? checkInterval = null, bool? stopOnEvent = null, string userName = null)
        {
            if (!checkInterval.HasValue)
            {
                // The default is filled in before the range check, so a configured default outside
                // 30 to 180 makes every call that omits checkInterval fail.
                checkInterval = ApiSettings.Default.DefaultCheckPanicInterval;
            }

            // An out-of-range value returns a result that carries only a Description instead of
            // throwing, so the response stays 200 and the DAO is never called. For example, 20 and
            // 181 are rejected, while 30 and 180 pass.
            if (checkInterval < MinCheckPanicInterval || checkInterval > MaxCheckPanicInterval)
            {
                return new CheckPanicStartResult() { Description = "invalid checkInterval value" };
            }

            if (!stopOnEvent.HasValue)
            {
                // stopOnEvent is defaulted only after the interval has passed its check, since a
                // rejected call never uses it.
                stopOnEvent = ApiSettings.Default.DefaultCheckPanicStopOnEvent;
            }

            return await _dao.CheckPanicStart(siteId, checkInterval, stopOnEvent, userName);
        }
    }
}
