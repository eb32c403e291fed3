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
    /// Parameters has no setter; it starts as an empty list that callers add to.
    /// </summary>
    public class SpInfo
    {
        public string Name { get; set; }
        public List<SqlParameter> Parameters { get; } = new List<SqlParameter>();
    }


}
