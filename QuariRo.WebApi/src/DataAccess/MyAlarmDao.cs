using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using QuariRo.WebApi.Helpers;
using QuariRo.WebApi.Models;
using System.Collections.Generic;
using QuariRo.WebApi.Exceptions;

namespace QuariRo.WebApi.DataAccess
{
    /// <summary>
    /// Works with the customers, event classes and user actions of the mobile alarm app. Every
    /// procedure also receives the requesting user name.
    /// </summary>
    class MyAlarmDao : ScApiDaoBase
    {
        /// <summary>
        /// Возвращает клиента, указанного параметром custId. userName - имя пользователя, запросившего операцию
        /// Используется в методе GetMyAlarmUserSingle ScApiController
        /// </summary>
        public async Task<MyAlarmUserModel> GetUserSingle(Guid custId, string userName)
        {
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiGetMyAlarmObjCust", Log, emptyIsNotFound: true))
            {
                helper.Command.AddParameterWithValue("@ObjCustGUID", SqlDbType.UniqueIdentifier, custId);
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));
                return await helper.GetSingle((cols, r) => new MyAlarmUserModel(cols, r));
            }
        }

        /// <summary>
        /// Меняет настройки клиента, указанного параметром custId. userName - имя пользователя, запросившего операцию.
        /// Используется в методе PutMyAlarmUser ScApiController
        /// </summary>
        public async Task UpdateUser(Guid custId, string myAlarmUserId, string role, bool isPanic, string userName)
        {
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiModifyMyAlarmObjCust", Log, emptyIsNotFound: true))
            {
                helper.Command.AddParameterWithValue("@ObjCustGUID", SqlDbType.UniqueIdentifier, custId);
                helper.Command.AddParameterWithValue("@MyAlarmUserID", SqlDbType.NVarChar, myAlarmUserId);
                // Enum.Parse is case-sensitive and throws ArgumentException for an unknown role
                // name. Digit strings are accepted even when no role has that value.
                helper.Command.AddParameterWithValue("@MyAlarmUserRole", SqlDbType.Int, Enum.Parse(typeof(MyAlarmUserRoleEnum), role));
                helper.Command.AddParameterWithValue("@MyAlarmPanicEnabled", SqlDbType.Bit, isPanic);
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));

                await helper.QueryNoResult();
            }
        }

        /// <summary>
        /// Возвращает список всех клиентов сайта, указанного параметром siteId. userName - имя пользователя, запросившего операцию
        /// Используется в методе GetMyAlarmUserList ScApiController
        /// </summary>
        public async Task<List<MyAlarmUserModel>> GetUserList(string siteId, string userName)
        {
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiGetMyAlarmObjCustList", Log, emptyIsNotFound: true))
            {
                // A null or empty siteId is sent as DBNull, while text that is not a GUID throws
                // IdFormatException before any database call.
                helper.Command.AddIdParameterWithValue("@ObjectGUID", siteId);
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));

                return await helper.GetList((cols, r) => new MyAlarmUserModel(cols, r));
            }
        }

        /// <summary>
        /// Возвращает список зарегистрированных клиентом объектов по номеру телефона.
        /// Используется в методе GetMyAlarmUserObjectList ScApiController
        /// </summary>
        public async Task<List<MyAlarmUserObjectModel>> GetUserObjectList(string phone, string userName)
        {
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiGetMyAlarmObjectList", Log, emptyIsNotFound: true))
            {
                helper.Command.AddParameterWithValue("@MyAlarmPhone", SqlDbType.NVarChar, phone);
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));

                return await helper.GetList((cols, r) => new MyAlarmUserObjectModel(cols, r));
            }
        }
        /// <summary>
        /// Возвращает все типы извещения для объекта. userName - имя пользователя, запросившего операцию
        /// Используется в методе GetMyAlarmEventClassList ScApiController
        /// </summary>
        public async Task<List<EventClassModel>> GetEventClassList(string siteId, string userName)
        {
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiGetMyAlarmEventClassList", Log, emptyIsNotFound: true))
            {
                helper.Command.AddIdParameterWithValue("@ObjectGUID", siteId);
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));

                return await helper.GetList((cols, r) => new EventClassModel(cols, r));
            }
        }
        /// <summary>
        /// Возвращает все возможные команды пользователя для объекта. userName - имя пользователя, запросившего операцию
        /// Используется в методе GetMyAlarmUserActionList ScApiController
        /// </summary>
        public async Task<List<UserActionModel>> GetUserActionList(string siteId, string userName)
        {
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiGetMyAlarmUserActionList", Log, emptyIsNotFound: true))
            {
                helper.Command.AddIdParameterWithValue("@ObjectGUID", siteId);
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));

                return await helper.GetList((cols, r) => new UserActionModel(cols, r));
            }
        }

        /// <summary>
        /// Создает перечень типов сообщений для детектора объекта.
        /// Используется в методе PutMyAlarmEventClass ScApiController
        /// </summary>
        public async Task UpdateEventClasses(string siteId, int[] eventClassIDs, string userName)
        {
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiModifyMyAlarmEventClass", Log, emptyIsNotFound: true))
            {
                helper.Command.AddIdParameterWithValue("@ObjectGUID", siteId);
                // The ids travel as one comma-separated string, e.g. {3, 7, 12} becomes "3,7,12".
                // An empty array sends "", and a null array throws ArgumentNullException.
                helper.Command.AddParameterWithValue("EventClassIDs", SqlDbType.NVarChar, string.Join(",", eventClassIDs));
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));

                await helper.QueryNoResult();
            }
        }

        /// <summary>
        /// Создает перечень автоматических команд для детектора объекта.
        /// Используется в методе PutMyAlarmUserAction ScApiController
        /// </summary>
        public async Task UpdateUserActions(string siteId, int[] userActionIDs, string userName)
        {
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiModifyMyAlarmUserAction", Log, emptyIsNotFound: true))
            {
                helper.Command.AddIdParameterWithValue("@ObjectGUID", siteId);
                // Same comma-joined format as the event class list; here the parameter name also
                // has no "@" prefix.
                helper.Command.AddParameterWithValue("UserActionIDs", SqlDbType.NVarChar, string.Join(",", userActionIDs));
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));

                await helper.QueryNoResult();
            }
        }
    }
}
