/*
 * Holds a mobile user's phone and FIO, built from a reader row, from two strings, or empty and
 * filled through setters. The numbered variant also carries the row's RowNumber.
 */
using QuariRo.WebApi.Attributes;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Interfaces;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace QuariRo.WebApi.Models
{
    public class NevaMobileUserModel
    {
        /// <summary>
        /// Both columns are read directly, so a NULL Phone or FIO throws.
        /// </summary>
        public NevaMobileUserModel(ColumnsDictionary cols, SqlDataReader r)
        {
            this.Phone = r.GetString(cols.GetFieldIndex("Phone"));
            this.FIO = r.GetString(cols.GetFieldIndex("FIO"));
        }
        public NevaMobileUserModel(string phone, string fio)
        {
            this.Phone = phone;
            this.FIO = fio;
        }

        public NevaMobileUserModel() { }

        public String Phone { get; set; }
        public String FIO { get; set; }
    }

    public class NevaNumberedMobileUserModel : NevaMobileUserModel, INumbered
    {
        public NevaNumberedMobileUserModel() : base() { }
        public NevaNumberedMobileUserModel(ColumnsDictionary cols, SqlDataReader r) : base(cols, r)
        {
            // GetInt64 does no conversion, so the RowNumber column must be bigint.
            RowNumber = r.GetInt64(cols.GetFieldIndex("RowNumber"));
        }
        public long RowNumber { get; set; }
    }
}
