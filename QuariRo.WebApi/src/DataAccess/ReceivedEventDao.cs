/*
 * Pages through received events by calling the ScApiGetEventList stored procedure. A site can be
 * given as a GUID or as an integer number, and the event filter and paging window are added as
 * parameters. The two public methods share one query and differ only in the factory that builds
 * each row, which gives either ReceivedEvent or ReceivedNumberedEvent lists.
 */
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Helpers;
using QuariRo.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace QuariRo.WebApi.DataAccess
{
    public class ReceivedEventDao : ScApiDaoBase
    {
        private async Task<List<TResult>> GeList<TResult>(string id, EventFilterData filterData, int startFrom, int? pageSize, Func<ColumnsDictionary, SqlDataReader, TResult> createObject)
        {
            using(var cmd = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiGetEventList", Log, true))
            {
                // When id is null or empty, no site parameter is added.
                if (!string.IsNullOrEmpty(id))
                {
                    try
                    {
                        // The GUID form is tried first. If adding it throws, the catch falls back
                        // to a numeric site: "42" sends @ObjectNumber 42, while "abc" fails both
                        // and throws IdFormatException.
                        DbHelper.AddIdParameterWithValue(cmd.Command, "@ObjectGUID", id, ParameterDirection.Input);
                    }
                    catch
                    {
                        int number;
                        if (!int.TryParse(id, out number))
                            throw new IdFormatException("@ObjectGUID/@ObjectNumber", "GUID/Int32", id);
                        DbHelper.AddParameterWithValue(cmd.Command, "@ObjectNumber", SqlDbType.Int, number);
                    }
                }
                cmd.Command.AddParameters(filterData);
                DbHelper.AddParameterWithValue(cmd.Command, "@FirstRowNumber", SqlDbType.Int, startFrom);
                // A null pageSize is passed through to the procedure as the row count.
                DbHelper.AddParameterWithValue(cmd.Command, "@RowCount", SqlDbType.Int, pageSize);

                // The list is awaited inside the using block, so the command is still open while
                // the rows are read.
                return await cmd.GetList(createObject);
            }
        }

        public async Task<List<ReceivedEvent>> GetEventList(string id, EventFilterData filterData, int startFrom, int? pageSize)
        {
            return await GeList(id, filterData, startFrom, pageSize, (cols, r) => new ReceivedEvent(cols, r));
        }

        public async Task<List<ReceivedNumberedEvent>> GetNumberedEventList(string id, EventFilterData filterData, int startFrom, int? pageSize)
        {
            return await GeList(id, filterData, startFrom, pageSize, (cols, r) => new ReceivedNumberedEvent(cols, r));
        }
    }
}
