using System;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Models;
using QuariRo.WebApi.Utils;
using QuariRo.WebApi.WebGate;
using QuariRo.WebApi.WebGate.Requests;
using QuariRo.WebApi.WebGate.Responses;

namespace QuariRo.WebApi.Helpers
{
    /// <summary>
    /// Carries out the MyAlarm access changes on the gateway and writes the result to the
    /// customer's row (ScApiModifyMyAlarmObjCust). The user model is updated in place, so the
    /// caller sees the state the gateway and the database have afterwards. Internal because it
    /// takes the internal MyAlarmDao.
    /// </summary>
    internal class WebGateHelper : IDisposable
    {
        private static readonly Logger _log = LogManager.GetLogger("http-api-fenrelor");
        private readonly WebGateClient _client;
        private readonly MyAlarmDao _dao;
        private readonly string _lang;
        private readonly ComplexConfigData _config = ComplexConfigSingleton.Instance;

        public WebGateHelper(WebGateClient client, MyAlarmDao dao, string languageShortName)
        {
            _client = client;
            _dao = dao;
            _lang = languageShortName;
        }

        /// <summary>
        /// Reads the gateway's users of the customer's object and, where the row differs from the
        /// gateway (id, role; a user the gateway does not know is unlinked and has no panic
        /// button), writes the gateway's state to the row and the model. Returns the number of
        /// rows fixed (0 or 1).
        /// </summary>
        public async Task<int> CompareSynchronizezationUserAndReturnCount(MyAlarmUserModel user)
        {
            var list = await _client.SendAsync<GetUserListResponse>(
                new GetUserListRequest(user.ObjectNumber, _config.SecurityCenterID, _config.Expires, _config.Signature));
            GetUserListItem item = list.response?.FirstOrDefault(u => u.customer_id == user.ObjCustID);

            string id = item?.myalarm_user_id ?? user.MyAlarmUserID;
            string role = item?.role ?? MyAlarmUserRoleEnum.unlink.ToString();
            bool isPanic = item != null && user.IsPanic;
            if (id == user.MyAlarmUserID && role == user.Role && isPanic == user.IsPanic)
                return 0;

            _log.Info("MyAlarm user {0} of object {1}: row {2}/{3} fixed to gateway {4}/{5}",
                user.ObjCustID, user.ObjectNumber, user.MyAlarmUserID, user.Role, id, role);
            await Save(user, id, role, isPanic, null);
            return 1;
        }

        public async Task LinkUser(MyAlarmUserModel user, string role, int fixAttemptsCount, string userName)
        {
            var request = new LinkUserRequest(user.ObjectNumber, _config.SecurityCenterID, _config.Expires, _config.Signature)
            {
                CustomerID = user.ObjCustID,
                PhoneNumber = user.MyAlarmPhone,
                UserRole = role,
                // A user linked before keeps the gateway's id; a new one gets it from the answer.
                MyAlarmUserID = string.IsNullOrEmpty(user.MyAlarmUserID) ? null : user.MyAlarmUserID,
                Lang = _lang
            };
            var response = await _client.SendAsync<LinkUserResponse>(request);

            _log.Info("MyAlarm user {0} of object {1} linked as {2} (id {3}, new {4}, {5} fixed before)",
                user.ObjCustID, user.ObjectNumber, role, response.response.myalarm_user_id, response.response.is_new_user, fixAttemptsCount);
            await Save(user, response.response.myalarm_user_id, role, user.IsPanic, userName);
        }

        public async Task UnlinkUser(MyAlarmUserModel user, int fixAttemptsCount, string userName)
        {
            var request = new UnlinkUserRequest(user.ObjectNumber, _config.SecurityCenterID, _config.Expires, _config.Signature)
            {
                MyAlarmUserID = user.MyAlarmUserID
            };
            using (await _client.SendAsync(request)) { }

            _log.Info("MyAlarm user {0} of object {1} unlinked (id {2}, {3} fixed before)",
                user.ObjCustID, user.ObjectNumber, user.MyAlarmUserID, fixAttemptsCount);
            // The id stays in the row, so a later link reuses it; the panic button goes with the link.
            await Save(user, user.MyAlarmUserID, MyAlarmUserRoleEnum.unlink.ToString(), false, userName);
        }

        public async Task SetVirtualPanikButton(MyAlarmUserModel user, bool isPanic, string userName)
        {
            var request = new EnableVirtualPanikButtonRequest(user.ObjectNumber, _config.SecurityCenterID, _config.Expires, _config.Signature)
            {
                MyAlarmUserID = user.MyAlarmUserID,
                Enabled = isPanic ? 1 : 0
            };
            using (await _client.SendAsync(request)) { }

            await Save(user, user.MyAlarmUserID, user.Role, isPanic, userName);
        }

        private async Task Save(MyAlarmUserModel user, string id, string role, bool isPanic, string userName)
        {
            await _dao.UpdateUser(user.CustomerID, id, role, isPanic, userName);
            user.MyAlarmUserID = id;
            user.Role = role;
            user.MyAlarmUserRole = (MyAlarmUserRoleEnum)Enum.Parse(typeof(MyAlarmUserRoleEnum), role);
            user.IsPanic = isPanic;
        }

        /// <summary>
        /// Nothing to release: the client belongs to the caller.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
