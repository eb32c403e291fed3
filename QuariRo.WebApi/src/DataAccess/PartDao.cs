/*
 * Reads site partitions from the database and sends remote arm and disarm commands to a
 * partition's transmitter. CreateEntityFromReader turns one result row into a Part, and
 * CreateModifyParameters supplies the stored procedure parameters for writes; the inherited base
 * class, set up with "Part", calls both. ArmDisarm builds a command string, runs it through
 * CMLCommandExecute and turns the returned result code into either a normal return or an
 * exception.
 */
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace QuariRo.WebApi.DataAccess
{
    public class PartDao : ScApiDBEntity<Part, PartBaseData>
    {
        #region Constructors

        public PartDao() : base("Part") { }

        #endregion

        /// <summary>
        /// Column names differ from property names: ObjPartGUID feeds Id, ObjectGUID feeds SiteID
        /// and PartObjNumber feeds ObjectNumber. IsStateArm stays nullable, but a null IsStateAlarm
        /// becomes false.
        /// </summary>
        protected override Part CreateEntityFromReader(ColumnsDictionary cols, SqlDataReader r)
        {
            return new Part
            {
                Id = r.GetValue(cols.GetFieldIndex("ObjPartGUID")).ToString(),
                SiteID = r.GetValue(cols.GetFieldIndex("ObjectGUID")).ToString(),
                TransmitterID = DbHelper.GetNullableString(r, cols.GetFieldIndex("TransmitterID")),
                PartNumber = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("PartNumber")),
                ObjectNumber = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("PartObjNumber")),
                PartDesc = DbHelper.GetNullableString(r, cols.GetFieldIndex("PartDesc")),
                PartEquip = DbHelper.GetNullableString(r, cols.GetFieldIndex("PartEquip")),
                IsStateArm = DbHelper.GetNullableBool(r, cols.GetFieldIndex("IsStateArm")),
                IsStateAlarm = DbHelper.GetNullableBool(r, cols.GetFieldIndex("IsStateAlarm")) ?? false,
                StateArmDisArmDateTime = DbHelper.GetNullableDateTime(r, cols.GetFieldIndex("StateArmDisArmDateTime"))
            };
        }

        /// <summary>
        /// The parameters are produced lazily, one per iteration. The part id is InputOutput so the
        /// procedure can send an id back, and the site id is input only. Because data is read with
        /// ?., null data still yields all six parameters. Text values are declared with lengths 255
        /// and 128.
        /// </summary>
        protected override IEnumerable<SqlParameter> CreateModifyParameters(string id, string objectId, PartBaseData data)
        {
            yield return DbHelper.CreateIdParameterWithValue("@ObjPartGUID", id, ParameterDirection.InputOutput);
            yield return DbHelper.CreateIdParameterWithValue("@ObjectGUID", objectId, ParameterDirection.Input);
            yield return PrmWithValue("PartNumber", SqlDbType.Int, DbHelper.ConvertNull(data?.PartNumber));
            yield return PrmWithValue("PartObjNumber", SqlDbType.Int, DbHelper.ConvertNull(data?.ObjectNumber));
            yield return PrmWithValue("PartDesc", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.PartDesc), 255);
            yield return PrmWithValue("PartEquip", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.PartEquip), 128);
        }

        public async Task ArmDisarm(string transmitterID, int partNumber, bool isArm, string code = null)
        {
            // A non-empty code selects command 67, which carries the code; otherwise command 60 is
            // used without one.
            var cmdId = (uint)(string.IsNullOrEmpty(code) ? 60 : 67);
            // For example, partNumber 2, isArm true and code "1234" give
            // "partNumber=2;arm=1;code=1234".
            var cmdData = $"partNumber={partNumber};arm={(isArm ? 1 : 0)}";
            if (cmdId == 67u)
                cmdData += $";code={code}";

            var resultCode = await CMLCommandExecute(transmitterID, cmdId, 255, cmdData);
            // Only result 0 returns normally. Codes 1 to 7 each throw a validation exception
            // carrying its own error number.
            if (resultCode != null)
                switch (resultCode.Value)
                {
                    case 0:
                        return;
                    case 1: throw new ScApiValidationException("Invalid command format", (int)UserActionErrors.IncorrectPartAtr);
                    case 2:
                        throw new ScApiValidationException("The partition is already armed/disarmed", (int)UserActionErrors.IncorrectPartStatus);
                    case 3: throw new ScApiValidationException("Remote arming/disarming forbidden", (int)UserActionErrors.ZoneIsRequired);
                    case 4: throw new ScApiValidationException("Refusal of arming", (int)UserActionErrors.ArmMaySaveFail);
                    case 5: throw new ScApiValidationException("Incorrect code", (int)UserActionErrors.NotPrivileges);
                    case 6: throw new ScApiValidationException("The partition with number does not exist", (int)UserActionErrors.PartitionsNotFound);
                    case 7: throw new ScApiValidationException("The site has more than a one partition", (int)UserActionErrors.UnknownPartNumber);
                }

            // A null result or a code outside 0 to 7 reaches this line, and a null result is
            // reported as -1.
            throw new BadRequestException(string.Format("Unknown result, resultCode = {0}", resultCode ?? -1));
        }

    }
}
