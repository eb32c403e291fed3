// Stand-in for the A28 SQL Server database: the stored procedures on dbo.EventSource
// that QuariRo.Common.EventSources EventSourceDBWorker calls. Each procedure is a static method named as in the database.
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariRo.Stubs.SqlServer
{
	public static partial class Procedures
	{
		/// <summary>
		/// [dbo].[GetEventSources] @EventSourceGUID: the sources of that type.
		/// </summary>
		public static void GetEventSources(Call c)
		{
			var t = c.Db["EventSource"];
			c.Return(t.Select(t.Where("EventSourceGUID", c.Required("EventSourceGUID")), "EventSourceID", "Name", "Description", "Enabled", "Params"));
		}

		/// <summary>
		/// [dbo].[ModifyEventSource]: @OpType 1 adds a source, 2 changes and 3 deletes the source @EventSourceID.
		/// </summary>
		public static void ModifyEventSource(Call c)
		{
			var t = c.Db["EventSource"];
			var op = Convert.ToInt32(c.Required("OpType"));
			if (op != 3 && string.IsNullOrWhiteSpace(c["Title"] as string))
				throw new ProcedureException("Cannot insert the value NULL into column 'Name', table 'A28.dbo.EventSource'.", 515);
			var values = new Dictionary<string, object>
			{
				{ "EventSourceGUID", c.Required("EventSourceGUID") },
				{ "Name", c["Title"] },
				{ "Description", c["Description"] },
				{ "Enabled", c["Enabled"] ?? false },
				{ "Params", c["Params"] }
			};
			if (op == 1)
			{
				t.Insert(values);
				return;
			}
			var row = t.Where("EventSourceID", c.Required("EventSourceID")).FirstOrDefault();
			if (row == null)
				throw new ProcedureException(string.Format("Event source {0} does not exist.", c["EventSourceID"]));
			switch (op)
			{
				case 2:
					foreach (var kv in values)
						row[kv.Key] = kv.Value;
					break;
				case 3:
					t.Delete(row);
					break;
				default:
					throw new ProcedureException(string.Format("Unknown @OpType {0}: 1 insert, 2 update, 3 delete.", op));
			}
		}
	}
}
