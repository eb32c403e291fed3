/*
 * Translates between Customer table rows and Customer objects for the generic ScApiDBEntity base.
 * CreateEntityFromReader turns one reader row into a Customer, looking up each column by name
 * through the column map. CreateModifyParameters builds the stored-procedure parameters for a
 * write from a CustomerBaseData. Both use DbHelper to turn database NULLs into C# nulls when
 * reading and C# nulls into DBNull when writing, so missing values travel as NULL in both
 * directions.
 */
using System.Data.SqlClient;
using QuariRo.WebApi.Models;
using System.Collections.Generic;
using System.Data;

namespace QuariRo.WebApi.DataAccess
{
    public class CustomerDao : ScApiDBEntity<Customer, CustomerBaseData>
    {
        public CustomerDao() : base("Customer") { }

        /// <summary>
        /// Columns are looked up by name through cols, so their order in the result set does not
        /// matter. Id is built with GetValue(...).ToString(), so a NULL GUID becomes an empty
        /// string rather than null. The other fields use DbHelper's nullable readers:
        /// GetNullableString needs a character column, and GetNullableBool goes through
        /// Convert.ToBoolean.
        /// </summary>
        protected override Customer CreateEntityFromReader(ColumnsDictionary cols, SqlDataReader r)
        {
            return new Customer()
            {
                Id = r.GetValue(cols.GetFieldIndex("ObjCustomerGUID")).ToString(),
                OrderNumber = r.GetNullableInt32(cols.GetFieldIndex("OrderNumber")),
                UserNumber = r.GetNullableInt32(cols.GetFieldIndex("UserNumber")),
                ObjCustTitle = r.GetNullableString(cols.GetFieldIndex("ObjCustTitle")),
                ObjCustName = r.GetNullableString(cols.GetFieldIndex("ObjCustName")),
                ObjCustPhone1 = r.GetNullableString(cols.GetFieldIndex("ObjCustPhone1")),
                ObjCustPhone2 = r.GetNullableString(cols.GetFieldIndex("ObjCustPhone2")),
                ObjCustPhone3 = r.GetNullableString(cols.GetFieldIndex("ObjCustPhone3")),
                ObjCustPhone4 = r.GetNullableString(cols.GetFieldIndex("ObjCustPhone4")),
                ObjCustPhone5 = r.GetNullableString(cols.GetFieldIndex("ObjCustPhone5")),
                ObjCustAddress = r.GetNullableString(cols.GetFieldIndex("ObjCustAddress")),
                PINCode = r.GetNullableString(cols.GetFieldIndex("PINCode")),
                IsVisibleInCabinet = r.GetNullableBool(cols.GetFieldIndex("IsVisibleInCabinet")),
                ReclosingRequest = r.GetNullableBool(cols.GetFieldIndex("ReclosingRequest")),
                ReclosingFailure = r.GetNullableBool(cols.GetFieldIndex("ReclosingFailure"))
            };
        }

        /// <summary>
        /// This is a lazy iterator. No parameter is created until the caller enumerates the
        /// sequence, so a malformed id or siteId throws IdFormatException during enumeration, not
        /// when the method is called. When data is null, the null-conditional access gives null for
        /// every field, and ConvertNull turns each one into DBNull.
        /// </summary>
        protected override IEnumerable<SqlParameter> CreateModifyParameters(string id, string siteId, CustomerBaseData data)
        {
            // The id is InputOutput. A null or empty id is sent as NULL, and any value the
            // procedure assigns to this parameter can be read after execution.
            yield return DbHelper.CreateIdParameterWithValue("@ObjCustomerGUID", id, ParameterDirection.InputOutput);
            // siteId is input only and follows the same rules: empty gives NULL, and text that is
            // not a GUID throws.
            yield return DbHelper.CreateIdParameterWithValue("@ObjectGUID", siteId, ParameterDirection.Input);

            yield return PrmWithValue("OrderNumber", SqlDbType.Int, DbHelper.ConvertNull(data?.OrderNumber));
            yield return PrmWithValue("UserNumber", SqlDbType.Int, DbHelper.ConvertNull(data?.UserNumber));
            yield return PrmWithValue("ObjCustTitle", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.ObjCustTitle), 128);
            yield return PrmWithValue("ObjCustName", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.ObjCustName), 128);
            yield return PrmWithValue("ObjCustPhone1", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.ObjCustPhone1), 128);
            yield return PrmWithValue("ObjCustPhone2", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.ObjCustPhone2), 128);
            yield return PrmWithValue("ObjCustPhone3", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.ObjCustPhone3), 128);
            yield return PrmWithValue("ObjCustPhone4", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.ObjCustPhone4), 128);
            yield return PrmWithValue("ObjCustPhone5", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.ObjCustPhone5), 128);
            yield return PrmWithValue("ObjCustAddress", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.ObjCustAddress), 255);
            yield return PrmWithValue("PINCode", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.PINCode), 25);
            // The three bit flags take bool? values, so an unset flag is sent as NULL rather than
            // false.
            yield return PrmWithValue("IsVisibleInCabinet", SqlDbType.Bit, DbHelper.ConvertNull(data?.IsVisibleInCabinet));
            yield return PrmWithValue("ReclosingRequest", SqlDbType.Bit, DbHelper.ConvertNull(data?.ReclosingRequest));
            yield return PrmWithValue("ReclosingFailure", SqlDbType.Bit, DbHelper.ConvertNull(data?.ReclosingFailure));
        }
    }
}
