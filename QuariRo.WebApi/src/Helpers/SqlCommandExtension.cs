using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Reflection;
using QuariRo.WebApi.Attributes;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Interfaces;

namespace QuariRo.WebApi.Helpers
{
    public static class SqlCommandExtension
    {
        private const string FORMAT_DATE_TIME = "yyyyMMddHHmmss";

        /// <summary>
        /// Adds one parameter for each [SPParam] property that has a value; unset (null) properties
        /// are left out so the procedure's defaults apply. Date text is read as yyyyMMddHHmmss.
        /// </summary>
        public static void AddParameters(this SqlCommand cmd, IAsStorageProcedureParameters data)
        {
            if (data == null) return;

            foreach (var prop in data.GetType().GetProperties())
            {
                var attr = prop.GetCustomAttribute<SPParamAttribute>();
                var value = prop.GetValue(data);
                if (attr == null || value == null) continue;

                if (attr.Type == SqlDbType.DateTime && value is string text)
                {
                    DateTime date;
                    if (!DateTime.TryParseExact(text, FORMAT_DATE_TIME, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                        throw new BadRequestException($"Param {prop.Name} format {FORMAT_DATE_TIME} expected.");
                    value = date;
                }

                cmd.Parameters.Add(new SqlParameter(attr.Name, attr.Type) { Value = value });
            }
        }
    }
}
