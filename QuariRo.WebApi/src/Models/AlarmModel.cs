/*
 * Two read models, each filled from one data-reader row: the constructors find columns by name
 * through the ColumnsDictionary and read them with DbHelper's nullable getters, so only AlarmIndex
 * must be present.
 */
using QuariRo.WebApi.DataAccess;
using System;
using System.Data.SqlClient;

namespace QuariRo.WebApi.Models
{
    /// <summary>
    /// An alarm (an alarm event with its processing), keyed by AlarmIndex as in ReceivedEvent.
    /// </summary>
    public class AlarmModel
    {
        public long AlarmIndex { get; set; }
        public int? AccountNumber { get; set; }
        public String EventCode { get; set; }
        public String EventDesc { get; set; }
        public DateTime? AlarmDateTime { get; set; }
        public DateTime? CloseDateTime { get; set; }

        public AlarmModel(ColumnsDictionary cols, SqlDataReader r)
        {
            // GetInt64 has no null handling, so a NULL AlarmIndex throws.
            AlarmIndex = r.GetInt64(cols.GetFieldIndex("AlarmIndex"));
            // Property and column names differ: ObjectNumber fills AccountNumber, and AlarmDT and
            // CloseDT fill the two times.
            AccountNumber = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("ObjectNumber"));
            EventCode = DbHelper.GetNullableString(r, cols.GetFieldIndex("EventCode"));
            EventDesc = DbHelper.GetNullableString(r, cols.GetFieldIndex("EventDesc"));
            AlarmDateTime = DbHelper.GetNullableDateTime(r, cols.GetFieldIndex("AlarmDT"));
            CloseDateTime = DbHelper.GetNullableDateTime(r, cols.GetFieldIndex("CloseDT"));
        }
    }

    /// <summary>
    /// One operator action taken on an alarm.
    /// </summary>
    public class AlarmActionModel
    {
        public long AlarmIndex { get; set; }
        public DateTime? DateTime { get; set; }
        public String UserActionName { get; set; }
        public String Comment { get; set; }
        public String OperatorName { get; set; }

        public AlarmActionModel(ColumnsDictionary cols, SqlDataReader r)
        {
            AlarmIndex = r.GetInt64(cols.GetFieldIndex("AlarmIndex"));
            // ActionDT fills the property named DateTime and ActionComment fills Comment; a NULL
            // in either gives null.
            DateTime = DbHelper.GetNullableDateTime(r, cols.GetFieldIndex("ActionDT"));
            UserActionName = DbHelper.GetNullableString(r, cols.GetFieldIndex("UserActionName"));
            Comment = DbHelper.GetNullableString(r, cols.GetFieldIndex("ActionComment"));
            OperatorName = DbHelper.GetNullableString(r, cols.GetFieldIndex("OperatorName"));
        }
    }
}
