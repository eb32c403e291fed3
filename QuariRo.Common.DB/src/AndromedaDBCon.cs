using System.Data.SqlClient;
using QuariRo.Common.AndromedaConfig;

namespace QuariRo.Common.DB
{
    /// <summary>
    /// Connections to the A28 database named in Andromeda.ini. Each call gives a new, closed
    /// connection; the caller opens and closes it.
    /// </summary>
    public class AndromedaDBCon
    {
        private static readonly AndromedaDBCon instance = new AndromedaDBCon();

        public static AndromedaDBCon Instance => instance;

        public SqlConnection GetConnection()
        {
            return new SqlConnection(AndromedaIniFile.Instance.GetDBConnectionString());
        }
    }
}
