/*
 * Builds a user's link to a customer and an object from one reader row. Internal identifiers and
 * the raw role enum are hidden from JSON, while Role exposes the enum's name as text. The
 * getter-only ObjCustID, ObjectNumber and ObjectGUID can be set only here, in the constructor.
 */
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Exceptions;
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;

namespace QuariRo.WebApi.Models
{
    public class MyAlarmUserModel
    {
        public Guid CustomerID { get; set; }

        [JsonIgnore]
        public int ObjCustID { get; }

        [JsonIgnore]
        public int ObjectNumber { get; }

        [JsonIgnore]
        public Guid ObjectGUID { get; }

        [JsonIgnore]
        public string MyAlarmUserID { get; set; }

        public string MobilePhone { get; set; }

        public string MyAlarmPhone { get; set; }

        [JsonIgnore]
        public MyAlarmUserRoleEnum MyAlarmUserRole { get; set; }

        public string Role { get; set; }

        public bool IsPanic { get; set; }

        public MyAlarmUserModel(ColumnsDictionary cols, SqlDataReader r)
        {
            this.CustomerID = r.GetGuid(cols.GetFieldIndex("ObjCustGUID"));
            this.ObjCustID = r.GetInt32(cols.GetFieldIndex("ObjCustID"));
            int n;
            // ObjectNumber is a text column that must parse as an integer: "1234" becomes 1234,
            // while "12AB" throws a BadRequestException that quotes the raw text. A NULL column
            // throws earlier, inside GetString.
            if (!int.TryParse(r.GetString(cols.GetFieldIndex("ObjectNumber")), out n))
            {
                throw new BadRequestException(string.Format("ObjectNumber shoul'd have type integer. Current number is {0}", 
                    r.GetString(cols.GetFieldIndex("ObjectNumber"))));
            }
            this.ObjectNumber = n;
            this.ObjectGUID = r.GetGuid(cols.GetFieldIndex("ObjectGUID"));
            this.MyAlarmUserID = r.GetString(cols.GetFieldIndex("MyAlarmUserID"));
            this.MobilePhone = r.GetString(cols.GetFieldIndex("MobilePhone"));
            this.MyAlarmPhone = r.GetString(cols.GetFieldIndex("MyAlarmUserPhone"));
            this.MyAlarmUserRole = (MyAlarmUserRoleEnum)r.GetInt32(cols.GetFieldIndex("MyAlarmUserRole"));
            // ToString gives the member name, or the bare number when the stored role matches no
            // enum member.
            this.Role = this.MyAlarmUserRole.ToString();
            this.IsPanic = r.GetBoolean(cols.GetFieldIndex("MyAlarmPanicEnabled"));
        }
    }
}
