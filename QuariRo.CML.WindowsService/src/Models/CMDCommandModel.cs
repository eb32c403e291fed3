/*
 * Builds one queued command record from a SqlDataReader row, finding each column by name through
 * ColumnsDictionary. The stored tag and type integers are read either as a command pair or as a
 * setting pair, so at most one of the two property pairs is set.
 */
using QuariRo.CML.Common;
using QuariRo.CML.WindowsService.Enums;
using QuariRo.CML.WindowsService.Helpers;
using System;
using System.Data.SqlClient;

namespace QuariRo.CML.WindowsService.Models
{
    public class CMDCommandModel
    {
        public int RecordID { get; set; }
        public string DeviceIDC { get; set; }

        // command
        public CMLCommand? CommandTag { get; set; }
        public CMLCommandType? CommandType { get; set; }

        // setting
        public CMLSetting? SettingTag { get; set; }
        public CMLSettingOperationType? SettingType { get; set; }

        public string CommandParam { get; set; }
        public string CommandValue { get; set; }
        public int? CommandResult { get; set; }
        public QueueStateEnum QueueState { get; set; }
        public DateTime CreateDT { get; set; }
        public DateTime UpdateDT { get; set; }

        public CMDCommandModel(ColumnsDictionary cols, SqlDataReader r)
        {
            // RecordID, DeviceIDC, CommandTag, CommandType, CommandParam, CommandValue, CommandResult, QueueState, CreateDT, UpdateDT 

            RecordID = r.GetInt32(cols.GetFieldIndex("RecordID"));
            // DeviceIDC and CommandParam are read with GetString, so a NULL in either column
            // throws. CommandValue and CommandResult are checked for DBNull first and stay null
            // when it is found.
            DeviceIDC = r.GetString(cols.GetFieldIndex("DeviceIDC"));

            var tag = r.GetInt32(cols.GetFieldIndex("CommandTag"));
            var type = r.GetInt32(cols.GetFieldIndex("CommandType"));

            // The command pair is tried first, so a tag/type pair defined in both the command and
            // setting enums becomes a command. If neither pair matches, all four properties stay
            // null.
            if (Enum.IsDefined(typeof(CMLCommand), tag) && Enum.IsDefined(typeof(CMLCommandType), type))
            {
                CommandTag = (CMLCommand)tag;
                CommandType = (CMLCommandType)type;
            }
            else if (Enum.IsDefined(typeof(CMLSetting), tag) && Enum.IsDefined(typeof(CMLSettingOperationType), type))
            {
                SettingTag = (CMLSetting)tag;
                SettingType = (CMLSettingOperationType)type;
            }

            CommandParam = r.GetString(cols.GetFieldIndex("CommandParam"));

            if (!(r.IsDBNull(cols.GetFieldIndex("CommandValue"))))
                CommandValue = r.GetString(cols.GetFieldIndex("CommandValue"));

            if (!(r.IsDBNull(cols.GetFieldIndex("CommandResult"))))
                CommandResult = r.GetInt32(cols.GetFieldIndex("CommandResult"));

            // The value is cast without an Enum.IsDefined check, so any integer from the row is
            // kept as a QueueStateEnum.
            QueueState = (QueueStateEnum)r.GetInt32(cols.GetFieldIndex("QueueState"));

            CreateDT = r.GetDateTime(cols.GetFieldIndex("CreateDT"));
            UpdateDT = r.GetDateTime(cols.GetFieldIndex("UpdateDT"));
        }
    }
}
