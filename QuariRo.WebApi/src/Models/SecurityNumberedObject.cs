/*
 * A security object plus its RowNumber, read as a bigint after the base constructors have filled
 * the object fields and the Id.
 */
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Interfaces;
using System.Data.SqlClient;

namespace QuariRo.WebApi.Models
{
    public class SecurityNumberedObject : SecurityObject, INumbered
    {
        public SecurityNumberedObject() : base() { }
        public SecurityNumberedObject(ColumnsDictionary cols, SqlDataReader r) : base(cols, r)
        {
            RowNumber = r.GetInt64(cols.GetFieldIndex("RowNumber"));
        }
        public long RowNumber { get; set; }
    }
}
