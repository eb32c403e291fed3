// Stand-in for the A28 SQL Server database: the stored procedures on the MyAlarm rows of the site
// customers (table MyAlarmObjCust) that 015 MyAlarmDao calls for the MyAlarm access jobs.
using System;
using System.Linq;

namespace QuariRo.Stubs.SqlServer
{
	public static partial class Procedures
	{
		private static readonly string[] MyAlarmObjCustColumns =
		{
			"ObjCustGUID", "ObjCustID", "ObjectNumber", "ObjectGUID", "MyAlarmUserID",
			"MobilePhone", "MyAlarmUserPhone", "MyAlarmUserRole", "MyAlarmPanicEnabled"
		};

		/// <summary>
		/// [dbo].[ScApiGetMyAlarmObjCust] @ObjCustGUID, @UserName: the customer's row, or no row.
		/// </summary>
		public static void ScApiGetMyAlarmObjCust(Call c)
		{
			var t = c.Db["MyAlarmObjCust"];
			c.Return(t.Select(t.Where("ObjCustGUID", c.Required("ObjCustGUID")), MyAlarmObjCustColumns));
		}

		/// <summary>
		/// [dbo].[ScApiGetMyAlarmObjCustList] @ObjectGUID, @UserName: the customers of the site
		/// (of every site when @ObjectGUID is NULL).
		/// </summary>
		public static void ScApiGetMyAlarmObjCustList(Call c)
		{
			var t = c.Db["MyAlarmObjCust"];
			var rows = c["ObjectGUID"] == null ? t.All() : t.Where("ObjectGUID", c["ObjectGUID"]);
			c.Return(t.Select(rows.OrderBy(r => (int)r["ObjCustID"]), MyAlarmObjCustColumns));
		}

		/// <summary>
		/// [dbo].[ScApiModifyMyAlarmObjCust] @ObjCustGUID, @MyAlarmUserID, @MyAlarmUserRole (0 unlink,
		/// 1 admin, 2 user), @MyAlarmPanicEnabled, @UserName: stores the customer's MyAlarm state.
		/// </summary>
		public static void ScApiModifyMyAlarmObjCust(Call c)
		{
			var row = c.Db["MyAlarmObjCust"].Where("ObjCustGUID", c.Required("ObjCustGUID")).FirstOrDefault();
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
