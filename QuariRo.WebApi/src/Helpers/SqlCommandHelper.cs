/*
 * Runs one command on a connection opened just for it. The constructor opens the connection and
 * adds the return value parameter; the caller adds its parameters through Command or Parameters,
 * runs it with QueryNoResult, GetSingle or GetList, and disposes the helper to close command and
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using NLog;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Exceptions;

namespace QuariRo.WebApi.Helpers
{
    /// <summary>
    /// One command on its own connection (connection string a28). The procedure's return code is
    /// checked with DbHelper.CheckReturnValue after the rows are read, so output parameters are
    /// readable when a method returns. With emptyIsNotFound an empty result is an error (400).
    /// </summary>
    public class SqlCommandHelper : IDisposable
    {
        private readonly SqlConnection _connection;
        private readonly Logger _log;
        private readonly bool _emptyIsNotFound;
        private readonly SqlParameter _returnValue;

        public SqlCommandHelper(CommandType type, string text, Logger log, bool emptyIsNotFound = false)
        {
            _log = log;
            _emptyIsNotFound = emptyIsNotFound;
            _connection = DbHelper.OpenConnection();
            Command = _connection.CreateCommand();
            Command.CommandType = type;
            Command.CommandText = text;
            // CheckReturnValue reads this once the command has finished.
            _returnValue = Command.AddReturnValueParameter();
        }

        public SqlCommand Command { get; }

        public SqlParameterCollection Parameters => Command.Parameters;

        public async Task QueryNoResult()
        {
            Command.DebugLogTo(_log);
            await Command.ExecuteNonQueryAsync();
            CheckReturnValue();
        }

        public async Task<T> GetSingle<T>(Func<ColumnsDictionary, SqlDataReader, T> createObject)
        {
            // Reading stops at the first kept row; with none kept the result is default(T), null
            // for classes, unless emptyIsNotFound throws first.
            var list = await Read(createObject, true);
            return list.Count > 0 ? list[0] : default(T);
        }

        public Task<List<T>> GetList<T>(Func<ColumnsDictionary, SqlDataReader, T> createObject)
        {
            return Read(createObject, false);
        }

        private async Task<List<T>> Read<T>(Func<ColumnsDictionary, SqlDataReader, T> createObject, bool firstOnly)
        {
            var res = new List<T>();
            Command.DebugLogTo(_log);
            using (var r = await Command.ExecuteReaderAsync())
            {
                // Column indexes are found once and shared by every createObject call.
                var cols = DbHelper.FindColumnIndexes(r);
                while (await r.ReadAsync())
                {
                    // A mapper throwing SkipElementException drops only that row, and with
                    // firstOnly the loop goes on to the next one.
                    try
                    {
                        res.Add(createObject(cols, r));
                    }
                    catch (SkipElementException) { }

                    if (firstOnly && res.Count > 0) break;
                }
            }

            // Checked after the reader is disposed because a SqlCommand fills its return and
            // output parameters only once the reader is closed.
            CheckReturnValue();
            if (_emptyIsNotFound && res.Count == 0)
                throw new BadRequestException("Not found.");

            return res;
        }

        private void CheckReturnValue()
        {
            // Without an @ErrorMessage parameter a new one holding DBNull is passed, so
            // DbHelper.CheckReturnValue always gets one.
            var errorMessage = Parameters.Contains("@ErrorMessage")
                ? Parameters["@ErrorMessage"]
                : new SqlParameter("@ErrorMessage", DBNull.Value);
            DbHelper.CheckReturnValue(_returnValue, errorMessage);
        }

        public void Dispose()
        {
            Command.Dispose();
            _connection.Dispose();
        }
    }
}
