/*
 * Runs the service's SQL Server stored procedures. The first four methods take a connection from
 * AndromedaDBCon, open it only when it is not already open, and run one or two procedures. They
 * read int output parameters and fall back to int.MinValue or -1 when an output is not an int. The
 * EvMan_CML_API methods build their calls through SqlCommandHelper and rethrow any failure as a
 * plain Exception prefixed with the method name. The helpers at the end create typed parameters
 * with null mapped to DBNull, and build the column-name map that CMDCommandModel's constructor
 * reads rows through.
 */
using System;
using System.Data; 
using System.Data.SqlClient;
using QuariRo.Common.DB;
using QuariRo.Common.Logging;
using QuariRo.CML.WindowsService.Models;
using QuariRo.CML.WindowsService.Helpers;
using QuariRo.CML.WindowsService.Enums;
using System.Linq.Expressions;
using static System.FormattableString;

namespace QuariRo.CML.WindowsService
{
    public static class DBWorker
    {
        /// <summary>
        /// Returns the checkResult output of CheckObjectCMLTransmitterId. int.MinValue means the
        /// output came back as something other than an int, such as NULL. Exceptions from opening
        /// or executing propagate to the caller.
        /// </summary>
        public static int CheckDeviceTransmitter(uint ObjectNumber, string TransmitterId)
        {
            SqlConnection DBCon = AndromedaDBCon.Instance.GetConnection();
            using (var command = DBCon.CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[CheckObjectCMLTransmitterId]";

                // The object number's decimal digits are reparsed as hexadecimal, so 1234 becomes
                // the string "1234" and then 0x1234 = 4660. A number with more than eight digits,
                // such as 123456789, does not fit, and the conversion throws an OverflowException.
                command.Parameters.AddWithValue("deviceObjectNumber", Convert.ToInt32(ObjectNumber.ToString(), 16));
                command.Parameters.AddWithValue("deviceTransmitterID", TransmitterId);
                // The 0 seed only lets AddWithValue type the parameter as int; once the parameter
                // is marked Output, the value the procedure writes replaces it.
                command.Parameters.AddWithValue("checkResult", 0);
                command.Parameters["checkResult"].Direction = ParameterDirection.Output;

                if (DBCon.State != ConnectionState.Open) DBCon.Open();
                command.ExecuteNonQuery();
                // Output parameter values are filled in when ExecuteNonQuery returns, so the
                // connection can be closed before they are read.
                DBCon.Close();

                if (command.Parameters["checkResult"].Value is int)
                    return (int)command.Parameters["checkResult"].Value;
            }

            return int.MinValue;
        }

        /// <summary>
        /// Same flow as CheckDeviceTransmitter, but it calls CheckObjectCMLTransmitterId2 with the
        /// parameter names ObjectNumber and TransmitterID. The same hex reparse of the object
        /// number and the same int.MinValue fallback apply.
        /// </summary>
        public static int CheckObjectTransmitter(uint objectNumber, string transmitterId)
        {
            SqlConnection DBCon = AndromedaDBCon.Instance.GetConnection();
            using (var command = DBCon.CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[CheckObjectCMLTransmitterId2]";

                command.Parameters.AddWithValue("ObjectNumber", Convert.ToInt32(objectNumber.ToString(), 16));
                command.Parameters.AddWithValue("TransmitterID", transmitterId);
                command.Parameters.AddWithValue("checkResult", 0);
                command.Parameters["checkResult"].Direction = ParameterDirection.Output;

                if (DBCon.State != ConnectionState.Open) DBCon.Open();
                command.ExecuteNonQuery();
                DBCon.Close();
                
                if (command.Parameters["checkResult"].Value is int)
                    return (int)command.Parameters["checkResult"].Value;
            }

            return int.MinValue;
        }


