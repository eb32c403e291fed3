/*
 * Runs one CML service for the whole class through a shared fixture and drives it with TestPanel
 * connections to the fixture's ports. It watches three outputs: the frames the panel gets back,
 * the lines the service sends to TestEvMan, and the rows in the A28 database and its CML command
 * queue. Commands are queued with the CMLCommandAdd procedure; each test then sends a PING and
 * expects the COMMAND frame. The panel's answer, built by Answer, settles the queue row, and the
 * tests poll that row through DBWorker because the service updates it asynchronously. Since all
 * tests share one service, each logs in with its own account and IDC and restores any fixture
 * setting it changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using QuariRo.CML.Common;
using QuariRo.CML.WindowsService;
using QuariRo.CML.WindowsService.Enums;
using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.DB;
using QuariRo.Stubs.SqlServer;
using Xunit;

namespace QuariRo.Tests.Cml
{
	/// <summary>
	/// The CML service started as `-console` starts it (OnStart), reading its source from the A28
	/// stand-in and its event manager from the ini; the CML source listens on a free port and asks
	/// for a PING every 30 s. A second CML source names an address this machine lacks, so the
	/// service puts it on 0.0.0.0 (its row is gone again once OnStart has read it).
	/// </summary>
	public sealed class CmlServiceFixture : IDisposable
	{
		public readonly TestEvMan EvMan = new TestEvMan();
		public readonly CMLService Service = new CMLService();
		public readonly Database Db;
		public readonly int Port;
		public readonly int FallbackPort;

		public CmlServiceFixture()
		{
			// The tests and the running service both read and write this Database, so every access
			// here and in the tests is made under lock.
			Db = A28StandIn.Start().Database;
			Port = A28StandIn.FreePort();
			FallbackPort = A28StandIn.FreePort();
			Row fallback;
			lock (Db)
			{
				// Rewrites the parameters of the source with this fixed GUID so that it listens on
				// Port, with the other values as given.
				var source = Db["EventSource"].Where("EventSourceGUID", new Guid("C814715A-A83B-4AB4-B181-8E517DA02F7C")).First();
				source["Params"] = "InternalNumber=9000;CommChannelNum=1;ObjNumShift=0;Host=0.0.0.0;Port=" + Port + ";ChannelType=5;CryptoMethod=1;PingInterval=30";
				// Object 3001 has no TransmitterID, which the binding test relies on. Object 3002
				// carries the IDC that the known-transmitter login sends.
				Db["Object"].Insert(new Dictionary<string, object> { { "ObjectGUID", Guid.NewGuid() }, { "ObjectNumber", "3001" }, { "EventTemplateName", "Default" } });
				Db["Object"].Insert(new Dictionary<string, object> { { "ObjectGUID", Guid.NewGuid() }, { "ObjectNumber", "3002" }, { "EventTemplateName", "Default" }, { "TransmitterID", "0000000000000000000C3002" } });
				// The second source copies EventSourceGUID from the first; the returned Row is
				// kept so it can be deleted once the service has started.
				fallback = Db["EventSource"].Insert(new Dictionary<string, object> { { "EventSourceGUID", source["EventSourceGUID"] }, { "Name", "CML gone" }, { "Enabled", true },
					{ "Params", "InternalNumber=9004;CommChannelNum=1;ObjNumShift=0;Host=192.0.2.1;Port=" + FallbackPort + ";ChannelType=5;CryptoMethod=1;PingInterval=30" } });
			}
			// Points the service at TestEvMan's port through the shared ini, before OnStart reads
			// it.
			AndromedaIniFile.Instance.GetIniFile().IniWriteValue("EvMan", "Port", EvMan.Port.ToString());
			A28StandIn.Run(Service, "OnStart");
			// the service connects to the event manager and opens its port while OnStart returns
			System.Threading.Thread.Sleep(1500);
			lock (Db)
				Db["EventSource"].Delete(fallback);
		}

		public int DisconnectFilter
		{
			// Write-only. It sets a private field of the running service by reflection, so
			// renaming m_DisconnectFilterInterval breaks the tests at run time, not at build.
			set { typeof(CMLService).GetField("m_DisconnectFilterInterval", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Service, value); }
		}

		/// <summary>
		/// The connected device of that account (sources allow a PING interval of 30 s at least, so
		/// a test shortens the device's idle limit instead of waiting minutes).
		/// </summary>
		public ConnectedDevice Device(uint account)
		{
			// Walks the service's private _eventSources and each source's Devices property,
			// returning the first device with that ACCNUM, or null when no source holds one.
			var sources = (System.Collections.IEnumerable)typeof(CMLService).GetField("_eventSources", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Service);
			foreach (var source in sources)
				foreach (ConnectedDevice d in (System.Collections.IEnumerable)source.GetType().GetProperty("Devices").GetValue(source))
					if (d.ACCNUM == account)
						return d;
			return null;
		}

		public void Dispose()
		{
			// The service is stopped before its event manager is disposed.
			A28StandIn.Run(Service, "OnStop");
			EvMan.Dispose();
		}
	}

	public class CmlServiceTests : IClassFixture<CmlServiceFixture>
	{
		private readonly CmlServiceFixture _f;

		public CmlServiceTests(CmlServiceFixture fixture)
		{
			_f = fixture;
		}

		private int Queue(string idc, int tag, int type, string param)
		{
			using (var cn = AndromedaDBCon.Instance.GetConnection())
			{
				cn.Open();
				var cmd = new SqlCommand("CMLCommandAdd", cn) { CommandType = CommandType.StoredProcedure };
				cmd.Parameters.Add(new SqlParameter("@RecordID", SqlDbType.Int) { Direction = ParameterDirection.InputOutput, Value = DBNull.Value });
				cmd.Parameters.AddWithValue("@DeviceIDC", idc);
				cmd.Parameters.AddWithValue("@CommandTag", tag);
				cmd.Parameters.AddWithValue("@CommandType", type);
				cmd.Parameters.AddWithValue("@CommandParam", param);
				cmd.ExecuteNonQuery();
				return (int)cmd.Parameters["@RecordID"].Value;
			}
		}

		/// <summary>
		/// Builds the panel's EVACK for a command, in the same layout as the codec theory frames,
		/// then byte-stuffs it and appends END as a panel sends it. (byte)number keeps only the low
		/// byte of the record number.
		/// </summary>
		private static byte[] Answer(uint number, CMLCommand tag, byte result)
		{
			var frame = new byte[] { 0x02, 0x0A, 0x01, 0x01, (byte)number, 0x0F, 0x05, (byte)tag, 0x03, 0x03, 0x01, result };
			return ByteStaffing.ProcessForSending(frame).Concat(new[] { ByteStaffing.END }).ToArray();
		}

		[Fact]
		public void Login_KnownTransmitter_RegistersItRepliesAndReportsZZWE()
		{
			using (var panel = new TestPanel(_f.Port))
			{
				// Login gives null when the service rejects the panel (see the theory below);
				// otherwise its Time must match the local clock within 5 s.
				var reply = panel.Login(3002, "0000000000000000000C3002");

				Assert.NotNull(reply);
				Assert.True(Math.Abs((reply.Value.Time.ToDateTime() - DateTime.Now).TotalSeconds) < 5);
				Assert.NotNull(_f.EvMan.Next("18003002ZZWE"));
				lock (_f.Db)
				{
					// The device row is found through the ObjectID of object 3002, so the login
					// must have stored the hardware version under that object.
					var objectId = _f.Db["Object"].Where("ObjectNumber", "3002").First()["ObjectID"];
					Assert.Equal(65541, _f.Db["ObjectDevice"].Where("ObjectID", objectId).First()["DeviceHWVersion"]);
				}
			}
		}

		[Fact]
		public void PanelEvent_IsAcknowledgedAndForwarded()
		{
			using (var panel = new TestPanel(_f.Port))
			{
				// Account 2101 is used by no other test. The event must be acknowledged with its
				// own number, 41, and also forwarded to the event manager.
				panel.Login(2101, "0000000000000000000D2101");
				panel.Send(new PANEL_EVENT(41, 0, 0x1130, 1, 3, cml_time.FromDateTime(DateTime.Now)).ToByteArray());

				Assert.Equal(41u, EVACK.FromByteArray(panel.Next(CMLEventTag.EVACK), false).EventNum);
				Assert.NotNull(_f.EvMan.Next("5015 18002101113000100"));
			}
		}

		[Fact]
		public void Ping_IsAnsweredWithEvackPing()
		{
			using (var panel = new TestPanel(_f.Port))
			{
				panel.Login(2102, "0000000000000000000D2102");
				panel.Send(new PING(77).ToByteArray());

				var evack = EVACK.FromByteArray(panel.Next(CMLEventTag.EVACK), false);
				Assert.Equal(77u, evack.EventNum);
				Assert.Equal(CMLEventTag.PING, evack.EventTag);
			}
		}

		[Fact]
		public void UndecodableFrame_GetsEvnackNamingTheTag()
		{
			using (var panel = new TestPanel(_f.Port))
			{
				panel.Login(2103, "0000000000000000000D2103");
				// An END-terminated frame with a tag the service cannot decode. The EVNACK must
				// carry the frame's event number and that tag.
				panel.Send(new byte[] { 0x46, 0x06, 0x01, 0x01, 0x2A, 0x7E, 0x01, 0x00, 0xFD });

				var evnack = EVNACK.FromByteArray(panel.Next(CMLEventTag.EVNACK), false);
				Assert.Equal(0x2Au, evnack.EventNum);
				Assert.Equal(0x7E, evnack.UnknownTag);
			}
		}

		[Fact]
		public void QueuedArmCommand_ReachesThePanel_AndItsEvackIsStoredAndReported()
		{
			const string idc = "0000000000000000000D2104";
			using (var panel = new TestPanel(_f.Port))
			{
				panel.Login(2104, idc);
				// Tag 60 with type 255 queues an arm/disarm command for this IDC; the expected
				// frame below shows which command object the service builds from the param text.
				var record = Queue(idc, 60, 255, "partNumber=2;arm=1");
				// The PING is an incoming message from this panel, after which the queued command
				// is expected on the same connection.
				panel.Send(new PING(1).ToByteArray());

				var command = panel.Next(CMLEventTag.COMMAND);
				var expected = new CMLCmd_SC_ARM_DISARM((uint)record, 1, 2).ToByteArray();
				// Next returns frames without END, so the expected bytes drop their last one.
				Assert.Equal(expected.Take(expected.Length - 1), command);
				// Polls up to 3 s for the row to reach Sent before the panel answers.
				for (var i = 0; i < 30 && DBWorker.CMLCommandInfo(record).QueueState != QueueStateEnum.Sent; i++)
					System.Threading.Thread.Sleep(100);
				Assert.Equal(QueueStateEnum.Sent, DBWorker.CMLCommandInfo(record).QueueState);
				panel.Send(Answer((uint)record, CMLCommand.SC_ARM_DISARM, 0));

				Assert.NotNull(_f.EvMan.Next("18002104ZZUH"));
				// the event goes out before the service stores the answer
				for (var i = 0; i < 30 && DBWorker.CMLCommandInfo(record).QueueState != QueueStateEnum.Received; i++)
					System.Threading.Thread.Sleep(100);
				var stored = DBWorker.CMLCommandInfo(record);
				Assert.Equal(QueueStateEnum.Received, stored.QueueState);
				// The stored CommandResult is the result byte the panel sent, 0.
				Assert.Equal(0, stored.CommandResult);
			}
		}

		[Fact]
		public void SilentPanel_IsDropped_AndZZWFFollowsTheDisconnectFilter()
		{
			// Shortens the disconnect filter on the shared service; finally sets it to 120 so
			// later tests do not run with 2.
			_f.DisconnectFilter = 2;
			try
			{
				using (var panel = new TestPanel(_f.Port))
				{
					panel.Login(2105, "0000000000000000000D2105");
					// Device needs the registered connection, so it runs after Login. A 2 s ping
					// period lets the silent panel be dropped within the 15 s wait.
					_f.Device(2105).PingPeriodInSec = 2;

					Assert.True(panel.WaitClosed(15));
				}
				// ZZWF is reported only after the disconnect filter, so this waits up to 15 s.
				Assert.NotNull(_f.EvMan.Next("18002105ZZWF", 15));
			}
			finally
			{
				_f.DisconnectFilter = 120;
			}
		}

		[Theory]
		[InlineData(1002u, "0000000000000000000B2002", "ZZWH")]
		[InlineData(1003u, "0000000000000000000A1001", "ZZWI")]
		public void Login_TransmitterOfAnotherObject_IsRejected(uint account, string idc, string code)
		{
			using (var panel = new TestPanel(_f.Port))
			{
				// A rejected transmitter gets no reply, and the service must close the socket
				// within 5 s. The reported line holds the code, then 00 and the four-digit
				// account.
				Assert.Null(panel.Login(account, idc));
				Assert.True(panel.WaitClosed(5));
				Assert.NotNull(_f.EvMan.Next(code + "00" + account.ToString("0000")));
			}
		}

		[Fact]
		public void Login_UnknownObject_IsAcceptedWithZZWG()
		{
			using (var panel = new TestPanel(_f.Port))
			{
				Assert.NotNull(panel.Login(2106, "0000000000000000000D2106"));
				// The unknown object 2106 is still accepted. The line names 9000, the
				// InternalNumber the fixture gave the source, followed by the account.
				Assert.NotNull(_f.EvMan.Next("18009000ZZWG002106"));
			}
		}

		[Fact]
		public void Login_ObjectWithoutTransmitter_BindsThePanelsTransmitter()
		{
			using (var panel = new TestPanel(_f.Port))
			{
				// Object 3001 was inserted without a TransmitterID, so the login binds this IDC to
				// it.
				Assert.NotNull(panel.Login(3001, "0000000000000000000E3001"));
				lock (_f.Db)
					Assert.Equal("0000000000000000000E3001", _f.Db["Object"].Where("ObjectNumber", "3001").First()["TransmitterID"]);
			}
		}

		[Fact]
		public void SecondConnectionOfATransmitter_ClosesTheFirst_WithoutNewZZWE()
		{
			const string idc = "0000000000000000000D2107";
			using (var first = new TestPanel(_f.Port))
			using (var second = new TestPanel(_f.Port))
			{
				first.Login(2107, idc);
				Assert.NotNull(_f.EvMan.Next("18002107ZZWE"));
				second.Login(2107, idc);

				// The second login must close the first connection; events then flow over the
				// second one.
				Assert.True(first.WaitClosed(5));
				second.Send(new PANEL_EVENT(5, 0, 0x3401, 1, 1, cml_time.FromDateTime(DateTime.Now)).ToByteArray());
				Assert.NotNull(_f.EvMan.Next("5015 18002107340100100"));
				// Seen holds every line received so far, so Single proves the second login added
				// no ZZWE.
				Assert.Single(_f.EvMan.Seen, f => f.Contains("18002107ZZWE"));
			}
		}

		[Theory]
		[InlineData(2108u, 60, "partNumber=2;arm=1", 4, "ZZUJ002000")]
		[InlineData(2110u, 67, "partNumber=1;arm=0;code=1234", 4, "ZZUK001000")]
		[InlineData(2111u, 67, "partNumber=1;arm=0;code=1234", 5, "ZZUK001000")]
		[InlineData(2112u, 67, "partNumber=1;arm=1;code=1234", 3, "ZZUJ001000")]
		[InlineData(2113u, 60, "partNumber=2;arm=1;", 4, "ZZUJ002000")]
		public void ArmResult_DecidesTheReportedEvent(uint account, int tag, string param, byte result, string code)
		{
			// The IDC is built from the account, so each case has its own device and its own queue
			// rows.
			var idc = "0000000000000000000D" + account;
			using (var panel = new TestPanel(_f.Port))
			{
				panel.Login(account, idc);
				// Tag 60 or 67 selects the command. Case 2113's param ends in a semicolon and must
				// still give the same event as 2108.
				var record = Queue(idc, tag, 255, param);
				panel.Send(new PING(1).ToByteArray());
				Assert.NotNull(panel.Next(CMLEventTag.COMMAND));
				// The result byte alone decides which code is reported: 2110 and 2111 differ only
				// in it and both expect ZZUK.
				panel.Send(Answer((uint)record, (CMLCommand)tag, result));

				Assert.NotNull(_f.EvMan.Next("1800" + account + code));
				for (var i = 0; i < 30 && DBWorker.CMLCommandInfo(record).QueueState != QueueStateEnum.Received; i++)
					System.Threading.Thread.Sleep(100);
				// The result is stored as sent, whichever event was reported.
				Assert.Equal(result, DBWorker.CMLCommandInfo(record).CommandResult);
			}
		}

		[Fact]
		public void SourceOnAMissingAddress_ListensOnAllInterfaces()
		{
			using (var panel = new TestPanel(_f.FallbackPort))
				Assert.NotNull(panel.Login(2114, "0000000000000000000D2114"));
		}

		[Fact]
		public void OutputCommandResult_IsStoredAsThePanelSentIt()
		{
			const string idc = "0000000000000000000D2109";
			using (var panel = new TestPanel(_f.Port))
			{
				panel.Login(2109, idc);
				// Tag 71 queues the output command that Answer names as ACT_ON_OC. A result of 1
				// must be stored unchanged.
				var record = Queue(idc, 71, 255, "relayNumber=1;actionType=1;pulseInterval=0");
				panel.Send(new PING(1).ToByteArray());
				Assert.NotNull(panel.Next(CMLEventTag.COMMAND));
				panel.Send(Answer((uint)record, CMLCommand.ACT_ON_OC, 1));

				for (var i = 0; i < 30 && DBWorker.CMLCommandInfo(record).QueueState != QueueStateEnum.Received; i++)
					System.Threading.Thread.Sleep(100);
				Assert.Equal(1, DBWorker.CMLCommandInfo(record).CommandResult);
			}
		}
	}
}
