/*
 * Reads one user action from the current reader row. Type comes from the UserActionType column and
 * Name from UserActionName, and all three columns must be non-null.
 */
using QuariRo.WebApi.DataAccess;
using System.Data.SqlClient;

namespace QuariRo.WebApi.Models
{
    public class UserActionModel
    {
        public int UserActionID { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }

        public UserActionModel(ColumnsDictionary cols, SqlDataReader r)
        {
            this.UserActionID = r.GetInt32(cols.GetFieldIndex("UserActionID"));
            this.Type = r.GetString(cols.GetFieldIndex("UserActionType"));
            this.Name = r.GetString(cols.GetFieldIndex("UserActionName"));
        }
    }
}