        /// <summary>
        /// Works in two steps on one connection. GetObjectIdByNumber turns the hex-reparsed object
        /// number into an ObjectId, then ModifyObjectTransmitter stores the transmitter id and
        /// device values for it. The finally block closes the connection on every exit, including
        /// the early return; exceptions still reach the caller.
        /// </summary>
        public static void RegisterTransmitterID(uint ObjectNumber, string TransmitterId, uint DeviceCSN, uint DeviceHWVersion, uint DeviceSWVersion)
        {
            SqlConnection DBCon = AndromedaDBCon.Instance.GetConnection();
            try
            {
                int ObjectId = -1;

                // Получаем ObjectId
                using (SqlCommand objectCommand = DBCon.CreateCommand())
                {
                    objectCommand.CommandType = CommandType.StoredProcedure;
                    objectCommand.CommandText = "[dbo].[GetObjectIdByNumber]";

                    objectCommand.Parameters.AddWithValue("objectNumber", Convert.ToInt32(ObjectNumber.ToString(), 16));
                    // ObjectId starts at -1, so a NULL output from the lookup leaves it at -1 and
                    // the update below is skipped.
                    objectCommand.Parameters.AddWithValue("ObjectId", ObjectId);
                    objectCommand.Parameters["ObjectId"].Direction = ParameterDirection.Output;

                    if (DBCon.State != ConnectionState.Open) DBCon.Open();
                    objectCommand.ExecuteNonQuery();

                    if (objectCommand.Parameters["ObjectId"].Value is int)
                        ObjectId = (int)objectCommand.Parameters["ObjectId"].Value;
                }

                // Any id of zero or below counts as not found, and nothing is written.
                if (0 >= ObjectId)
                    return;

                using (SqlCommand objectCommand = DBCon.CreateCommand())
                {
                    objectCommand.CommandType = CommandType.StoredProcedure;
                    objectCommand.CommandText = "[dbo].[ModifyObjectTransmitter]";

                    objectCommand.Parameters.AddWithValue("ObjectID", ObjectId);
                    objectCommand.Parameters.AddWithValue("TransmitterID", TransmitterId);
                    // The uint values are cast to int. In C#'s default unchecked context, values
                    // above int.MaxValue wrap, so 0xFFFFFFFF is sent as -1.
                    objectCommand.Parameters.AddWithValue("DeviceCSN", (int)DeviceCSN);
                    objectCommand.Parameters.AddWithValue("DeviceHWVersion", (int)DeviceHWVersion);
                    objectCommand.Parameters.AddWithValue("DeviceSWVersion", (int)DeviceSWVersion);

                    // There is no open check here because the connection opened for the lookup
                    // above stays open until finally.
                    objectCommand.ExecuteNonQuery();
                }
            }
            finally
            {
                DBCon.Close();
            }
        }


