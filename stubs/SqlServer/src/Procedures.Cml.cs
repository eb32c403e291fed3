// Stand-in for the A28 SQL Server database: the stored procedures the CML service (QuariRo.CML.WindowsService DBWorker)
// calls, on the tables Object, ObjPart, ObjectDevice and CMLCommand of a28.data.
// The service sends object numbers as the panel's account digits read as hex (account 1001 ->
// 0x1001), which is the hex text Object.ObjectNumber holds ("1001", "1A2F").
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariRo.Stubs.SqlServer
{
	public static partial class Procedures
	{
		private static Row ObjectByNumber(Call c, string parameter)
		{
			var number = Convert.ToInt32(c.Required(parameter)).ToString("X");
			return c.Db["Object"].Where("ObjectNumber", number).FirstOrDefault();
		}

		private static bool SameTransmitter(object a, object b)
		{
			return string.Equals(a as string, b as string, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// [dbo].[CheckObjectCMLTransmitterId] @deviceObjectNumber, @deviceTransmitterID, @checkResult OUT:
		/// -1 no such object, -3 the object has another transmitter, -2 the transmitter belongs to another
		/// object, 0 the object has this transmitter, 1 the object has none yet.
		/// </summary>
		public static void CheckObjectCMLTransmitterId(Call c)
		{
			var obj = ObjectByNumber(c, "deviceObjectNumber");
			var id = c.Required("deviceTransmitterID");
			if (obj == null)
				c["checkResult"] = -1;
			else if (obj["TransmitterID"] != null && !SameTransmitter(obj["TransmitterID"], id))
				c["checkResult"] = -3;
			else if (c.Db["Object"].All().Any(o => o.Values != obj.Values && SameTransmitter(o["TransmitterID"], id)))
				c["checkResult"] = -2;
			else
				c["checkResult"] = obj["TransmitterID"] == null ? 1 : 0;
		}

		/// <summary>
		/// [dbo].[CheckObjectCMLTransmitterId2] @ObjectNumber, @TransmitterID, @checkResult OUT (object number
		/// from a panel event): -1 no such object, -3 another transmitter, 0 this one, 1 none yet.
		/// </summary>
		public static void CheckObjectCMLTransmitterId2(Call c)
		{
			var obj = ObjectByNumber(c, "ObjectNumber");
			var id = c.Required("TransmitterID");
			if (obj == null)
				c["checkResult"] = -1;
			else if (obj["TransmitterID"] == null)
				c["checkResult"] = 1;
			else
				c["checkResult"] = SameTransmitter(obj["TransmitterID"], id) ? 0 : -3;
		}

		/// <summary>
		/// [dbo].[GetObjectIdByNumber] @objectNumber, @ObjectId OUT (-1 when there is no such object).
		/// </summary>
		public static void GetObjectIdByNumber(Call c)
		{
			var obj = ObjectByNumber(c, "objectNumber");
			c["ObjectId"] = obj == null ? -1 : obj["ObjectID"];
		}

		/// <summary>
		/// [dbo].[ModifyObjectTransmitter] @ObjectID, @TransmitterID, @DeviceCSN, @DeviceHWVersion,
		/// @DeviceSWVersion: binds the transmitter to the object and keeps the device's versions.
		/// </summary>
		public static void ModifyObjectTransmitter(Call c)
		{
			var objectId = c.Required("ObjectID");
			var obj = c.Db["Object"].Where("ObjectID", objectId).FirstOrDefault();
			if (obj == null)
				throw new ProcedureException(string.Format("Object {0} does not exist.", objectId));
			obj["TransmitterID"] = c.Required("TransmitterID");
			var devices = c.Db["ObjectDevice"];
			var device = devices.Where("ObjectID", objectId).FirstOrDefault() ?? devices.Insert(new Dictionary<string, object> { { "ObjectID", objectId } });
			foreach (var column in new[] { "DeviceCSN", "DeviceHWVersion", "DeviceSWVersion" })
				device[column] = c[column];
			device["UpdateDT"] = DateTime.Now;
		}

		/// <summary>
		/// [dbo].[GetObjectNumberAsPart] @ObjectNumber OUT, @TransmitterID, @TransObjNumber, @TransPartNumber:
		/// the object number of the partition (ObjPart.PartObjNumber, sent back read as hex like the
		/// others) of the panel's object with that transmitter; 0 when the partition is no object of its own.
		/// </summary>
		public static void GetObjectNumberAsPart(Call c)
		{
			c["ObjectNumber"] = 0;
			var obj = ObjectByNumber(c, "TransObjNumber");
			if (obj == null || !SameTransmitter(obj["TransmitterID"], c.Required("TransmitterID")))
				return;
			var part = c.Db["ObjPart"].Where("ObjectGUID", obj["ObjectGUID"])
				.FirstOrDefault(p => Database.Compare(p["PartNumber"], c.Required("TransPartNumber")) == 0);
			if (part != null && part["PartObjNumber"] != null)
				c["ObjectNumber"] = Convert.ToInt32(part["PartObjNumber"].ToString(), 16);
		}

		/// <summary>
		/// [dbo].[CMLCommandGetNext] @DeviceIDC: the oldest Created (1) command of the device, marked
		/// Sending (2); no row when there is none.
		/// </summary>
		public static void CMLCommandGetNext(Call c)
		{
			var t = c.Db["CMLCommand"];
			var next = t.Where("DeviceIDC", c.Required("DeviceIDC"))
				.Where(r => Convert.ToInt32(r["QueueState"]) == 1)
				.OrderBy(r => Convert.ToInt32(r["RecordID"])).Take(1).ToList();
			foreach (var r in next)
			{
				r["QueueState"] = 2;
				r["UpdateDT"] = DateTime.Now;
			}
			c.Return(t.Select(next, CommandColumns));
		}

		/// <summary>
		/// [dbo].[CMLCommandUpdate] @RecordID, @CommandValue, @CommandResult, @QueueState (3 Sent, 4 Received).
		/// </summary>
		public static void CMLCommandUpdate(Call c)
		{
			var recordId = c.Required("RecordID");
			var row = c.Db["CMLCommand"].Where("RecordID", recordId).FirstOrDefault();
			if (row == null)
				throw new ProcedureException(string.Format("Command {0} does not exist.", recordId));
			// A queue state only moves forward: the service records Sent after the send returns,
			// and a fast panel's answer (Received, with its result) may already be stored.
			if (Convert.ToInt32(c.Required("QueueState")) < Convert.ToInt32(row["QueueState"]))
				return;
			row["CommandValue"] = c["CommandValue"];
			row["CommandResult"] = c["CommandResult"];
			row["QueueState"] = c.Required("QueueState");
			row["UpdateDT"] = DateTime.Now;
		}
	}
}
