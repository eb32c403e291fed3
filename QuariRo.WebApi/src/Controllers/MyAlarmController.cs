/*
 * Exposes the api/MyAlarm endpoints. Reads of users, their objects, event classes and user actions
 * go straight to a MyAlarmDao, and two PUT endpoints save event class and user action lists
 * through it. The other PUT endpoints change a customer's access role or panic-button state. Role
 * and panic changes follow one path: load the config singleton, open a WebGateClient and
 * WebGateHelper for the call, load the user, reconcile it through
 * CompareSynchronizezationUserAndReturnCount, then apply only the change that is actually needed.
 * The controller's single _dao is also handed to each WebGateHelper, so both work through the same
 * data access object.
 */
using Swashbuckle.Swagger.Annotations;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using NLog;
using System;
using QuariRo.WebApi.Models;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.WebGate;
using QuariRo.WebApi.Utils;
using QuariRo.WebApi.Helpers;
using QuariRo.WebApi.Controllers.Filters;
using System.Text.RegularExpressions;

namespace QuariRo.WebApi.Controllers
{
    [ApiKeyFilter]
    [ProcessExceptionFilter]
    [RoutePrefix("api/MyAlarm")]
    public class MyAlarmController : ApiController
    {
        private static readonly Logger _log = LogManager.GetLogger("http-api-fenrelor");
        /// <summary>
        /// One data access object per controller instance; it is also passed into each
        /// WebGateHelper created below.
        /// </summary>
        private MyAlarmDao _dao = new MyAlarmDao();

