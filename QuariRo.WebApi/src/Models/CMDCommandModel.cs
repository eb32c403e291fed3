/*
 * Builds one command record from the current row of a SqlDataReader, using ColumnsDictionary to
 * find each column's ordinal by name. Columns read with direct reader calls must be non-null,
 * because those calls throw on a database NULL. CommandValue and CommandResult are read through
 * DbHelper's nullable readers instead.
 */
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Enums;
using System;
using System.Data.SqlClient;

namespace QuariRo.WebApi.Models
{
    public class CMDCommandModel
    {
        public int RecordID { get; set; }
        public string DeviceIDC { get; set; }
        public int CommandTag { get; set; }
        public int CommandType { get; set; }
        public string CommandParam { get; set; }
        public string CommandValue { get; set; }
        public int? CommandResult { get; set; }
        public CMLQueueStateEnum QueueState { get; set; }
        public DateTime CreateDT { get; set; }
        public DateTime UpdateDT { get; set; }

        public CMDCommandModel(ColumnsDictionary cols, SqlDataReader r)
        {
            RecordID = r.GetInt32(cols.GetFieldIndex("RecordID"));
            DeviceIDC = r.GetString(cols.GetFieldIndex("DeviceIDC"));
            CommandTag = r.GetInt32(cols.GetFieldIndex("CommandTag"));
            CommandType = r.GetInt32(cols.GetFieldIndex("CommandType"));
            CommandParam = r.GetString(cols.GetFieldIndex("CommandParam"));
            CommandValue = DbHelper.GetNullableString(r, cols.GetFieldIndex("CommandValue"));
            CommandResult = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("CommandResult"));
            // The cast accepts any integer, so a QueueState value that matches no enum member is
            // kept as a bare number rather than rejected.
            QueueState = (CMLQueueStateEnum)r.GetInt32(cols.GetFieldIndex("QueueState"));
            CreateDT = r.GetDateTime(cols.GetFieldIndex("CreateDT"));
            UpdateDT = r.GetDateTime(cols.GetFieldIndex("UpdateDT"));
        }
    }
}
