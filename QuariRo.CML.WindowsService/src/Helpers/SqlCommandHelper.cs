using System;
using System.Data;
using System.Data.SqlClient;
using QuariRo.Common.DB;

namespace QuariRo.CML.WindowsService.Helpers
{
    /// <summary>
    /// One command on its own connection from AndromedaDBCon; Dispose closes both.
    /// </summary>
    public class SqlCommandHelper : IDisposable
    {
        private SqlConnection _connection;

        public SqlCommand Command { get; private set; }

        public SqlCommandHelper(CommandType type, string text)
        {
            _connection = AndromedaDBCon.Instance.GetConnection();
            Command = _connection.CreateCommand();
            Command.CommandType = type;
            Command.CommandText = text;
        }

        public int QueryNoResult()
        {
            Open();
            return Command.ExecuteNonQuery();
        }

        /// <summary>
        /// The first row made into T by the factory, or default(T) when there is no row.
        /// </summary>
        public T GetSingle<T>(Func<ColumnsDictionary, SqlDataReader, T> factory)
        {
            Open();
            using (SqlDataReader r = Command.ExecuteReader())
            {
                return r.Read() ? factory(DBWorker.FindColumnIndexes(r), r) : default(T);
            }
        }

        private void Open()
        {
            if (_connection.State != ConnectionState.Open) _connection.Open();
        }

        public void Dispose()
        {
            if (Command != null)
            {
                Command.Dispose();
                Command = null;
            }
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }
    }
}
