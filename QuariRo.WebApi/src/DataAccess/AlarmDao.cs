/*
 * Runs the two alarm list procedures, each on its own connection through SqlCommandHelper, binds
 * the date range or alarm index plus the user name parameter, and maps every row to an AlarmModel
 * or AlarmActionModel.
 */
using QuariRo.WebApi.Helpers;
using QuariRo.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace QuariRo.WebApi.DataAccess
{
    public class AlarmDao : ScApiDaoBase
    {
        /// <summary>
        /// Alarms raised from dateFrom up to dateTo (or up to now when dateTo is null).
        /// </summary>
        public async Task<List<AlarmModel>> GetAlarms(DateTime dateFrom, DateTime? dateTo, string userName)
        {
            // emptyIsNotFound is false, so a range with no alarms gives an empty list, not an
            // error.
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiGetAlarmList", Log, false))
            {
                helper.Command.AddParameterWithValue("@DateFrom", SqlDbType.DateTime, dateFrom);
                helper.Command.AddParameterWithValue("@DateTo", SqlDbType.DateTime, dateTo);
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));

                return await helper.GetList((cols, r) => new AlarmModel(cols, r));
            }
        }

        /// <summary>
        /// Lists the actions taken on one alarm; none gives an empty list in the same way.
        /// </summary>
        public async Task<List<AlarmActionModel>> GetAlarmActions(long alarmIndex, string userName)
        {
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiGetAlarmActionList", Log, false))
            {
                helper.Command.AddParameterWithValue("@AlarmIndex", SqlDbType.BigInt, alarmIndex);
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));

                return await helper.GetList((cols, r) => new AlarmActionModel(cols, r));
            }
        }
    }
}
