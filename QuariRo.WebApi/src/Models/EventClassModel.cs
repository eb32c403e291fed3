/*
 * Reads one event class from the current reader row. Type comes from the EventClassType column and
 * Name from EventClassName, and all three columns must be non-null.
 */
using QuariRo.WebApi.DataAccess;
using System.Data.SqlClient;

namespace QuariRo.WebApi.Models
{
    public class EventClassModel
    {
        public int EventClassID { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }

        public EventClassModel(ColumnsDictionary cols, SqlDataReader r)
        {
            this.EventClassID = r.GetInt32(cols.GetFieldIndex("EventClassID"));
            this.Type = r.GetString(cols.GetFieldIndex("EventClassType"));
            this.Name = r.GetString(cols.GetFieldIndex("EventClassName"));
        }
    }
}
