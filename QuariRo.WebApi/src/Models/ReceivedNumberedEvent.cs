/*
 * A received event plus its RowNumber. The base constructor fills the event fields before
 * RowNumber is read as a bigint.
 */
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Interfaces;
using System.Data.SqlClient;

namespace QuariRo.WebApi.Models
{
    public class ReceivedNumberedEvent : ReceivedEvent, INumbered
    {
        public ReceivedNumberedEvent():base() { }

        public ReceivedNumberedEvent(ColumnsDictionary cols, SqlDataReader r):base(cols, r)
        {
            RowNumber = r.GetInt64(cols.GetFieldIndex("RowNumber"));
        }

        public long RowNumber { get; set; }
    }
}
