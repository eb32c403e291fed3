/*
 * One received event joined with object and event-class details, built either from a reader row or
 * empty. Every column except AlarmIndex is read through DbHelper's nullable readers, so those
 * properties may be null. AlarmIndex is read with GetInt64, so it must be a non-null bigint.
 */
using QuariRo.WebApi.DataAccess;
using System;
using System.Data.SqlClient;

namespace QuariRo.WebApi.Models
{
    public class ReceivedEvent
    {
        /* --- RECEIVED EVENT INFORMATION --- */
        public String RChannelName { get; set; }

        public DateTime? DateTime { get; set; }

        /* --- OBJECT INFORMATION --- */
        public int? AccountNumber { get; set; }

        /* --- EVENT INFORMATION --- */
        public String EventCode { get; set; }
        public String EventClassName { get; set; }
        public String EventClassType { get; set; }
        public String EventDesc { get; set; }
        public int? PartNumber { get; set; }
        public int? ZoneUser { get; set; }

        /* --- ALARM - ACTIONS LOG --- */

        public long AlarmIndex { get; set; }
        public DateTime? SaveDateTime { get; set; }

        /// <summary>
        /// The empty constructor lets an instance be filled through setters, and the numbered
        /// subclass's parameterless constructor chains to it.
        /// </summary>
        public ReceivedEvent() { }

        /// <summary>
        /// Column names differ from property names here: DateTime comes from REDateTime,
        /// AccountNumber from ObjectNumber read as an integer, and SaveDateTime from RESaveDT.
        /// </summary>
        public ReceivedEvent(ColumnsDictionary cols, SqlDataReader r)
        {
            this.RChannelName = DbHelper.GetNullableString(r, cols.GetFieldIndex("RChannelName"));
            this.DateTime = DbHelper.GetNullableDateTime(r, cols.GetFieldIndex("REDateTime"));
            this.AccountNumber = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("ObjectNumber"));
            this.EventCode = DbHelper.GetNullableString(r, cols.GetFieldIndex("EventCode"));
            this.EventClassName = DbHelper.GetNullableString(r, cols.GetFieldIndex("EventClassName"));
            this.EventClassType = DbHelper.GetNullableString(r, cols.GetFieldIndex("EventClassType"));
            this.EventDesc = DbHelper.GetNullableString(r, cols.GetFieldIndex("EventDesc"));
            this.PartNumber = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("PartNumber"));
            this.ZoneUser = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("ZoneUser"));
            this.AlarmIndex = r.GetInt64(cols.GetFieldIndex("AlarmIndex"));
            this.SaveDateTime = DbHelper.GetNullableDateTime(r, cols.GetFieldIndex("RESaveDT"));
        }
    }
}
