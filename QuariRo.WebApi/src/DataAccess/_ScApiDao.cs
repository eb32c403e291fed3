/*
 * Provides a generic base for entity data access over SQL Server stored procedures, plus a
 * column-name lookup used when mapping reader rows. Procedure names and the id parameter name are
 * built from EntityName, so a subclass supplies that name, a row mapper and the modify parameters.
 * Reads check the procedure's return value after the reader is closed; create, update and delete
 * share one modify procedure run in a transaction and selected by an operation type. A separate
 * path sends a device command through the CMLCommand procedures: add a queue record, poll its
 * state about once a second, then delete the record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using QuariRo.WebApi.Models;
using QuariRo.WebApi.Enums;
using NLog;
using QuariRo.WebApi.Exceptions;

namespace QuariRo.WebApi.DataAccess
{
    /// <summary>
    /// Lookups are case-sensitive, since only the default constructor exists and with it the
    /// default string comparer; a missing name becomes an ArgumentException naming the column.
    /// </summary>
    public class ColumnsDictionary : Dictionary<String, Int32>
    {
        public virtual Int32 GetFieldIndex(string name)
        {
            try
            {
                return this[name];
            }
            catch (KeyNotFoundException)
            {
                throw new ArgumentException("No column named '" + name + "'");
            }
        }
    }

    /// <summary>
    /// T is the entity built from each row and TBaseData the input for create and update; the
    /// public methods supply connection, procedure name, common parameters and return-value
    /// checking around the two abstract members.
    /// </summary>
    public abstract class ScApiDBEntity<T, TBaseData> : ScApiDaoBase
        where T : class, new()
        where TBaseData: class
    {
        protected abstract T CreateEntityFromReader(ColumnsDictionary cols, SqlDataReader r);
        protected abstract IEnumerable<SqlParameter> CreateModifyParameters(string id, string siteId, TBaseData data);

        /// <summary>
        /// For an EntityName of "Foo" the procedures are ScApiModifyObjFoo, ScApiGetObjFooList,
        /// ScApiGetObjFooParam and ScApiGetObjFoo, and the id parameter is ObjFooGUID; each name is
        /// virtual, so one can be overridden alone.
        /// </summary>
        protected virtual string EntityName { get; set; }
        protected virtual string ModifyEntitySpName => "ScApiModifyObj" + EntityName;
        protected virtual string GetEntityListSpName => "ScApiGetObj" + EntityName + "List";
        protected virtual string GetEntityParametersName => "ScApiGetObj" + EntityName + "Param";
        protected virtual string GetSingleEntitySpName => "ScApiGetObj" + EntityName;
        protected virtual string EntityIdParameterName => "Obj" + EntityName + "GUID";

        public ScApiDBEntity(string entityName)
        {
            EntityName = entityName;
        }

        /// <summary>
        /// Optional filters become parameters only when given: siteId, contractNumber, startFrom
        /// and pageSize when non-null, name and address when non-empty; the user name parameter is
        /// always added.
        /// </summary>
        public virtual async Task<List<T>> GetList(
            string siteId = null, string userName = null, string contractNumber = null, SecurityObjectFilter dataFilter = null,
            int? startFrom = null, int? pageSize = null)
        {
            var res = new List<T>();

            using (var cnn = DbHelper.OpenConnection())
            using (var cmd = cnn.CreateCommand())
            {
                cmd.CommandText = GetEntityListSpName;
                cmd.CommandType = CommandType.StoredProcedure;

                var returnValuePrm = DbHelper.AddReturnValueParameter(cmd, "@SpReturnValue");
                var errorMessagePrm = DbHelper.AddReturnErrMessageParameter(cmd, "@ErrorMessage");

                if (siteId != null)
                {
                    DbHelper.AddIdParameterWithValue(cmd, "@ObjectGUID", siteId,
                        ParameterDirection.Input);
                }

                cmd.Parameters.Add(DbHelper.CreateUserNameParameter(userName));
                if (contractNumber != null)
                {
                    cmd.Parameters.Add(PrmWithValue("ContractNumber", SqlDbType.NVarChar, contractNumber));
                }

                if (!String.IsNullOrEmpty(dataFilter?.Name))
                {
                    cmd.Parameters.Add(PrmWithValue("@Name", SqlDbType.NVarChar, dataFilter.Name));
                }

                if (!String.IsNullOrEmpty(dataFilter?.Address))
                {
                    cmd.Parameters.Add(PrmWithValue("@Address", SqlDbType.NVarChar, dataFilter.Address));
                }

                if (startFrom.HasValue)
                {
                    cmd.Parameters.Add(PrmWithValue("FirstRowNumber", SqlDbType.Int, startFrom.Value));
                }

                if (pageSize.HasValue)
                {
                    cmd.Parameters.Add(PrmWithValue("RowCount", SqlDbType.Int, pageSize.Value));
                }

                DbHelper.DebugLogTo(cmd, Log);

                using (var r = await cmd.ExecuteReaderAsync())
                {
                    var cols = DbHelper.FindColumnIndexes(r);
                    // Rows whose mapper throws SkipElementException are left out; any other
                    // exception ends the read.
                    while (await r.ReadAsync())
                    {
                        try
                        {
                            res.Add(CreateEntityFromReader(cols, r));
                        }
                        catch (SkipElementException) { }
                        catch (Exception) { throw; }
                    }
                }

                // Checked after the reader is disposed, because SqlClient fills return and output
                // parameters only once the reader is closed.
                DbHelper.CheckReturnValue(returnValuePrm, errorMessagePrm);
            }

            return res;
        }

        /// <summary>
        /// Returns default(T), that is null, when the procedure returns no rows; only the first row
        /// is mapped.
        /// </summary>
        public virtual async Task<T> GetSingle(string id, string userName)
        {
            var res = default(T);

            using (var cnn = DbHelper.OpenConnection())
            using (var cmd = cnn.CreateCommand())
            {
                cmd.CommandText = GetSingleEntitySpName;
                cmd.CommandType = CommandType.StoredProcedure;

                // If adding the id parameter throws and EntityName is "ect", the id is retried as
                // an integer @ObjectNumber: "42" becomes 42, while "abc" raises IdFormatException.
                // For other entities an IdFormatException passes through and any other failure
                // becomes "Object not found.".
                try
                {
                    DbHelper.AddIdParameterWithValue(cmd, "@" + EntityIdParameterName, id, ParameterDirection.Input);
                }
                catch when (EntityName == "ect")
                {
                    int num;
                    if (!int.TryParse(id, out num))
                    {
                        throw new IdFormatException($"@{EntityIdParameterName}/@ObjectNumber", "GUID/Int32", id);
                    }
                    DbHelper.AddParameterWithValue(cmd, "@ObjectNumber", SqlDbType.Int, num);
                }
                catch (IdFormatException) { throw; }
                catch
                {
                    throw new BadRequestException("Object not found.");
                }

                cmd.Parameters.Add(DbHelper.CreateUserNameParameter(userName));
                
                var returnValuePrm = DbHelper.AddReturnValueParameter(cmd, "@SpReturnValue");
                var errorMessagePrm = DbHelper.AddReturnErrMessageParameter(cmd, "@ErrorMessage");

                DbHelper.DebugLogTo(cmd, Log);

                using (var r = await cmd.ExecuteReaderAsync())
                {
                    var cols = DbHelper.FindColumnIndexes(r);
                    if (await r.ReadAsync())
                    {
                        res = CreateEntityFromReader(cols, r);
                    }
                }

                DbHelper.CheckReturnValue(returnValuePrm, errorMessagePrm);
            }

            return res;
        }

        /// <summary>
        /// Create and Update read the id from the first parameter's Value after the procedure runs,
        /// so the subclass must put it first with InputOutput direction; an empty set or another
        /// direction throws before the database is touched.
        /// </summary>
        private SqlParameter[] CreateAndCheckModifyParameters(string id, string siteId, TBaseData data)
        {
            var prms = CreateModifyParameters(id, siteId, data).ToArray();

            if (prms.Length == 0)
            {
                throw new InvalidOperationException("Не были созданы параметры для процедуры создания объекта");
            }

            if (prms[0].Direction != ParameterDirection.InputOutput)
            {
                throw new InvalidOperationException("Первый параметр для процедуры создания должен быть Input/Output.");
            }

            return prms;
        }

        /// <summary>
        /// objectId goes in as the siteId argument of CreateModifyParameters with a null id; the
        /// returned string is whatever the procedure wrote back into the first parameter.
        /// </summary>
        public virtual async Task<string> Create(TBaseData data, string objectId, string userName)
        {
            var prms = CreateAndCheckModifyParameters(null, objectId, data);
            var pId = prms[0];
            await ExecuteModifyProcedure(ModifyType.Create, userName, prms);
            return pId.Value.ToString();
        }

        public async Task<string> Update(string id, string objectId, TBaseData data, string userName)
        {
            var prms = CreateAndCheckModifyParameters(id, objectId, data);
            var pId = prms[0];
            await ExecuteModifyProcedure(ModifyType.Update, userName, prms);
            return pId.Value.ToString();
        }

        /// <summary>
        /// Passes null site id and null data, so CreateModifyParameters has to accept both when
        /// building delete parameters.
        /// </summary>
        public Task Delete(string id, string userName)
        {
            var prms = CreateAndCheckModifyParameters(id, null, null);
            return ExecuteModifyProcedure(ModifyType.Delete, userName, prms);
        }

        protected SqlParameter PrmWithValue(string name, SqlDbType type, object value, int? size = null)
        {
            return DbHelper.CreateParameterWithValue(name, type, value, size);
        }

        protected virtual async Task ExecuteModifyProcedure(ModifyType type, string userName, params SqlParameter[] parameters)
        {
            using (var cnn = DbHelper.OpenConnection())
            using (var cmd = cnn.CreateCommand())
            using (var tx = cnn.BeginTransaction())
            {
                // Needed because SqlClient refuses to run a command on a connection with a pending
                // local transaction unless the command's Transaction is set.
                cmd.Transaction = tx;

                cmd.CommandText = ModifyEntitySpName;
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter returnValuePrm = DbHelper.AddReturnValueParameter(cmd, "@SpReturnValue");
                SqlParameter errorMessagePrm = DbHelper.AddReturnErrMessageParameter(cmd, "@ErrorMessage");

                cmd.Parameters.Add(new SqlParameter("@OpType", (int)type));
                cmd.Parameters.Add(PrmWithValue("@UserName", SqlDbType.NVarChar, DbHelper.ConvertNull(userName), 128));
                foreach (var prm in parameters)
                {
                    cmd.Parameters.Add(prm);
                }

                DbHelper.DebugLogTo(cmd, Log);

                // An execution failure is only logged at Fatal level; the outcome is then left to
                // CheckReturnValue and the return and error parameters.
                try
                {
                    await cmd.ExecuteNonQueryAsync();
                }
                catch (Exception ex)
                {
                    Log.Log(LogLevel.Fatal, ex.Message);
                }

                DbHelper.CheckReturnValue(returnValuePrm, errorMessagePrm);

                // If CheckReturnValue throws, this is skipped and the transaction is disposed
                // uncommitted, which rolls it back.
                tx.Commit();
            }
        }

        /// <summary>
        /// Returns the device's CommandResult once the queued command reaches Received, otherwise
        /// throws a state-specific exception; the queue record is deleted in the finally block
        /// either way.
        /// </summary>
        protected async Task<int?> CMLCommandExecute(string transmitterID, uint commandTag, uint commandType, string commandParam)
        {
            int? res = null;
            try
            {
                var recordID = await CMLCommandAdd(transmitterID, commandTag, commandType, commandParam);
                CMDCommandModel command = null;

                try
                {
                    int delayCount = 0;
                    while (true)
                    {
                        command = await CMLCommandInfo(recordID);
                        if (command == null)
                        {
                            throw new BadRequestException($"Command lost, RecordID = {recordID}");
                        }

                        // && binds tighter than ||, so the loop stops on Received at any time, or
                        // on Created once five one-second waits have passed; otherwise it stops
                        // after the 30th wait. A command still Created on the sixth read leaves
                        // with delayCount 5 and is reported as not connected.
                        if (command?.QueueState == CMLQueueStateEnum.Received ||
                            command?.QueueState == CMLQueueStateEnum.Created && delayCount >= 5)
                            break;

                        await Task.Delay(1000);

                        if (++delayCount >= 30) break;
                    }

                    // Created gives validation code 1, Sent code 2, Sending and unexpected states
                    // a BadRequestException, and only Received a result.
                    switch (command.QueueState)
                    {
                        case CMLQueueStateEnum.Created:
                            throw new ScApiValidationException("Device is not connected", 1);
                        case CMLQueueStateEnum.Sending:
                            throw new BadRequestException(
                                "CML event source can not send the command, " +
                                "check CMLServer*.log for detail.");
                        case CMLQueueStateEnum.Sent:
                            throw new ScApiValidationException("Device did not respond", 2);
                        default:
                            throw new BadRequestException($"Unavailable value. QueueState = {command.QueueState}");
                        case CMLQueueStateEnum.Received:
                            res = command.CommandResult;
                            break;
                    }
                }
                catch (ScApiValidationException)
                {
                    throw;
                }
                catch (BadRequestException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message);
                    throw new BadRequestException("Unknown error, check http-api-dao-*.log for detail.");
                }
                finally
                {
                    await CMLCommandDelete(recordID);
                }

                return res;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async Task<int> CMLCommandAdd(string transmitterID, uint commandTag, uint commandType, string commandParam)
        {
            try
            {
                using (var helper = new Helpers.SqlCommandHelper(CommandType.StoredProcedure, "CMLCommandAdd", Log, false))
                {
                    var record = new SqlParameter("@RecordID", SqlDbType.Int)
                    {
                        Direction = ParameterDirection.InputOutput,
                        Value = DBNull.Value
                    };
                    helper.Parameters.Add(record);

                    DbHelper.AddParameterWithValue(helper.Command, "@DeviceIDC", SqlDbType.NVarChar,
                        transmitterID);

                    DbHelper.AddParameterWithValue(helper.Command, "@CommandTag", SqlDbType.Int,
                        commandTag);
                    DbHelper.AddParameterWithValue(helper.Command, "@CommandType", SqlDbType.Int,
                        commandType);
                    DbHelper.AddParameterWithValue(helper.Command, "@CommandParam", SqlDbType.NVarChar,
                        commandParam);

                    await helper.QueryNoResult();
                    return (int)record.Value;
                }
            }
            catch (Exception e)
            {
                throw new BadRequestException($"{nameof(CMLCommandAdd)}: {e.Message}");
            }
        }

        /// <summary>
        /// Maps the record's row to CMDCommandModel; the caller treats a null result as a lost
        /// command.
        /// </summary>
        private async Task<CMDCommandModel> CMLCommandInfo(int recordID)
        {
            try
            {
                using (var helper = new Helpers.SqlCommandHelper(CommandType.StoredProcedure, "CMLCommandInfo", Log, false))
                {
                    DbHelper.AddParameterWithValue(helper.Command, "@RecordID", SqlDbType.Int,
                        recordID);

                    return await helper.GetSingle((cols, r) => new CMDCommandModel(cols, r));
                }
            }
            catch (Exception e)
            {
                throw new BadRequestException($"{nameof(CMLCommandInfo)}: {e.Message}");
            }
        }

        /// <summary>
        /// Runs from the finally block in CMLCommandExecute, so the queue record is removed after
        /// success and failure alike.
        /// </summary>
        private async Task CMLCommandDelete(int recordID)
        {
            try
            {
                using (var helper = new Helpers.SqlCommandHelper(CommandType.StoredProcedure, "CMLCommandDelete", Log, false))
                {
                    DbHelper.AddParameterWithValue(helper.Command, "@RecordID", SqlDbType.Int,
                        recordID);

                    await helper.QueryNoResult();
                }
            }
            catch (Exception e)
            {
                throw new BadRequestException($"{nameof(CMLCommandDelete)}: {e.Message}");
            }
        }
    }
}
