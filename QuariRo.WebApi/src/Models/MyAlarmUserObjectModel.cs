/*
 * Reads an object-to-customer link from one reader row. The role is turned into its enum name and
 * the panic flag is taken from MyAlarmPanicEnabled, and every column must be non-null.
 */
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Exceptions;
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;

namespace QuariRo.WebApi.Models
{
    public class MyAlarmUserObjectModel
    {
        public Guid ObjectGUID { get; set; }

        public Guid CustomerID { get; set; }

        public string Role { get; set; }

        public bool IsPanic { get; set; }

        public MyAlarmUserObjectModel(ColumnsDictionary cols, SqlDataReader r)
        {
            this.ObjectGUID = r.GetGuid(cols.GetFieldIndex("ObjectGUID"));
            this.CustomerID = r.GetGuid(cols.GetFieldIndex("ObjCustGUID"));
            // A stored integer that matches no enum member comes out as its digits.
            this.Role = ((MyAlarmUserRoleEnum)r.GetInt32(cols.GetFieldIndex("MyAlarmUserRole"))).ToString();
            this.IsPanic = r.GetBoolean(cols.GetFieldIndex("MyAlarmPanicEnabled"));
        }
    }
}
