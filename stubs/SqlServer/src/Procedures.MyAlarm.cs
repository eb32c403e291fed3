// Stand-in for the A28 SQL Server database: the stored procedures on the MyAlarm fields of the site
// customers (table ObjCustomer) that QuariRo.WebApi MyAlarmDao calls for the MyAlarm access jobs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariRo.Stubs.SqlServer
{
	public static partial class Procedures
	{
		/// <summary>
		/// The phone the customer has on the gateway: the stored one, else the customer's first phone.
		/// </summary>
		private static string MyAlarmPhone(Row customer)
		{
			return (string)customer["MyAlarmUserPhone"] ?? (string)customer["ObjCustPhone1"] ?? "";
		}

		/// <summary>
		/// The customers as MyAlarm users: ObjCustGUID is the customer's id, ObjectNumber its object's;
		/// a customer MyAlarm never saw is unlinked, with no gateway id and no panic button.
		/// </summary>
		private static ResultSet MyAlarmUsers(Call c, IEnumerable<Row> customers)
		{
			var rs = new ResultSet();
			foreach (var col in new[] { "ObjCustGUID:uniqueidentifier", "ObjCustID:int", "ObjectNumber:nvarchar", "ObjectGUID:uniqueidentifier",
				"MyAlarmUserID:nvarchar", "MobilePhone:nvarchar", "MyAlarmUserPhone:nvarchar", "MyAlarmUserRole:int", "MyAlarmPanicEnabled:bit" })
				rs.Columns.Add(new Column(col.Split(':')[0], col.Split(':')[1]));
			rs.Rows.AddRange(customers.Select(r => new object[]
			{
				r["ObjCustomerGUID"], r["ObjCustID"], ObjectRow(c, r["ObjectGUID"])["ObjectNumber"], r["ObjectGUID"], r["MyAlarmUserID"] ?? "",
				r["ObjCustPhone1"] ?? "", MyAlarmPhone(r), r["MyAlarmUserRole"] ?? 0, r["MyAlarmPanicEnabled"] ?? false
			}));
			return rs;
		}

		/// <summary>
		/// [dbo].[ScApiGetMyAlarmObjCust] @ObjCustGUID, @UserName: the customer's row, or no row.
		/// </summary>
		public static void ScApiGetMyAlarmObjCust(Call c)
		{
			c.Return(MyAlarmUsers(c, c.Db["ObjCustomer"].Where("ObjCustomerGUID", c.Required("ObjCustGUID"))));
		}

		/// <summary>
		/// [dbo].[ScApiGetMyAlarmObjCustList] @ObjectGUID, @UserName: the customers of the site
		/// (of every site when @ObjectGUID is NULL).
		/// </summary>
		public static void ScApiGetMyAlarmObjCustList(Call c)
		{
			c.Return(MyAlarmUsers(c, Children(c, "ObjCustomer", "ObjCustID")));
		}

		/// <summary>
		/// [dbo].[ScApiModifyMyAlarmObjCust] @ObjCustGUID, @MyAlarmUserID, @MyAlarmUserRole (0 unlink,
		/// 1 admin, 2 user), @MyAlarmPanicEnabled, @UserName: stores the customer's MyAlarm state.
		/// </summary>
		public static void ScApiModifyMyAlarmObjCust(Call c)
		{
			var row = c.Db["ObjCustomer"].Where("ObjCustomerGUID", c.Required("ObjCustGUID")).FirstOrDefault();
			if (row == null)
				throw new ProcedureException(string.Format("Customer {0} does not exist.", c["ObjCustGUID"]));
			var role = Convert.ToInt32(c.Required("MyAlarmUserRole"));
			if (role < 0 || role > 2)
				throw new ProcedureException(string.Format("Unknown @MyAlarmUserRole {0}: 0 unlink, 1 admin, 2 user.", role));
			row["MyAlarmUserID"] = c["MyAlarmUserID"] ?? "";
			row["MyAlarmUserRole"] = role;
			row["MyAlarmPanicEnabled"] = c.Required("MyAlarmPanicEnabled");
		}
	}
}
