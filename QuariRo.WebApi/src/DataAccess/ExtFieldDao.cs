/*
 * Supplies the extended-field specifics for the generic ScApiDBEntity base, which is constructed
 * with the name ExtField. The base is given a reader that turns one result row into an ExtField
 * and a list of parameters for create and update calls. The owning object's id travels as its own
 * parameter beside the field's own id.
 */
using QuariRo.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
namespace QuariRo.WebApi.DataAccess
{
    public class ExtFieldDao : ScApiDBEntity<ExtField, ExtFieldBaseData>
    {
        public ExtFieldDao() : base("ExtField")
        {
        }

        protected override ExtField CreateEntityFromReader(ColumnsDictionary cols, SqlDataReader r)
        {
            // Id uses ToString on the raw value, while name, value and order go through the
            // nullable helpers.
            return new ExtField()
            {
                Id = r.GetValue(cols.GetFieldIndex("ObjExtFieldGUID")).ToString(),
                ExtFieldName = DbHelper.GetNullableString(r, cols.GetFieldIndex("ExtFieldName")),
                ExtFieldValue = DbHelper.GetNullableString(r, cols.GetFieldIndex("ExtFieldValue")),
                OrderNumber = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("OrderNumber"))
            };
        }

        protected override IEnumerable<SqlParameter> CreateModifyParameters(String id, String objectId, ExtFieldBaseData data)
        {
            // InputOutput lets the procedure write the field id back into this parameter after the
            // call.
            yield return DbHelper.CreateIdParameterWithValue("@ObjExtFieldGUID", id, ParameterDirection.InputOutput);
            yield return DbHelper.CreateIdParameterWithValue("@ObjectGUID", objectId, ParameterDirection.Input);
            // data may be null, and then ConvertNull receives null for every field. The sizes are
            // NVarChar lengths of 128 and 255 characters.
            yield return PrmWithValue("ExtFieldName", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.ExtFieldName), 128);
            yield return PrmWithValue("ExtFieldValue", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.ExtFieldValue), 255);
        }
    }
}
