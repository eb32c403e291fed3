using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using QuariRo.WebApi.Helpers;
using QuariRo.WebApi.Models;
using NLog;
using System.Collections.Generic;

namespace QuariRo.WebApi.DataAccess
{
    /// <summary>
    /// Queries for mobile users and their objects by phone, with paging by row number.
    /// </summary>
    class NevaDao : ScApiDaoBase
    {
        /// <summary>
        /// Exposes the protected logger to callers outside the DAO hierarchy.
        /// </summary>
        public Logger GetLogger()
        {
            return Log;
        }

        /// <summary>
        /// Возвращает список всех мобильных телефонов клиентов в порядке убывания UserNumber
        /// </summary>
        /// <param name="startFrom">Порядковый номер первой необходимой записи</param>
        /// <param name="pageSize">Необходимое количество записей. 0 - все.</param>
        /// <returns>Список телефонов с присовенными порядковыми номерами</returns>
        internal async Task<List<NevaNumberedMobileUserModel>> GetMobileUsers(int startFrom, int pageSize)
        {
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiNevaGetMobileObjCustList", Log, emptyIsNotFound: true))
            {
                helper.Command.AddParameterWithValue("@FirstRowNumber", SqlDbType.Int, startFrom);
                // A pageSize of 0 asks for all rows, as the summary above states.
                helper.Command.AddParameterWithValue("@RowCount", SqlDbType.Int, pageSize);

                return await helper.GetList((cols, r) => new NevaNumberedMobileUserModel(cols, r));
            }
        }

        /// <summary>
        /// Ищет ФИО клиента по номеру его мобильного телефона
        /// </summary>
        /// <param name="phone">Номер телефона клиента</param>
        /// <returns>ФИО клиента или null, если телефон не найден или не привязан к клиенту</returns>
        internal async Task<NevaMobileUserModel> GetMobileUserFIO(string phone)
        {
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiNevaGetUserFIO", Log, emptyIsNotFound: true))
            {
                helper.Command.AddParameterWithValue("@Phone", SqlDbType.NVarChar, phone);
                // The output starts as DBNull, so when the procedure leaves it unset the "as
                // string" cast below gives a null FIO.
                var fioParam = new SqlParameter("@FIO", SqlDbType.NVarChar, 128) { Direction = ParameterDirection.Output, Value = System.DBNull.Value };
                helper.Command.Parameters.Add(fioParam);
                // Results arrive only through the output parameter, so the command is run without
                // reading any rows.
                await helper.QueryNoResult();
                return new NevaMobileUserModel(phone, fioParam.Value as string);
            }
        }

        /// <summary>
        /// Возвращает список объектов, привязанных к клиенту, по мобильному телефону клиента
        /// </summary>
        /// <param name="phone">Мобильный телефон</param>
        /// <param name="startFrom">Порядковый номер первой необходимой записи</param>
        /// <param name="pageSize">Необходимое количество записей. 0 - все.</param>
        /// <returns>Список объектов</returns>
        internal async Task<List<SecurityNumberedObject>> GetObjects(string phone, int startFrom, int pageSize)
        {
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiNevaGetObjList", Log, emptyIsNotFound: true))
            {
                helper.Command.AddParameterWithValue("@Phone", SqlDbType.NVarChar, phone);
                helper.Command.AddParameterWithValue("@FirstRowNumber", SqlDbType.Int, startFrom);
                helper.Command.AddParameterWithValue("@RowCount", SqlDbType.Int, pageSize);

                return await helper.GetList((cols, r) => new SecurityNumberedObject(cols, r));
            }
        }
    }
}