        /// <summary>
        /// Looks up the object number for a transmitter's object/part pair. ObjectNumber stays -1
        /// when the procedure returns no int. Unlike the other lookups, TransObjNumber is passed as
        /// given, without the hex reparse.
        /// </summary>
        public static void GetObjectNumberAsPart(out int ObjectNumber, string TransmitterID, int TransObjNumber, int TransPartNumber)
        {
            ObjectNumber = -1;

             SqlConnection DBCon = AndromedaDBCon.Instance.GetConnection();
             using (var command = DBCon.CreateCommand())
             {
                 command.CommandType = CommandType.StoredProcedure;
                 command.CommandText = "[dbo].[GetObjectNumberAsPart]";

                 command.Parameters.AddWithValue("ObjectNumber", 0);
                 command.Parameters["ObjectNumber"].Direction = ParameterDirection.Output;

                 command.Parameters.AddWithValue("TransmitterID", TransmitterID);
                 command.Parameters.AddWithValue("TransObjNumber", TransObjNumber);
                 command.Parameters.AddWithValue("TransPartNumber", TransPartNumber);

                 if (DBCon.State != ConnectionState.Open) DBCon.Open();

                 command.ExecuteNonQuery();
                 DBCon.Close();
                 
                 if (command.Parameters["ObjectNumber"].Value is int)
                     ObjectNumber = (int)command.Parameters["ObjectNumber"].Value;
             }
        }
        #region EvMan_CML_API
        /// <summary>
        /// Writes a queued command record's value, result and queue state. A null or empty
        /// commandValue and a null commandResult are both stored as NULL, so an empty string cannot
        /// be told apart from no value later.
        /// </summary>
        public static void CMLCommandUpdate(int recordID, string commandValue, int? commandResult, QueueStateEnum state)
        {
            try
            {
                using (var cmd = new SqlCommandHelper(CommandType.StoredProcedure, "CMLCommandUpdate"))
                {
                    cmd.Command.AddParameterWithValue("@RecordID", SqlDbType.Int, recordID);

                    if (String.IsNullOrEmpty(commandValue))
                        cmd.Command.AddParameterWithValue("@CommandValue", SqlDbType.NVarChar, DBNull.Value);
                    else
                        cmd.Command.AddParameterWithValue("@CommandValue", SqlDbType.NVarChar, commandValue);

                    if (commandResult.HasValue)
                        cmd.Command.AddParameterWithValue("@CommandResult", SqlDbType.Int, commandResult.Value);
                    else
                        cmd.Command.AddParameterWithValue("@CommandResult", SqlDbType.Int, DBNull.Value);

                    cmd.Command.AddParameterWithValue("@QueueState", SqlDbType.Int, (int)state);
                    
                    cmd.QueryNoResult();
                }
            }
            catch (Exception ex)
            {
                // The new Exception keeps only the method name and the original message.
                throw new Exception($"{nameof(CMLCommandUpdate)}: {ex.Message}");
            }
        }
        /// <summary>
        /// Fetches the next queued command for the transmitter id. It builds a CMDCommandModel from
        /// the returned row using the column map and reader that GetSingle hands to the lambda.
        /// </summary>
        public static CMDCommandModel CMLCommandGetNext(string transmitterID)
        {
            try
            {
                using (var cmd = new SqlCommandHelper(CommandType.StoredProcedure, "CMLCommandGetNext"))
                {
                    cmd.Command.AddParameterWithValue("@DeviceIDC", SqlDbType.NVarChar, transmitterID);
                    return cmd.GetSingle<CMDCommandModel>((cols, r) => new CMDCommandModel(cols, r));
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"{nameof(CMLCommandGetNext)}: {ex.Message}");
            }
        }
        /// <summary>
        /// Same pattern as CMLCommandGetNext, but it selects one command record by RecordID.
        /// </summary>
        public static CMDCommandModel CMLCommandInfo(int recordID)
        {
            try
            {
                using (var cmd = new SqlCommandHelper(CommandType.StoredProcedure, "CMLCommandInfo"))
                {
                    cmd.Command.AddParameterWithValue("@RecordID", SqlDbType.Int, recordID);
                    return cmd.GetSingle<CMDCommandModel>((cols, r) => new CMDCommandModel(cols, r));
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"{nameof(CMLCommandInfo)}: {ex.Message}");
            }
        }
        #endregion EvMan_CML_API

        /// <summary>
        /// Maps each column name of the reader's current result set to its ordinal. Two columns
        /// with the same name make Add throw an ArgumentException.
        /// </summary>
        public static ColumnsDictionary FindColumnIndexes(IDataReader r)
        {
            // Во избежании дополнительной нагрузки на базу, затраты на производительность - тут
            // Использовать только при создании объекта
            var cols = new ColumnsDictionary();
            for (int i = 0; i < r.FieldCount; i++)
            {
                cols.Add(r.GetName(i), i);
            }
            return cols;
        }

        /// <summary>
        /// This can be an extension on SqlCommand because the class is static. It returns the added
        /// parameter so the caller can adjust it further, for example its Direction.
        /// </summary>
        public static SqlParameter AddParameterWithValue(this SqlCommand cmd, string name, SqlDbType type, object value, int? size = null) {
            return cmd.Parameters.Add(CreateParameterWithValue(name, type, value, size));
        }

        public static SqlParameter CreateParameterWithValue(string name, SqlDbType type, object value, int? size = null) {
            var param = new SqlParameter(name, type);
            // Size is set only when given; otherwise it is left as SqlParameter sets it.
            if (size.HasValue) param.Size = size.Value;
            param.Value = ConvertNull(value);
            return param;
        }
        /// <summary>
        /// Turns both null and DBNull.Value into DBNull.Value, because SqlClient treats a parameter
        /// whose Value is null as not supplied. Any other value passes through unchanged.
        /// </summary>
        public static object ConvertNull(object value) {
            return value == null || value == DBNull.Value ? DBNull.Value : value;
        }
    }
}
