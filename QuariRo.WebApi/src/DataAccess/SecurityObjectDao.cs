/*
 * Handles data access for security objects: row mapping and modify parameters for the generic
 * ScApiDBEntity base, a paged and filtered listing through the ScApiGetObjectList stored
 * procedure, and remote arming or disarming through a CML command. The listing adds only the
 * optional parameters that were supplied. ArmDisarm turns the numeric reply of CMLCommandExecute
 * into either a normal return or a typed exception, so callers see only success or an error.
 */
using QuariRo.WebApi.Extensions;
using QuariRo.WebApi.Helpers;
using QuariRo.WebApi.Models;
using QuariRo.WebApi.Providers;
using QuariRo.WebApi.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace QuariRo.WebApi.DataAccess
{
    public class SecurityObjectDao : ScApiDBEntity<Models.SecurityObject, SecurityObjectBaseData>
    {
        public SecurityObjectDao()
            : base("ect")
        {
        }

        protected override SecurityObject CreateEntityFromReader(ColumnsDictionary cols, SqlDataReader r)
        {
            // Column lookup is left to the SecurityObject constructor, which receives the column
            // map and the reader.
            return new SecurityObject(cols, r);
        }

        protected override IEnumerable<SqlParameter> CreateModifyParameters(String id, String objectId, SecurityObjectBaseData data)
        {
            // InputOutput lets the procedure write the object id back into this parameter after
            // the call.
            yield return DbHelper.CreateIdParameterWithValue("@ObjectGUID", id, ParameterDirection.InputOutput);

            //При обновлении объекта, в базе выполняется поиск объекта не по ObjectGUID, 
            //а по номеру объекта, указанному в переменной @ObjectNumber. 
            //Поэтому для обновления просто параметра ObjectNumber недостаточно,
            //т.к. null значение превратит условие поиска в (ObjectNumber = null),
            //в результате чего объект найден не будет.
            //Тем не менее, указанное значение может отличаться от текущего.
            //Поэтому, все равно добавляем в запрос параметр ObjectNumber с предлагаемым значением.
            //Серверная процедура сама решит, что с ним делать.
            yield return DbHelper.CreateObjectNumberParameterWithValue("@ObjectNumber", data?.AccountNumber);

            // Every field below is sent on every call, even when data is null, and then each one
            // goes to ConvertNull as null. NVarChar sizes are in characters.
            yield return PrmWithValue("Name", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.Name), 255);
            yield return PrmWithValue("Address", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.Address), 255);
            yield return PrmWithValue("Phone1", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.Phone1), 128);
            yield return PrmWithValue("Phone2", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.Phone2), 128);
            yield return PrmWithValue("ObjectPassword", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.ObjectPassword), 128);
            yield return PrmWithValue("ObjTypeName", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.TypeName), 128);
            yield return PrmWithValue("EventTemplateName", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.EventTemplateName));
            // Boolean flags are sent as Bit, and a null flag stays null rather than becoming
            // false.
            yield return PrmWithValue("IsArm", SqlDbType.Bit, DbHelper.ConvertNull(data?.IsArm));
            yield return PrmWithValue("IsFire", SqlDbType.Bit, DbHelper.ConvertNull(data?.IsFire));
            yield return PrmWithValue("IsPanic", SqlDbType.Bit, DbHelper.ConvertNull(data?.IsPanic));
            yield return PrmWithValue("DeviceTypeName", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.DeviceTypeName), 128);
            yield return PrmWithValue("ControlTime", SqlDbType.Int, DbHelper.ConvertNull(data?.ControlTime));
            yield return PrmWithValue("CTIgnoreSystemEvent", SqlDbType.Bit, DbHelper.ConvertNull(data?.CTIgnoreSystemEvent));
            yield return PrmWithValue("Disabled", SqlDbType.Bit, DbHelper.ConvertNull(data?.Disabled));
            yield return PrmWithValue("DisableReason", SqlDbType.Int, DbHelper.ConvertNull(data?.DisableReason), 255);
            // Disable and auto-enable dates are sent as DateTime, and are null when not supplied.
            yield return PrmWithValue("DisableDT", SqlDbType.DateTime, DbHelper.ConvertNull(data?.DisableDate));
            yield return PrmWithValue("AutoEnable", SqlDbType.Bit, DbHelper.ConvertNull(data?.AutoEnable));
            yield return PrmWithValue("AutoEnableDT", SqlDbType.DateTime, DbHelper.ConvertNull(data?.AutoEnableDate));
            yield return PrmWithValue("ContractNumber", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.ContractNumber), 25);
            // Money values are rounded with MathRound before being sent, and the second ?. keeps a
            // missing amount null instead of calling MathRound on it.
            yield return PrmWithValue("ContractPrice", SqlDbType.Decimal, DbHelper.ConvertNull(data?.ContractPrice?.MathRound())); //###chg 19.02.2016 округление
            yield return PrmWithValue("MoneyBalance", SqlDbType.Decimal, DbHelper.ConvertNull(data?.MoneyBalance?.MathRound()));   //###chg 19.02.2016 округление
            yield return PrmWithValue("PaymentDate", SqlDbType.DateTime, DbHelper.ConvertNull(data?.PaymentDate));
            // DebtInformLevel is sent as an int, and as null when absent.
            yield return PrmWithValue("DebtInformLevel", SqlDbType.Int, DbHelper.ConvertNull(data?.DebtInformLevel));
            yield return PrmWithValue("CommentForOperator", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.CommentForOperator), 4000);
            yield return PrmWithValue("CommentForGuard", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.CommentForGuard), 4000);
            yield return PrmWithValue("CustomersComment", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.CustomersComment), 4000);
            yield return PrmWithValue("MapFileName", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.MapFileName), 255);
            yield return PrmWithValue("WebLink", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.WebLink), 255);
            yield return PrmWithValue("TransmitterID", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.TransmitterID), 255);

            //параметр обязательно следует вставить в самом конце списка параметров
            yield return PrmWithValue("ForceUpdateFileds", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.GetForceUpdateFields()));
        }

        //#### chg ticket 663; version->31.01.2018
        internal async Task<List<SecurityNumberedObject>> GetNumberedSiteList(
            string userName, string contractNumber, SecurityObjectFilter dataFilter, int? startFrom = 1, int? pageSize = null
        )
        {
            // The helper owns the command and is disposed by using once the list has been read.
            // Log is handed to it for logging.
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiGetObjectList", Log))
            {
                // параметры процедуры
                helper.Command.Parameters.Add(DbHelper.CreateUserNameParameter(userName));

                // The contract filter is added only for a non-null contractNumber, and is left out
                // entirely otherwise.
                if (contractNumber != null)
                {
                    helper.Command.Parameters.Add(
                        PrmWithValue("ContractNumber", SqlDbType.NVarChar, contractNumber));
                }

                // доп.условия фильтрации результата
                helper.Command.AddParameters(dataFilter);

                // startFrom defaults to 1, so FirstRowNumber is sent unless a caller passes null
                // explicitly. pageSize defaults to null, so no RowCount is sent unless one is
                // given. For example, startFrom 21 with pageSize 20 sends FirstRowNumber=21 and
                // RowCount=20.
                if (startFrom.HasValue)
                {
                    helper.Command.Parameters.Add(
                        PrmWithValue("FirstRowNumber", SqlDbType.Int, startFrom.Value));
                }

                if (pageSize.HasValue)
                {
                    helper.Command.Parameters.Add(
                        PrmWithValue("RowCount", SqlDbType.Int, pageSize.Value));
                }

                // выполнить процедуру
                return await helper.GetList((cols, r) => new SecurityNumberedObject(cols, r));
            }
        }

        /// <summary>
        /// Постановка/снятие с охраны
        /// </summary>
        public async Task ArmDisarm(string transmitterID, bool isArm, string code = null)
        {
            // A non-empty code selects the second command number and is added to the command data,
            // while a null or empty code selects the first and sends no code. For example, isArm
            // true with code 1234 gives partNumber=1;arm=1;code=1234, and isArm false with no code
            // gives partNumber=1;arm=0.
            var commandCode = String.IsNullOrEmpty(code) ? 0x003Cu : 0x0043u;
            // The partition number is always 1.
            var commandData = $"partNumber=1;arm={(isArm ? 1 : 0)}";
            if (commandCode == 0x0043)
            {
                commandData += $";code={code}";
            }

            // The reply is nullable. A null reply, or any value outside 0 to 7, falls through the
            // switch to the final throw.
            var result = await CMLCommandExecute(transmitterID, commandCode, 0x00FF, commandData);
            if (result.HasValue)
            {
                switch (result.Value)
                {
                    // 0 is the only success, and it returns before the final throw.
                    case 0:
                        return;
                    case 1:
                        // Each reply from 1 to 7 maps to a fixed message and to a UserActionErrors
                        // value cast to int.
                        throw new ScApiValidationException("Invalid command format", (int)UserActionErrors.IncorrectPartAtr);
                    case 2:
                        throw new ScApiValidationException("The partition is already armed/disarmed", (int)UserActionErrors.IncorrectPartStatus);
                    case 3:
                        throw new ScApiValidationException("Remote arming/disarming forbidden", (int)UserActionErrors.ZoneIsRequired);
                    case 4:
                        throw new ScApiValidationException("Refusal of arming", (int)UserActionErrors.ArmMaySaveFail);
                    case 5:
                        throw new ScApiValidationException("Incorrect code", (int)UserActionErrors.NotPrivileges);
                    case 6:
                        throw new ScApiValidationException("The partition with number does not exist", (int)UserActionErrors.PartitionsNotFound);
                    case 7:
                        throw new ScApiValidationException("The site has more than a one partition", (int)UserActionErrors.UnknownPartNumber);
                }
            }

            // A null reply is reported as -1, so a reply of 8 reads resultCode = 8, and no reply
            // reads resultCode = -1.
            throw new BadRequestException($"Unknown result, resultCode = {result ?? -1}");
        }
    }
}
