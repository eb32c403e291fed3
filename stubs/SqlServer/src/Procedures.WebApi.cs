// Stand-in for the A28 SQL Server database: the stored procedures the Web API (QuariRo.WebApi) calls, on the
// tables Object, ObjPart, ObjZone, ObjCustomer, ObjExtField, CMLCommand, EventClass, UserAction,
// MyAlarmEventClass, MyAlarmUserAction, ReceivedEvent, Alarm, AlarmAction, ObjScheduleInterval and
// CheckPanic of a28.data (the customers' MyAlarm access: Procedures.MyAlarm.cs).
// @UserName is accepted everywhere and not checked (no user rights here). Errors the caller checks
// come back as a return code and, where the call has it, @ErrorMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariRo.Stubs.SqlServer
{
	public static partial class Procedures
	{
		private static readonly string[] ObjectColumns =
		{
			"ObjectGUID", "ObjectNumber", "CloudObjectID", "Name", "Address", "Phone1", "Phone2", "ObjectPassword",
			"ObjTypeName", "EventTemplateName", "IsArm", "IsFire", "IsPanic", "DeviceTypeName", "ControlTime",
			"CTIgnoreSystemEvent", "Disabled", "DisableReason", "DisableDT", "AutoEnable", "AutoEnableDT",
			"ContractNumber", "ContractPrice", "MoneyBalance", "PaymentDate", "DebtInformLevel", "CommentForOperator",
			"CommentForGuard", "CustomersComment", "MapFileName", "WebLink", "TransmitterID", "IsStateArm",
			"IsStateAlarm", "IsStatePartArm", "StateArmDisArmDateTime"
		};

		private static readonly string[] PartFields = { "ObjectGUID", "PartNumber", "PartObjNumber", "PartDesc", "PartEquip" };
		private static readonly string[] ZoneFields = { "ObjectGUID", "ZoneNumber", "ZoneDesc", "ZoneEquip" };
		private static readonly string[] ExtFieldFields = { "ObjectGUID", "ExtFieldName", "ExtFieldValue" };
		private static readonly string[] CustomerFields =
		{
			"ObjectGUID", "OrderNumber", "UserNumber", "ObjCustTitle", "ObjCustName", "ObjCustPhone1", "ObjCustPhone2",
			"ObjCustPhone3", "ObjCustPhone4", "ObjCustPhone5", "ObjCustAddress", "PINCode", "IsVisibleInCabinet",
			"ReclosingRequest", "ReclosingFailure"
		};
		private static readonly string[] CustomerColumns = new[] { "ObjCustomerGUID" }.Concat(CustomerFields.Skip(1)).ToArray();
		private static readonly string[] CommandColumns =
			{ "RecordID", "DeviceIDC", "CommandTag", "CommandType", "CommandParam", "CommandValue", "CommandResult", "QueueState", "CreateDT", "UpdateDT" };

		#region helpers

		/// <summary>
		/// A failed check: the return code and, when the call carries @ErrorMessage, its text.
		/// </summary>
		private static void Fail(Call c, int code, string message)
		{
			c.ReturnStatus = code;
			if (c.Has("ErrorMessage"))
				c["ErrorMessage"] = message;
		}

		private static Row ObjectRow(Call c, object guid)
		{
			return guid == null ? null : c.Db["Object"].Where("ObjectGUID", guid).FirstOrDefault();
		}

		/// <summary>
		/// The rows of one page: from @FirstRowNumber (1 when absent), @RowCount of them (all when NULL or 0).
		/// </summary>
		private static List<Row> Page(Call c, IEnumerable<Row> rows)
		{
			var first = Math.Max(Convert.ToInt32(c["FirstRowNumber"] ?? 1), 1);
			var count = Convert.ToInt32(c["RowCount"] ?? 0);
			rows = rows.Skip(first - 1);
			return (count > 0 ? rows.Take(count) : rows).ToList();
		}

		/// <summary>
		/// Adds a computed column to a result set.
		/// </summary>
		private static ResultSet With(ResultSet rs, string name, string type, Func<int, object> value)
		{
			rs.Columns.Add(new Column(name, type));
			for (var i = 0; i < rs.Rows.Count; i++)
			{
				var r = rs.Rows[i];
				Array.Resize(ref r, r.Length + 1);
				r[r.Length - 1] = value(i);
				rs.Rows[i] = r;
			}
			return rs;
		}

		/// <summary>
		/// Object rows with their RowNumber counted from @FirstRowNumber.
		/// </summary>
		private static ResultSet NumberedObjects(Call c, IEnumerable<Row> rows)
		{
			var first = Math.Max(Convert.ToInt32(c["FirstRowNumber"] ?? 1), 1);
			return With(c.Db["Object"].Select(Page(c, rows), ObjectColumns), "RowNumber", "bigint", i => (long)(first + i));
		}

		/// <summary>
		/// Ent-Mod of a child of an object: @OpType 1 inserts under @ObjectGUID and returns the new id in
		/// the InputOutput id parameter, 2 updates the values sent (NULL keeps the stored one), 3 deletes.
		/// unique names a column that must not repeat within one object. Codes: 1 not found, 2 duplicate.
		/// </summary>
		private static Row ModifyChild(Call c, string table, string idColumn, string[] fields, string unique, string what)
		{
			var t = c.Db[table];
			var op = Convert.ToInt32(c.Required("OpType"));
			Row row = null;
			if (op != 1)
			{
				row = t.Where(idColumn, c.Required(idColumn)).FirstOrDefault();
				if (row == null)
				{
					Fail(c, 1, what + " not found.");
					return null;
				}
				if (op == 3)
				{
					t.Delete(row);
					return row;
				}
				if (op != 2)
				{
					Fail(c, 3, "Unknown @OpType " + op + ": 1 create, 2 update, 3 delete.");
					return null;
				}
			}
			var objectGuid = c["ObjectGUID"] ?? row?["ObjectGUID"];
			if (ObjectRow(c, objectGuid) == null)
			{
				Fail(c, 1, "Object not found.");
				return null;
			}
			if (unique != null)
			{
				var value = c[unique] ?? row?[unique];
				if (value != null && t.Where("ObjectGUID", objectGuid).Any(r => r.Values != row?.Values && Database.Compare(r[unique], value) == 0))
				{
					Fail(c, 2, string.Format("{0} with {1} {2} already exists.", what, unique, value));
					return null;
				}
			}
			if (op == 1)
			{
				var values = fields.ToDictionary(f => f, f => c[f]);
				values[idColumn] = Guid.NewGuid();
				row = t.Insert(values);
			}
			else
			{
				foreach (var f in fields.Where(f => c[f] != null))
					row[f] = c[f];
			}
			c[idColumn] = row[idColumn];
			return row;
		}

		/// <summary>
		/// Ent-List of a child table: the rows of @ObjectGUID (all when it is not sent), by number.
		/// </summary>
		private static IEnumerable<Row> Children(Call c, string table, string orderBy)
		{
			var t = c.Db[table];
			var rows = c["ObjectGUID"] != null ? t.Where("ObjectGUID", c["ObjectGUID"]) : t.All();
			return rows.OrderBy(r => r[orderBy] == null ? 0 : Convert.ToInt64(r[orderBy])).ToList();
		}

		#endregion

		#region sites/objects

		/// <summary>
		/// [dbo].[ScApiGetObjectList]: objects by @ContractNumber and @Name/@Address (parts of the text),
		/// paged, with RowNumber.
		/// </summary>
		public static void ScApiGetObjectList(Call c)
		{
			var rows = c.Db["Object"].All();
			if (c["ContractNumber"] != null)
				rows = rows.Where(r => Database.Compare(r["ContractNumber"], c["ContractNumber"]) == 0);
			foreach (var f in new[] { "Name", "Address" }.Where(f => c[f] != null))
				rows = rows.Where(r => ((string)r[f] ?? "").IndexOf((string)c[f], StringComparison.OrdinalIgnoreCase) >= 0);
			c.Return(NumberedObjects(c, rows.OrderBy(r => r["ObjectID"])));
		}

		/// <summary>
		/// [dbo].[ScApiGetObject]: by @ObjectGUID or @ObjectNumber; no row and code 1000 when there is none.
		/// </summary>
		public static void ScApiGetObject(Call c)
		{
			var t = c.Db["Object"];
			var rows = c.Has("ObjectGUID") ? t.Where("ObjectGUID", c["ObjectGUID"]) : t.Where("ObjectNumber", c["ObjectNumber"]);
			c.Return(t.Select(rows, ObjectColumns));
			if (!rows.Any())
				c.ReturnStatus = 1000;
		}

		/// <summary>
		/// [dbo].[ScApiModifyObject]: create (a new ObjectNumber when none is given), update, delete (with
		/// its parts, zones, customers and fields). On update NULL keeps the stored value unless the field
		/// is named in @ForceUpdateFileds ('A'B'). Codes: 1 not found, 2 number taken.
		/// </summary>
		public static void ScApiModifyObject(Call c)
		{
			var t = c.Db["Object"];
			var op = Convert.ToInt32(c.Required("OpType"));
			Row row = null;
			if (op != 1)
			{
				row = ObjectRow(c, c.Required("ObjectGUID"));
				if (row == null)
				{
					Fail(c, 1, "Object not found.");
					return;
				}
			}
			if (op == 3)
			{
				foreach (var child in new[] { "ObjPart", "ObjZone", "ObjCustomer", "ObjExtField" })
					foreach (var r in c.Db[child].Where("ObjectGUID", row["ObjectGUID"]))
						c.Db[child].Delete(r);
				t.Delete(row);
				return;
			}
			if (op != 1 && op != 2)
			{
				Fail(c, 3, "Unknown @OpType " + op + ": 1 create, 2 update, 3 delete.");
				return;
			}
			var number = c["ObjectNumber"] != null ? c["ObjectNumber"].ToString() : null;
			if (number != null && t.All().Any(r => r.Values != row?.Values && Database.Compare(r["ObjectNumber"], number) == 0))
			{
				Fail(c, 2, "Object number " + number + " already exists.");
				return;
			}
			var force = ((string)c["ForceUpdateFileds"] ?? "").Split(new[] { '\'' }, StringSplitOptions.RemoveEmptyEntries);
			if (op == 1)
			{
				var next = t.All().Select(r => { int n; return int.TryParse((string)r["ObjectNumber"], out n) ? n : 0; }).DefaultIfEmpty(0).Max() + 1;
				row = t.Insert(new Dictionary<string, object>
				{
					{ "ObjectGUID", Guid.NewGuid() },
					{ "ObjectNumber", number ?? next.ToString() },
					{ "EventTemplateName", "Default" },
					{ "IsStateAlarm", false }
				});
				foreach (var f in new[] { "ArmSchedule_EarlyArm", "ArmSchedule_ControlArm", "ArmSchedule_LaterArm", "ArmSchedule_EarlyDisarm", "ArmSchedule_ControlDisarm", "ArmSchedule_LaterDisarm" })
					row[f] = false;
				row["ArmSchedule_Deviation"] = 0;
			}
			else if (number != null)
				row["ObjectNumber"] = number;
			foreach (var f in ObjectColumns.Skip(2).Where(f => c.Has(f) && (c[f] != null || force.Contains(f))))
				row[f] = c[f];
			c["ObjectGUID"] = row["ObjectGUID"];
		}

		#endregion

		#region parts, zones, customers, extended fields

		/// <summary>
		/// Part rows with the TransmitterID of their object.
		/// </summary>
		private static ResultSet Parts(Call c, IEnumerable<Row> rows)
		{
			rows = rows.ToList();
			var rs = c.Db["ObjPart"].Select(rows, "ObjPartGUID", "ObjectGUID", "PartNumber", "PartObjNumber", "PartDesc", "PartEquip", "IsStateArm", "IsStateAlarm", "StateArmDisArmDateTime");
			var objects = rows.Select(r => ObjectRow(c, r["ObjectGUID"])).ToList();
			return With(rs, "TransmitterID", "nvarchar", i => objects[i]?["TransmitterID"]);
		}

		public static void ScApiGetObjPartList(Call c)
		{
			c.Return(Parts(c, Children(c, "ObjPart", "PartNumber")));
		}

		public static void ScApiGetObjPart(Call c)
		{
			c.Return(Parts(c, c.Db["ObjPart"].Where("ObjPartGUID", c["ObjPartGUID"])));
		}

		public static void ScApiModifyObjPart(Call c)
		{
			ModifyChild(c, "ObjPart", "ObjPartGUID", PartFields, "PartNumber", "Part");
		}

		private static ResultSet Zones(Call c, IEnumerable<Row> rows)
		{
			return c.Db["ObjZone"].Select(rows, "ObjZoneGUID", "ZoneEquip", "ZoneDesc", "ZoneNumber");
		}

		public static void ScApiGetObjZoneList(Call c)
		{
			c.Return(Zones(c, Children(c, "ObjZone", "ZoneNumber")));
		}

		public static void ScApiGetObjZone(Call c)
		{
			c.Return(Zones(c, c.Db["ObjZone"].Where("ObjZoneGUID", c["ObjZoneGUID"])));
		}

		public static void ScApiModifyObjZone(Call c)
		{
			ModifyChild(c, "ObjZone", "ObjZoneGUID", ZoneFields, "ZoneNumber", "Zone");
		}

		public static void ScApiGetObjCustomerList(Call c)
		{
			c.Return(c.Db["ObjCustomer"].Select(Children(c, "ObjCustomer", "OrderNumber"), CustomerColumns));
		}

		public static void ScApiGetObjCustomer(Call c)
		{
			c.Return(c.Db["ObjCustomer"].Select(c.Db["ObjCustomer"].Where("ObjCustomerGUID", c["ObjCustomerGUID"]), CustomerColumns));
		}

		public static void ScApiModifyObjCustomer(Call c)
		{
			ModifyChild(c, "ObjCustomer", "ObjCustomerGUID", CustomerFields, null, "Customer");
		}

		public static void ScApiGetObjExtFieldList(Call c)
		{
			c.Return(c.Db["ObjExtField"].Select(Children(c, "ObjExtField", "OrderNumber"), "ObjExtFieldGUID", "ExtFieldName", "ExtFieldValue", "OrderNumber"));
		}

		public static void ScApiGetObjExtField(Call c)
		{
			var t = c.Db["ObjExtField"];
			c.Return(t.Select(t.Where("ObjExtFieldGUID", c["ObjExtFieldGUID"]), "ObjExtFieldGUID", "ExtFieldName", "ExtFieldValue", "OrderNumber"));
		}

		/// <summary>
		/// A new field goes last in its object's order.
		/// </summary>
		public static void ScApiModifyObjExtField(Call c)
		{
			var isNew = Convert.ToInt32(c.Required("OpType")) == 1;
			var row = ModifyChild(c, "ObjExtField", "ObjExtFieldGUID", ExtFieldFields, "ExtFieldName", "Extended field");
			if (isNew && row != null)
				row["OrderNumber"] = c.Db["ObjExtField"].Where("ObjectGUID", row["ObjectGUID"]).Max(r => Convert.ToInt32(r["OrderNumber"] ?? 0)) + 1;
		}

		#endregion

		#region CML command queue (the Web API's side; the CML service takes the rows by DeviceIDC)

		/// <summary>
		/// [dbo].[CMLCommandAdd]: queues a command for the device, state 1 (Created); @RecordID OUT.
		/// </summary>
		public static void CMLCommandAdd(Call c)
		{
			var now = DateTime.Now;
			var row = c.Db["CMLCommand"].Insert(new Dictionary<string, object>
			{
				{ "DeviceIDC", c.Required("DeviceIDC") },
				{ "CommandTag", c.Required("CommandTag") },
				{ "CommandType", c.Required("CommandType") },
				{ "CommandParam", c["CommandParam"] ?? "" },
				{ "QueueState", 1 },
				{ "CreateDT", now },
				{ "UpdateDT", now }
			});
			c["RecordID"] = row["RecordID"];
		}

		public static void CMLCommandInfo(Call c)
		{
			var t = c.Db["CMLCommand"];
			c.Return(t.Select(t.Where("RecordID", c.Required("RecordID")), CommandColumns));
		}

		public static void CMLCommandDelete(Call c)
		{
			var t = c.Db["CMLCommand"];
			foreach (var r in t.Where("RecordID", c.Required("RecordID")))
				t.Delete(r);
		}

		#endregion

		#region events, alarms, reference lists

		/// <summary>
		/// [dbo].[ScApiGetEventList]: events of @ObjectGUID or @ObjectNumber (all objects when neither),
		/// newest first, between @StartDT and @StopDT; when any @ECT* flag is 1 only those classes; with
		/// @DoubleFiltered only events with that flag; paged, with RowNumber.
		/// </summary>
		public static void ScApiGetEventList(Call c)
		{
			var classes = c.Db["EventClass"].All().ToDictionary(r => Convert.ToInt32(r["EventClassID"]));
			IEnumerable<Row> rows = c.Db["ReceivedEvent"].All();
			if (c["ObjectGUID"] != null)
				rows = rows.Where(r => Database.Compare(r["ObjectGUID"], c["ObjectGUID"]) == 0);
			if (c["ObjectNumber"] != null)
				rows = rows.Where(r => Database.Compare(r["ObjectNumber"], c["ObjectNumber"]) == 0);
			if (c["StartDT"] != null)
				rows = rows.Where(r => Database.Compare(r["REDateTime"], c["StartDT"]) >= 0);
			if (c["StopDT"] != null)
				rows = rows.Where(r => Database.Compare(r["REDateTime"], c["StopDT"]) <= 0);
			var types = new[] { "Alarm", "Reset", "Fault", "Restore", "Arm", "Disarm", "Bypass", "Warning", "Other", "Test" }
				.Where(x => Equals(c["ECT" + x], true)).ToList();
			if (types.Count > 0)
				rows = rows.Where(r => types.Contains((string)classes[Convert.ToInt32(r["EventClassID"])]["EventClassType"], StringComparer.OrdinalIgnoreCase));
			if (c["DoubleFiltered"] != null)
				rows = rows.Where(r => Equals(r["DoubleFiltered"], c["DoubleFiltered"]));
			var page = Page(c, rows.OrderByDescending(r => (DateTime)r["REDateTime"]));
			var first = Math.Max(Convert.ToInt32(c["FirstRowNumber"] ?? 1), 1);
			var rs = c.Db["ReceivedEvent"].Select(page, "RChannelName", "REDateTime", "ObjectNumber", "EventCode", "EventDesc", "PartNumber", "ZoneUser", "AlarmIndex", "RESaveDT");
			With(rs, "EventClassName", "nvarchar", i => classes[Convert.ToInt32(page[i]["EventClassID"])]["EventClassName"]);
			With(rs, "EventClassType", "nvarchar", i => classes[Convert.ToInt32(page[i]["EventClassID"])]["EventClassType"]);
			c.Return(With(rs, "RowNumber", "bigint", i => (long)(first + i)));
		}

		/// <summary>
		/// [dbo].[ScApiGetAlarmList]: alarms raised from @DateFrom to @DateTo (now when NULL).
		/// </summary>
		public static void ScApiGetAlarmList(Call c)
		{
			var t = c.Db["Alarm"];
			var to = c["DateTo"] ?? DateTime.Now;
			var rows = t.All().Where(r => Database.Compare(r["AlarmDT"], c.Required("DateFrom")) >= 0 && Database.Compare(r["AlarmDT"], to) <= 0)
				.OrderBy(r => (DateTime)r["AlarmDT"]);
			c.Return(t.Select(rows, "AlarmIndex", "ObjectNumber", "EventCode", "EventDesc", "AlarmDT", "CloseDT"));
		}

		/// <summary>
		/// [dbo].[ScApiGetAlarmActionList]: the operator's actions on the alarm @AlarmIndex, in order.
		/// </summary>
		public static void ScApiGetAlarmActionList(Call c)
		{
			var t = c.Db["AlarmAction"];
			c.Return(t.Select(t.Where("AlarmIndex", c.Required("AlarmIndex")).OrderBy(r => (DateTime)r["ActionDT"]),
				"AlarmIndex", "ActionDT", "UserActionName", "ActionComment", "OperatorName"));
		}

		public static void ScApiGetEventClassList(Call c)
		{
			var t = c.Db["EventClass"];
			c.Return(t.Select(t.All(), "EventClassID", "EventClassType", "EventClassName"));
		}

		public static void ScApiGetUserActionList(Call c)
		{
			var t = c.Db["UserAction"];
			c.Return(t.Select(t.All(), "UserActionID", "UserActionType", "UserActionName"));
		}

		#endregion

		#region MyAlarm

		/// <summary>
		/// [dbo].[ScApiGetMyAlarmObjectList]: the objects on which the phone is linked to MyAlarm, with the
		/// customer (the MyAlarm users' columns; the caller reads ObjectGUID, ObjCustGUID, role and panic).
		/// </summary>
		public static void ScApiGetMyAlarmObjectList(Call c)
		{
			var rows = c.Db["ObjCustomer"].All().Where(r => Convert.ToInt32(r["MyAlarmUserRole"] ?? 0) != 0 && Database.Compare(MyAlarmPhone(r), c["MyAlarmPhone"]) == 0);
			c.Return(MyAlarmUsers(c, rows));
		}

		/// <summary>
		/// The rows of a reference table chosen for @ObjectGUID in the link table.
		/// </summary>
		private static void MyAlarmChosen(Call c, string table, string link, string id, string type, string name)
		{
			var chosen = c.Db[link].Where("ObjectGUID", c.Required("ObjectGUID")).Select(r => r[id]).ToList();
			var t = c.Db[table];
			c.Return(t.Select(t.All().Where(r => chosen.Any(x => Database.Compare(x, r[id]) == 0)), id, type, name));
		}

		/// <summary>
		/// Replaces the choice of @ObjectGUID by the comma-separated ids; code 1 for an unknown object or id.
		/// </summary>
		private static void MyAlarmChoose(Call c, string table, string link, string id, string idsParam)
		{
			if (ObjectRow(c, c.Required("ObjectGUID")) == null)
			{
				Fail(c, 1, "Object not found.");
				return;
			}
			var ids = ((string)c[idsParam] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s.Trim())).Distinct().ToList();
			if (ids.Any(x => !c.Db[table].Where(id, x).Any()))
			{
				Fail(c, 1, "Unknown " + id + ".");
				return;
			}
			var l = c.Db[link];
			foreach (var r in l.Where("ObjectGUID", c["ObjectGUID"]))
				l.Delete(r);
			foreach (var x in ids)
				l.Insert(new Dictionary<string, object> { { "ObjectGUID", c["ObjectGUID"] }, { id, x } });
		}

		public static void ScApiGetMyAlarmEventClassList(Call c)
		{
			MyAlarmChosen(c, "EventClass", "MyAlarmEventClass", "EventClassID", "EventClassType", "EventClassName");
		}

		public static void ScApiGetMyAlarmUserActionList(Call c)
		{
			MyAlarmChosen(c, "UserAction", "MyAlarmUserAction", "UserActionID", "UserActionType", "UserActionName");
		}

		public static void ScApiModifyMyAlarmEventClass(Call c)
		{
			MyAlarmChoose(c, "EventClass", "MyAlarmEventClass", "EventClassID", "EventClassIDs");
		}

		public static void ScApiModifyMyAlarmUserAction(Call c)
		{
			MyAlarmChoose(c, "UserAction", "MyAlarmUserAction", "UserActionID", "UserActionIDs");
		}

		#endregion

		#region Neva mobile users

		private static IEnumerable<string> Phones(Row customer)
		{
			return Enumerable.Range(1, 5).Select(i => customer["ObjCustPhone" + i] as string).Where(p => !string.IsNullOrEmpty(p));
		}

		/// <summary>
		/// [dbo].[ScApiNevaGetMobileObjCustList]: every mobile phone (+digits) of the customers with the
		/// customer's name, by UserNumber descending, paged, with RowNumber.
		/// </summary>
		public static void ScApiNevaGetMobileObjCustList(Call c)
		{
			var users = c.Db["ObjCustomer"].All().OrderByDescending(r => Convert.ToInt32(r["UserNumber"] ?? 0))
				.SelectMany(r => Phones(r).Where(p => p.StartsWith("+")).Select(p => new { Phone = p, FIO = (string)r["ObjCustName"] ?? "" }))
				.GroupBy(u => u.Phone).Select(g => g.First()).ToList();
			var first = Math.Max(Convert.ToInt32(c["FirstRowNumber"] ?? 1), 1);
			var count = Convert.ToInt32(c["RowCount"] ?? 0);
			var page = users.Skip(first - 1).Take(count > 0 ? count : users.Count).ToList();
			var rs = new ResultSet();
			rs.Columns.Add(new Column("Phone", "nvarchar"));
			rs.Columns.Add(new Column("FIO", "nvarchar"));
			rs.Columns.Add(new Column("RowNumber", "bigint"));
			rs.Rows.AddRange(page.Select((u, i) => new object[] { u.Phone, u.FIO, (long)(first + i) }));
			c.Return(rs);
		}

		/// <summary>
		/// [dbo].[ScApiNevaGetUserFIO]: @FIO OUT, the name of the customer with the phone, NULL if none.
		/// </summary>
		public static void ScApiNevaGetUserFIO(Call c)
		{
			var phone = (string)c.Required("Phone");
			c["FIO"] = c.Db["ObjCustomer"].All().Where(r => Phones(r).Contains(phone)).Select(r => r["ObjCustName"]).FirstOrDefault();
		}

		/// <summary>
		/// [dbo].[ScApiNevaGetObjList]: the objects having a customer with the phone, paged.
		/// </summary>
		public static void ScApiNevaGetObjList(Call c)
		{
			var phone = (string)c.Required("Phone");
			var guids = c.Db["ObjCustomer"].All().Where(r => Phones(r).Contains(phone)).Select(r => r["ObjectGUID"]).ToList();
			c.Return(NumberedObjects(c, c.Db["Object"].All().Where(o => guids.Any(g => Database.Compare(g, o["ObjectGUID"]) == 0)).OrderBy(r => r["ObjectID"])));
		}

		#endregion

		#region panic-button check

		/// <summary>
		/// [dbo].[ScApiCheckPanicStart]: 721 when the object is in alarm, 722 when a check of it is still
		/// running, else stores the check and answers 723 with @CheckPanicGUID.
		/// </summary>
		public static void ScApiCheckPanicStart(Call c)
		{
			var obj = ObjectRow(c, c["ObjectGUID"]);
			if (obj == null)
			{
				Fail(c, 1, "Object not found.");
				return;
			}
			if (Equals(obj["IsStateAlarm"], true))
			{
				c.ReturnStatus = 721;
				return;
			}
			var t = c.Db["CheckPanic"];
			if (t.Where("ObjectGUID", obj["ObjectGUID"]).Any(r => CheckPanicState(c, r) == 707))
			{
				c.ReturnStatus = 722;
				return;
			}
			var row = t.Insert(new Dictionary<string, object>
			{
				{ "CheckPanicGUID", Guid.NewGuid() },
				{ "ObjectGUID", obj["ObjectGUID"] },
				{ "CheckInterval", c["CheckInterval"] ?? 60 },
				{ "StopOnEvent", c["StopOnEvent"] ?? true },
				{ "StartDT", DateTime.Now }
			});
			c["CheckPanicGUID"] = row["CheckPanicGUID"];
			c.ReturnStatus = 723;
		}

		/// <summary>
		/// [dbo].[ScApiCheckPanicGetResult]: 702 unknown check; 705 a panic (alarm-class) event of the
		/// object arrived since the start (706 while the interval runs on when not stopping on the event);
		/// 707 still waiting; 704 the interval passed without one.
		/// </summary>
		public static void ScApiCheckPanicGetResult(Call c)
		{
			var row = c["CheckPanicGUID"] == null ? null : c.Db["CheckPanic"].Where("CheckPanicGUID", c["CheckPanicGUID"]).FirstOrDefault();
			c.ReturnStatus = row == null ? 702 : CheckPanicState(c, row);
		}

		private static int CheckPanicState(Call c, Row check)
		{
			var start = (DateTime)check["StartDT"];
			var over = DateTime.Now >= start.AddSeconds(Convert.ToInt32(check["CheckInterval"]));
			var alarmClasses = c.Db["EventClass"].Where("EventClassType", "Alarm").Select(r => r["EventClassID"]).ToList();
			var panic = c.Db["ReceivedEvent"].Where("ObjectGUID", check["ObjectGUID"])
				.Any(e => (DateTime)e["REDateTime"] >= start && alarmClasses.Any(x => Database.Compare(x, e["EventClassID"]) == 0));
			if (panic)
				return over || Equals(check["StopOnEvent"], true) ? 705 : 706;
			return over ? 704 : 707;
		}

		#endregion

		#region arm schedule

		/// <summary>
		/// [dbo].[ScApiGetObjScheduleParam]: ObjectID and the ArmSchedule_* values of @ObjectGUID.
		/// </summary>
		public static void ScApiGetObjScheduleParam(Call c)
		{
			var t = c.Db["Object"];
			c.Return(t.Select(t.Where("ObjectGUID", c.Required("ObjectGUID")), "ObjectID", "ArmSchedule_EarlyArm", "ArmSchedule_ControlArm",
				"ArmSchedule_LaterArm", "ArmSchedule_EarlyDisarm", "ArmSchedule_ControlDisarm", "ArmSchedule_LaterDisarm", "ArmSchedule_Deviation"));
		}

		public static void ScApiGetObjScheduleIntervalList(Call c)
		{
			var obj = ObjectRow(c, c.Required("ObjectGUID"));
			var t = c.Db["ObjScheduleInterval"];
			var rows = obj == null ? new List<Row>() : t.Where("ObjectID", obj["ObjectID"])
				.OrderBy(r => Convert.ToInt32(r["DayNumber"])).ThenBy(r => Convert.ToInt32(r["IntervalNumber"])).ToList();
			c.Return(t.Select(rows, "Id", "ObjectID", "DayNumber", "IntervalNumber", "StartDT", "StopDT"));
		}

		/// <summary>
		/// [dbo].[ScApiModifyObjScheduleInterval]: @OpType 1 adds the interval to @ObjectID, 3 deletes @Id.
		/// </summary>
		public static void ScApiModifyObjScheduleInterval(Call c)
		{
			var t = c.Db["ObjScheduleInterval"];
			switch (Convert.ToInt32(c.Required("OpType")))
			{
				case 1:
					if (!c.Db["Object"].Where("ObjectID", c.Required("ObjectID")).Any())
					{
						Fail(c, 1, "Object not found.");
						return;
					}
					t.Insert(new Dictionary<string, object>
					{
						{ "ObjectID", c["ObjectID"] }, { "DayNumber", c.Required("DayNumber") }, { "IntervalNumber", c["IntervalNumber"] ?? 1 },
						{ "StartDT", c.Required("StartDT") }, { "StopDT", c.Required("StopDT") }
					});
					break;
				case 3:
					foreach (var r in t.Where("Id", c.Required("Id")))
						t.Delete(r);
					break;
				default:
					Fail(c, 3, "Unknown @OpType: 1 create, 3 delete.");
					break;
			}
		}

		public static void ScApiModifyObjScheduleParam(Call c)
		{
			var obj = ObjectRow(c, c.Required("ObjectGUID"));
			if (obj == null)
			{
				Fail(c, 1, "Object not found.");
				return;
			}
			foreach (var f in new[] { "ArmSchedule_EarlyArm", "ArmSchedule_ControlArm", "ArmSchedule_LaterArm", "ArmSchedule_EarlyDisarm", "ArmSchedule_ControlDisarm", "ArmSchedule_LaterDisarm", "ArmSchedule_Deviation" })
				obj[f] = c.Required(f);
		}

		#endregion
	}
}
