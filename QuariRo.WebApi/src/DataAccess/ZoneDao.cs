/*
 * Supplies the zone specifics for the generic ScApiDBEntity base, which is constructed with the
 * name Zone. It maps one result row to a Zone and builds the parameters for creating or updating a
 * zone that belongs to an object.
 */
using QuariRo.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
namespace QuariRo.WebApi.DataAccess
{
    public class ZoneDao : ScApiDBEntity<Zone, ZoneBaseData>
    {
        public ZoneDao() : base("Zone")
        {
        }

        protected override Zone CreateEntityFromReader(ColumnsDictionary cols, SqlDataReader r)
        {
            return new Zone()
            {
                Id = r.GetValue(cols.GetFieldIndex("ObjZoneGUID")).ToString(),
                ZoneEquip = r.GetValue(cols.GetFieldIndex("ZoneEquip")).ToString(),
                ZoneDesc = DbHelper.GetNullableString(r, cols.GetFieldIndex("ZoneDesc")),
                ZoneNumber = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("ZoneNumber"))
            };
        }

        protected override IEnumerable<SqlParameter> CreateModifyParameters(String id, String objectId, ZoneBaseData data)
        {
            // InputOutput lets the procedure write the zone id back, and the owning object id is
            // input only.
            yield return DbHelper.CreateIdParameterWithValue("@ObjZoneGUID", id, ParameterDirection.InputOutput);
            yield return DbHelper.CreateIdParameterWithValue("@ObjectGUID", objectId, ParameterDirection.Input);
            // data may be null, and then every field reaches ConvertNull as null.
            yield return PrmWithValue("ZoneEquip", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.ZoneEquip), 128);
            yield return PrmWithValue("ZoneDesc", SqlDbType.NVarChar, DbHelper.ConvertNull(data?.ZoneDesc), 255);
            // ZoneNumber is sent as an int with no size, and as null when absent.
            yield return PrmWithValue("ZoneNumber", SqlDbType.Int, DbHelper.ConvertNull(data?.ZoneNumber));
        }
    }
}
