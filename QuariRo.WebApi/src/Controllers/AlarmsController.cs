/*
 * Serves two read endpoints over AlarmDao: alarm events within a time window, and the operator
 * actions for one alarm. Both run behind the API key and exception filters. The window endpoint
 * parses its own date strings, and it reports bad input by throwing BadRequestException, which is
 * left to the exception filter.
 */
using QuariRo.WebApi.Controllers.Filters;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Models;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Http;
using System.Threading.Tasks;

namespace QuariRo.WebApi.Controllers
{
	[ApiKeyFilter]
    [ProcessExceptionFilter]
    public class AlarmsController : ApiController
    {
		private static readonly Logger _log = LogManager.GetLogger("http-api-cnt");

		/// <summary>
		/// Dates must be exactly 14 digits, from year down to seconds, with no separators. Parsing
		/// is exact and culture-invariant.
		/// </summary>
		private const String FORMAT_DATE_TIME = "yyyyMMddHHmmss";

		/// <summary>
		/// Web API creates a controller per request, so each request also gets its own DAO
		/// instance.
		/// </summary>
		private AlarmDao _dao = new AlarmDao();

		/// <summary>
		/// Получить список тревожных событий
		/// </summary>
		/// <remarks>
		/// Получить актуальный на текущий момент список событий (за последние 30 секунд), либо события, обработанные последние n секунд. Длительность периода n задается в заголовке запроса
		/// </remarks>
		[HttpGet]
		[Swashbuckle.Swagger.Annotations.SwaggerResponse(403, "Access is denied (invalid apiKey)")]
		public async Task<List<AlarmModel>> Get([FromUri] String dateFrom, [FromUri] String dateTo = null, [FromUri] String userName = null) {
			IFormatProvider provider = CultureInfo.InvariantCulture;

			DateTime dateFromValue;
			// dateFrom is required: a null, empty or malformed value fails TryParseExact and ends
			// in BadRequestException.
			if (!DateTime.TryParseExact(dateFrom, FORMAT_DATE_TIME, provider, DateTimeStyles.None, out dateFromValue))
			{
				throw new BadRequestException(String.Format("Param dateFrom format {0} expected.", FORMAT_DATE_TIME));
			}
			DateTime? dateToValue = null;
			// dateTo is optional, and null or empty leaves the upper bound null for the DAO. A
			// non-empty value that fails to parse is rejected rather than ignored.
			if (!String.IsNullOrEmpty(dateTo))
			{
				DateTime tempValue;
				if (DateTime.TryParseExact(dateTo, FORMAT_DATE_TIME, provider, DateTimeStyles.None, out tempValue))
				{
					dateToValue = tempValue;
				}
				else
				{
					throw new BadRequestException(String.Format("Param dateTo format {0} expected.", FORMAT_DATE_TIME));
				}
			}


            // The parsed bounds and userName go to the DAO unchanged; an absent dateTo reaches it
            // as null.
            return await _dao.GetAlarms(dateFromValue, dateToValue, userName);
		}

		/// <summary>
		/// Получить список действий оператора по тревожному событию
		/// </summary>
		/// <remarks>
		/// Получить список всех действия оператора по тревожному событию
		/// </remarks>
		[HttpGet]
		[Swashbuckle.Swagger.Annotations.SwaggerResponse(403, "Access is denied (invalid apiKey)")]
		public async Task<List<AlarmActionModel>> Get([FromUri] Int64 alarmIndex, [FromUri] String userName = null)
		{
			// alarmIndex is bound from the query string, and a missing or non-numeric value fails
			// binding before this line runs.
			return await _dao.GetAlarmActions(alarmIndex, userName);
		}
    }
}
