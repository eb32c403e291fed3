/*
 * Maps customer records between the database and the ObjCustomer model for the generic
 * ScApiDBEntity base class, which drives the database calls through the hooks overridden here. One
 * hook turns a data reader row into an ObjCustomer by looking up each column's index by name. The
 * other builds the parameter sequence for modifying calls from a customer id, an owning object id
 * and the submitted data. The two GUIDs always come first, followed by one parameter per data
 * field.
 */
using System.Collections.Generic;
using QuariRo.WebApi.Models;
using System.Data.SqlClient;
using System.Data;
using NLog;
using QuariRo.WebApi.DataAccess;
using static QuariRo.WebApi.DataAccess.DbHelper;

namespace QuariRo.WebApi.DataAccess
{
    public class ObjCustomerDao : ScApiDBEntity<ObjCustomer, ObjCustomerBaseData>
    {

        public ObjCustomerDao() : base("Customer") { }

        /// <summary>
        /// Column positions come from cols by name, so only the column names in the result set
        /// matter, not their order.
        /// </summary>
        protected override ObjCustomer CreateEntityFromReader(ColumnsDictionary cols, SqlDataReader r) {
            // Id is read with GetValue and ToString, so a GUID column becomes its string form,
            // while the other fields go through DbHelper's nullable readers.
            return new ObjCustomer() {                
                Id = r.GetValue(cols.GetFieldIndex("ObjCustomerGUID")).ToString(),
                OrderNumber = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("OrderNumber")),
                UserNumber = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("UserNumber")),
                ObjCustTitle = DbHelper.GetNullableString(r, cols.GetFieldIndex("ObjCustTitle")),
                ObjCustName = DbHelper.GetNullableString(r, cols.GetFieldIndex("ObjCustName")),
                ObjCustPhone1 = DbHelper.GetNullableString(r, cols.GetFieldIndex("ObjCustPhone1")),
                ObjCustPhone2 = DbHelper.GetNullableString(r, cols.GetFieldIndex("ObjCustPhone2")),
                ObjCustPhone3 = DbHelper.GetNullableString(r, cols.GetFieldIndex("ObjCustPhone3")),
                ObjCustPhone4 = DbHelper.GetNullableString(r, cols.GetFieldIndex("ObjCustPhone4")),
                ObjCustPhone5 = DbHelper.GetNullableString(r, cols.GetFieldIndex("ObjCustPhone5")),
                ObjCustAddress = DbHelper.GetNullableString(r, cols.GetFieldIndex("ObjCustAddress")),
                PINCode = DbHelper.GetNullableString(r, cols.GetFieldIndex("PINCode")),
                IsVisibleInCabinet = DbHelper.GetNullableBool(r, cols.GetFieldIndex("IsVisibleInCabinet")),
                ReclosingRequest = DbHelper.GetNullableBool(r, cols.GetFieldIndex("ReclosingRequest")),
                ReclosingFailure = DbHelper.GetNullableBool(r, cols.GetFieldIndex("ReclosingFailure")),
            };
        }

        /// <summary>
        /// The sequence is yielded lazily, so parameters are created only when the base class
        /// enumerates it. data may be null: every field is read through data?. and the resulting
        /// null goes to ConvertNull.
        /// </summary>
        protected override IEnumerable<SqlParameter> CreateModifyParameters(string id, string objectId, ObjCustomerBaseData data) {
            // InputOutput lets the called command both receive id and write a GUID back through
            // the same parameter.
            yield return DbHelper.CreateIdParameterWithValue("@ObjCustomerGUID",id, ParameterDirection.InputOutput);
            // The owning object's GUID is input only, and it comes from the route on create and
            // from the body on update.
            yield return DbHelper.CreateIdParameterWithValue("@ObjectGUID",objectId, ParameterDirection.Input);            
            yield return PrmWithValue("OrderNumber", SqlDbType.Int, ConvertNull(data?.OrderNumber));
            yield return PrmWithValue("UserNumber", SqlDbType.Int, ConvertNull(data?.UserNumber));
            // The text parameters carry explicit sizes. The phone parameters are sized 128, while
            // ObjCustomerBaseData caps phones at 25 characters, so model validation is the tighter
            // limit for them.
            yield return PrmWithValue("ObjCustTitle", SqlDbType.NVarChar, ConvertNull(data?.ObjCustTitle), 128);
            yield return PrmWithValue("ObjCustName", SqlDbType.NVarChar, ConvertNull(data?.ObjCustName), 128);
            yield return PrmWithValue("ObjCustPhone1", SqlDbType.NVarChar, ConvertNull(data?.ObjCustPhone1), 128);
            yield return PrmWithValue("ObjCustPhone2", SqlDbType.NVarChar, ConvertNull(data?.ObjCustPhone2), 128);
            yield return PrmWithValue("ObjCustPhone3", SqlDbType.NVarChar, ConvertNull(data?.ObjCustPhone3), 128);
            yield return PrmWithValue("ObjCustPhone4", SqlDbType.NVarChar, ConvertNull(data?.ObjCustPhone4), 128);
            yield return PrmWithValue("ObjCustPhone5", SqlDbType.NVarChar, ConvertNull(data?.ObjCustPhone5), 128);
            yield return PrmWithValue("ObjCustAddress", SqlDbType.NVarChar, ConvertNull(data?.ObjCustAddress), 255);
            // The PINCode size of 25 matches its MaxLength in the model, and the address size of
            // 255 matches too.
            yield return PrmWithValue("PINCode", SqlDbType.NVarChar, ConvertNull(data?.PINCode), 25);
            // The three nullable flags map to Bit parameters, and a null flag goes through
            // ConvertNull like the other values.
            yield return PrmWithValue("IsVisibleInCabinet", SqlDbType.Bit, ConvertNull(data?.IsVisibleInCabinet));
            yield return PrmWithValue("ReclosingRequest", SqlDbType.Bit, ConvertNull(data?.ReclosingRequest));
            yield return PrmWithValue("ReclosingFailure", SqlDbType.Bit, ConvertNull(data?.ReclosingFailure));
        }

       protected override Logger CreateLogger()
        {
            // NLog's GetCurrentClassLogger names the logger after ObjCustomerDao, so what the base
            // class logs through this override appears under this DAO's name.
            return LogManager.GetCurrentClassLogger();
        }

    }
}
