/*
 * Starts the Multi service once per test class through its OnStart. Before that, the LLR8000 TCP
 * source's row in A28StandIn's database is rewritten to listen on a free port, and the ini is
 * pointed at a TestEvMan so the service reports there. Tests then poll the frames TestEvMan has
 * seen, write records to the TCP source, or reach into the service's private fields by reflection
 * to find a source and speed up its reconnect timer. Every read or change of Db happens under lock
 * (Db).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.EventSources;
using QuariRo.Common.EvMan;
using QuariRo.Common.Logging;
using QuariRo.Multi.WindowsService;
using QuariRo.Stubs.SqlServer;
using QuariRo.Tests.Cml;
using Xunit;

namespace QuariRo.Tests.Multi
{
	/// <summary>
	/// The Multi service started as `-console` starts it (OnStart): its Common sources come from the
	/// A28 stand-in (LLR8000 over TCP on a free port, and the RS-232 source on /dev/ttyUSB9, which
	/// does not exist here), its event manager from the ini.
	/// </summary>
	public sealed class MultiServiceFixture : IDisposable
	{
		public readonly TestEvMan EvMan = new TestEvMan();
		public readonly MultiService Service = new MultiService();
		public readonly Database Db;
		public readonly int Port;

		public MultiServiceFixture()
		{
			Db = A28StandIn.Start().Database;
			Port = A28StandIn.FreePort();
			lock (Db)
				Db["EventSource"].Where("Name", "LLR8000 over TCP").First()["Params"] =
					"InternalNumber=9002;CommChannelNum=1;ObjNumShift=0;ChannelType=4;Transport=TCP;TcpHost=0.0.0.0;TcpPort=" + Port + ";Protocol=LLR8000";
			// Points the service at TestEvMan's listening port; like the row rewrite, it must
			// precede OnStart.
			AndromedaIniFile.Instance.GetIniFile().IniWriteValue("EvMan", "Port", EvMan.Port.ToString());
			// Run calls the protected OnStart by name, so a failure inside it surfaces as
			// TargetInvocationException (see Start_WithoutTheDatabase_Fails).
			A28StandIn.Run(Service, "OnStart");
		}

		/// <summary>
		/// The service's source of that internal number.
		/// </summary>
		public CommonEventSource Source(uint internalNumber)
		{
			// Reads the service's private EventSources list and each source's private Config by
			// reflection. First throws InvalidOperationException if no source has that internal
			// number.
			var sources = (IEnumerable<IDisposable>)typeof(MultiService).GetField("EventSources", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Service);
			var config = typeof(CommonEventSource).GetProperty("Config", BindingFlags.Instance | BindingFlags.NonPublic);
			return sources.OfType<CommonEventSource>().First(s => ((CommonEventSourceConfig)config.GetValue(s)).InternalNumber == internalNumber);
		}

		public void Dispose()
		{
			// EvMan stays listening (see LLR8000ParserTests.Dispose)
			A28StandIn.Run(Service, "OnStop");
		}
	}

	public class MultiServiceTests : IClassFixture<MultiServiceFixture>
	{
		private readonly MultiServiceFixture _f;

		public MultiServiceTests(MultiServiceFixture fixture)
		{
			_f = fixture;
		}

		[Fact]
		public void Start_ReportsTcpSourceStarted_AndComSourceWithoutPortStopped()
		{
			// Frames may arrive late, so each check polls Seen. It waits up to 15 s for source
			// 9002 to report started, then 5 s more for the RS-232 source 9003, whose port is
			// absent, to report stopped.
			Assert.True(SpinWait.SpinUntil(() => _f.EvMan.Seen.Any(f => f.StartsWith("5001 18009002EventSourceStarted000000")), 15000));
			Assert.True(SpinWait.SpinUntil(() => _f.EvMan.Seen.Any(f => f.StartsWith("5001 18009003EventSourceStoped000000")), 5000));
		}

		[Fact]
		public void Start_WithoutTheDatabase_Fails()
		{
			var ini = AndromedaIniFile.Instance.GetIniFile();
			var db = AndromedaIniFile.Instance.GetDBConnectionString();
			var service = new MultiService();
			// Points the connection string at a free local port where nothing listens, with a 1 s
			// connect timeout, so OnStart fails quickly.
			ini.IniWriteValue("DB", "ConnectionString", "Data Source=127.0.0.1," + A28StandIn.FreePort() + ";Connect Timeout=1;Initial Catalog=A28;User ID=sa;Password=a28");
			try
			{
				// OnStart's exception arrives wrapped by the reflective call in Run.
				Assert.Throws<TargetInvocationException>(() => A28StandIn.Run(service, "OnStart"));
			}
			finally
			{
				// Restores the shared ini's connection string and stops the half-started service,
				// even when the assert fails.
				ini.IniWriteValue("DB", "ConnectionString", db);
				A28StandIn.Run(service, "OnStop");
			}
		}

		[Fact]
		public void TcpSourceWhosePortIsTaken_ReportsStopped()
		{
			// the service's own source already listens on the row's port
			var logger = new AndromedaLogger("MultiServiceTests");
			var sender = new EvManSender("127.0.0.1", _f.EvMan.Port, logger, 200, 100);
			try
			{
				// A second CommonEventSource built from the same 9002 config tries the port the
				// fixture's source already holds. It must report stopped through its own sender to
				// TestEvMan.
				using (new CommonEventSource(EventSourceDBWorker.GetCommonEventSourceConfigs().First(c => c.InternalNumber == 9002), sender, logger))
					Assert.NotNull(_f.EvMan.Next("5001 18009002EventSourceStoped000000"));
			}
			finally
			{
				// Stopping the sender in finally ends its link to TestEvMan even if Next returned
				// null.
				sender.Stop();
			}
		}

		[Fact]
		public void LLR8000RecordsOverTcp_ReachEvManThroughTheCodeTable()
		{
			using (var receiver = new TcpClient("127.0.0.1", _f.Port))
			{
				// Three records go out in one write, so the source must split them itself. Each of
				// the three Next calls expects one event.
				var records = Encoding.ASCII.GetBytes("0012001055000000000000000000" + "0012019055000000000000000000" + "0013055000000000000000000000");
				receiver.GetStream().Write(records, 0, records.Length);

				// The 15 s wait covers the first record; the later ones use Next's default wait.
				Assert.NotNull(_f.EvMan.Next("5014 18000012E130000001", 15));
				Assert.NotNull(_f.EvMan.Next("5014 18000012R130000003"));
				Assert.NotNull(_f.EvMan.Next("5014 18000013R305000000"));
			}
		}

		[Fact]
		public void SourceWhoseRowIsGone_IsDroppedOnRetry()
		{
			var source = _f.Source(9003);
			var timer = typeof(CommonEventSource).GetField("ReconnectTimer", BindingFlags.Instance | BindingFlags.NonPublic);
			Row row;
			lock (_f.Db)
			{
				// Removing the RS-232 row under the lock means that source's next retry finds no
				// config.
				row = _f.Db["EventSource"].Where("Name", "LLR8000 over RS-232").First();
				_f.Db["EventSource"].Delete(row);
			}
			try
			{
				// the source retries every 30 s; the next retry is brought forward
				((System.Timers.Timer)timer.GetValue(source)).Interval = 200;
				// Polls at most 50 × 100 ms = 5 s for the source to clear its ReconnectTimer
				// field, which the assert below requires once the retry finds the row gone.
				for (var i = 0; i < 50 && timer.GetValue(source) != null; i++)
					Thread.Sleep(100);

				Assert.Null(timer.GetValue(source));
			}
			finally
			{
				// Puts the row back with its old values so later tests still find the RS-232
				// source's row.
				lock (_f.Db)
					_f.Db["EventSource"].Rows.Add(row.Values);
			}
		}
	}
}