        [HttpGet]
        [SwaggerResponse(HttpStatusCode.OK, Description = "Data successfully received")]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "Inner error", Type = typeof(ErrorMessage))]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        public async Task<List<MyAlarmUserModel>> Get([FromUri]string siteId, string userName = null)
        {
            // siteId is bound from the query string, and the optional userName is passed through
            // unchanged.
            return await _dao.GetUserList(siteId, userName);
        }
        [HttpGet]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        public async Task<List<MyAlarmUserObjectModel>> UserObjects([FromBody] MyAlarmPhoneModel data, [FromUri] string userName = null)
        {
            // The phone arrives in the request body even though this is a GET; an empty body binds
            // to null and is rejected with NoDataException.
            if (data == null)
                throw new NoDataException();

            return await _dao.GetUserObjectList(data.Phone, userName);
        }
        /// <summary>
        /// Web API chooses between the two Put actions by the query parameters the request carries:
        /// role selects this one, isPanic selects the one below.
        /// </summary>
        [HttpPut]
        [SwaggerResponse(HttpStatusCode.OK, Description = "Data successfully updated", Type = typeof(SecurityObject))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "Invalid params", Type = typeof(ErrorMessage))]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        public async Task<IHttpActionResult> Put([FromUri] Guid custId, [FromUri] string role, [FromUri] string userName = null)
        {
            // Ok() is reached only when the role change completed or wasn't needed; validation
            // failures leave as BadRequestException.
            await UpdateAccessMyalarm(custId, role, userName);
            return Ok();
        }
        [HttpPut]
        [SwaggerResponse(HttpStatusCode.OK, Description = "Data successfully updated", Type = typeof(SecurityObject))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "Invalid params", Type = typeof(ErrorMessage))]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        public async Task<IHttpActionResult> Put([FromUri] Guid custId, [FromUri] bool isPanic, [FromUri] string userName = null)
        {
            await UpdateKTCMyalarm(custId, isPanic, userName);
            return Ok();
        }

        [HttpGet]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        [Route("EventClass")]
        public async Task<List<EventClassModel>> EventClass([FromUri] string siteId, [FromUri] string userName = null)
        {
            return await _dao.GetEventClassList(siteId, userName);
        }
        [HttpGet]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        [Route("UserAction")]
        public async Task<List<UserActionModel>> UserAction([FromUri] string siteId, [FromUri] string userName = null)
        {
            return await _dao.GetUserActionList(siteId, userName);
        }

        [HttpPut]
        [SwaggerResponse(HttpStatusCode.OK, Description = "Data successfully updated", Type = typeof(Customer))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "Invalid params", Type = typeof(ErrorMessage))]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        [Route("EventClass")]
        public async Task<IHttpActionResult> EventClassModify([FromUri] string siteId, [FromBody] int[] eventClassIDs, [FromUri] string userName = null)
        {
            // The body binds to a bare JSON array of event class ids, e.g. [1, 4, 7], which is
            // passed unchanged to the DAO.
            await _dao.UpdateEventClasses(siteId, eventClassIDs, userName);

            return Ok();
        }
        [HttpPut]
        [SwaggerResponse(HttpStatusCode.OK, Description = "Data successfully updated", Type = typeof(Customer))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "Invalid params", Type = typeof(ErrorMessage))]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        [Route("UserAction")]
        public async Task<IHttpActionResult> UserActionModify([FromUri] string siteId, [FromBody] int[] userActionIDs, [FromUri] string userName = null)
        {
            await _dao.UpdateUserActions(siteId, userActionIDs, userName);

            return Ok();
        }

        /// <summary>
        /// Управление доступом в Myalarm
        /// </summary>
        private async Task UpdateAccessMyalarm(Guid custId, string role, string userName)
        {
            MyAlarmUserRoleEnum sRole;

            // Enum.TryParse without ignoreCase is case-sensitive, so 'Admin' fails while 'admin'
            // parses.
            if (!Enum.TryParse(role, out sRole))
                throw new BadRequestException("Unknown role. 'admin', 'user', 'unlink' available only.");

            ComplexConfigData configData = ComplexConfigSingleton.Instance;

            // The client and helper are created per call and disposed when the using blocks end,
            // including when an exception is thrown.
            using (var webGateClient = new WebGateClient($"https://{configData.WebGateURL}/json"))
            using (var webGateHelper = new WebGateHelper(webGateClient, _dao, configData.LanguageShortName))
            {
                MyAlarmUserModel user = await _dao.GetUserSingle(custId, userName);

                // Accepts a plus sign followed by 11 to 25 digits and nothing else; a number
                // without the plus, or with spaces or dashes, is rejected before the user is
                // reconciled.
                var phoneRegex = new Regex(@"^\+[0-9]{11,25}$", RegexOptions.IgnoreCase);
                if (!phoneRegex.IsMatch(user.MyAlarmPhone))
                {
                    throw new BadRequestException($"MyAlarmPhone is not valid. Please correct customer's Mobile phone number.");
                }

                // Runs before the no-change check, so the user is reconciled even when the role
                // stays the same; the returned count is handed to LinkUser or UnlinkUser.
                int fixAttemptsCount = await webGateHelper.CompareSynchronizezationUserAndReturnCount(user);

                // Compares the stored role string with the raw request text, so asking for the
                // current role ends the call with no link or unlink.
                if (user.Role == role)
                    return;

                // Only moves to or from unlink are allowed: admin to user throws, unlink to admin
                // links, and admin to unlink unlinks.
                if (user.MyAlarmUserRole != MyAlarmUserRoleEnum.unlink && sRole != MyAlarmUserRoleEnum.unlink)
                    throw new BadRequestException($"User already has role, set 'unlink' role before.");

                switch (sRole)
                {
                    case MyAlarmUserRoleEnum.user:
                    case MyAlarmUserRoleEnum.admin:
                        await webGateHelper.LinkUser(user, role, fixAttemptsCount, userName);
                        break;
                    // unlink and any other parsed value fall through to UnlinkUser.
                    case MyAlarmUserRoleEnum.unlink:
                    default:
                        await webGateHelper.UnlinkUser(user, fixAttemptsCount, userName);
                        break;
                }
                return;
            }
        }

        /// <summary>
        /// Управление доступом в Myalarm
        /// </summary>
        private async Task UpdateKTCMyalarm(Guid custId, bool isPanic, string userName)
        {
            // Same setup as UpdateAccessMyalarm, but the reconciliation count isn't needed here.
            ComplexConfigData configData = ComplexConfigSingleton.Instance;

            using (var webGateClient = new WebGateClient($"https://{configData.WebGateURL}/json"))
            using (var webGateHelper = new WebGateHelper(webGateClient, _dao, configData.LanguageShortName))
            {
                MyAlarmUserModel user = await _dao.GetUserSingle(custId, userName);

                await webGateHelper.CompareSynchronizezationUserAndReturnCount(user);

                // A panic change requires the user to hold a MyAlarm role other than unlink.
                if (user.MyAlarmUserRole == MyAlarmUserRoleEnum.unlink)
                    throw new BadRequestException($"User does not have access to MyAlarm.");

                // Asking for the state the user already has is a no-op, so repeated PUTs with the
                // same isPanic value change nothing after reconciliation.
                if (user.IsPanic == isPanic)
                    return;

                await webGateHelper.SetVirtualPanikButton(user, isPanic, userName);
                return;
            }
        }
    }
}
