/*
 * Each call takes a new connection from AndromedaDBCon, builds the stored-procedure command
 * through CreateCommand and disposes both when done. ExecuteNonQuery returns the affected row
 * count, and GetDataTable returns all rows of the first result set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace QuariRo.Common.DB
{
    /// <summary>
    /// Runs stored procedures of the A28 database with named parameters; null goes as DBNull and
    /// an enum as its number.
    /// </summary>
    public static class DBHelper
    {
        public static int ExecuteNonQuery(string spName, Dictionary<string, object> prms, int timeoutSec)
        {
            using (var connection = AndromedaDBCon.Instance.GetConnection())
            using (var command = CreateCommand(connection, spName, prms, timeoutSec))
            {
                // The connection arrives closed, so it is opened here, after the command has been
                // built.
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        public static DataTable GetDataTable(string spName, Dictionary<string, object> prms, int timeoutSec)
        {
            using (var connection = AndromedaDBCon.Instance.GetConnection())
            using (var command = CreateCommand(connection, spName, prms, timeoutSec))
            using (var adapter = new SqlDataAdapter(command))
            {
                var table = new DataTable();
                // Fill opens the closed connection itself and closes it again afterwards, so no
                // Open call is needed.
                adapter.Fill(table);
                return table;
            }
        }

        private static SqlCommand CreateCommand(SqlConnection connection, string spName, Dictionary<string, object> prms, int timeoutSec)
        {
            var command = connection.CreateCommand();
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = spName;
            // For SqlCommand a timeout of 0 means no limit, and a negative value throws
            // ArgumentException.
            command.CommandTimeout = timeoutSec;
            // A null prms dictionary throws NullReferenceException here.
            foreach (var prm in prms)
                command.Parameters.AddWithValue(prm.Key, prm.Value is Enum ? Convert.ToInt32(prm.Value) : prm.Value ?? DBNull.Value);
            return command;
        }
    }
}
