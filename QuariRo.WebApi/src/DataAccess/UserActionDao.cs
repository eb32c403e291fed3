/*
 * Fetches the user actions for one user name by running a stored procedure and turning each result
 * row into a UserActionModel.
 */
using QuariRo.WebApi.Helpers;
using QuariRo.WebApi.Models;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace QuariRo.WebApi.DataAccess
{

    public class UserActionDao : ScApiDaoBase
    {
        public async Task<List<UserActionModel>> GetList(string userName)
        {
            using(var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiGetUserActionList", Log, false))
            {
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));
                // Awaiting inside the using block keeps the helper undisposed until the list has
                // been fully read.
                return await helper.GetList((cols, r) => new UserActionModel(cols, r));
            }
        }

    }
}
