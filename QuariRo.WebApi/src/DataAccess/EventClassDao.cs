/*
 * Fetches the event classes for a user by calling the ScApiGetEventClassList procedure with
 * @UserName and building one EventClassModel from each result row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using QuariRo.WebApi.Helpers;
using QuariRo.WebApi.Models;

namespace QuariRo.WebApi.DataAccess
{
    public class EventClassDao : ScApiDaoBase
    {
        /// <summary>
        /// userName is passed to the procedure as @UserName.
        /// </summary>
        public async Task< List<EventClassModel>> GetList(string userName)
        {
            // Passes emptyIsNotFound false, while the MyAlarm lookups pass true. The helper is
            // disposed after the awaited list has been built.
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiGetEventClassList", Log, emptyIsNotFound: false))
            {
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));
                return await helper.GetList((cols, r) => new EventClassModel(cols, r));
            }
        }
    }
}
