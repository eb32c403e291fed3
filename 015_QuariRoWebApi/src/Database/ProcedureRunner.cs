using System.Collections.Generic;
using System.Data.SqlClient;

namespace QuariRo.WebApi.Database
{
    /// <summary>
    /// Execute has an empty body, so calling it sends nothing to the database.
    /// </summary>
    public class ProcedureRunner
    {
        public void Execute(SpInfo info)
        {
            
        }
    }

    /// <summary>
    /// Parameters has no setter and no initializer, so it stays null unless set from inside the
    /// class.
    /// </summary>
    public class SpInfo
    {
        public string Name { get; set; }
        public List<SqlParameter> Parameters { get; }
    }


}
