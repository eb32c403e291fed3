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
            // The userName argument is never sent to the procedure, so every caller gets the same
            // list.
            using(var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiGetUserActionList", Log, false))
            {
                return await helper.GetList((cols, r) => new UserActionModel(cols, r));
            }
        }

    }
}
