/*
 * Runs the Neman service against a TestEvMan, with its source on a free port and a 3 s reconnect
 * filter. Fake devices connect over TCP and send CRLF-ended frames carrying a server id, a device
 * number and a LOG1 body. Expected event manager frames follow Next's order: a connection event on
 * a device's first frame, then the event its LOG1 code maps to, and a gone event once the device
 * stays away past the filter. The last tests use NemanServer and EvManMessenger on their own, the
 * messenger against a silent TestEvMan that answers only when told to.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.EvMan;
using QuariRo.Common.Logging;
using QuariRo.Neman.Network;
using QuariRo.Neman.WindowsService;
using QuariRo.Stubs.SqlServer;
using QuariRo.Tests.Cml;
using Xunit;

namespace QuariRo.Tests.Neman
{
	/// <summary>
	/// The Neman service started as `-console` starts it (OnStart): its Neman source comes from the
	/// A28 stand-in (ServerId 1, a free port, reconnect filter 3 s), its event manager from the ini.
	/// </summary>
	public sealed class NemanServiceFixture : IDisposable
	{
		/// <summary>
		/// Seconds a device may stay away before it is reported gone. The same value goes into the
		/// source's Params, so tests and service agree.
		/// </summary>
		public const int ReconnectFilter = 3;
		public readonly TestEvMan EvMan = new TestEvMan();
		public readonly NemanEventSourceWindowsService Service = new NemanEventSourceWindowsService();
		public readonly int Port;

		public NemanServiceFixture()
		{
			var db = A28StandIn.Start().Database;
			Port = A28StandIn.FreePort();
			// Only frames carrying ServerId 0000001 are accepted. The rewrite precedes OnStart so
			// that the started source uses this port and filter.
			lock (db)
				db["EventSource"].Where("Name", "Neman devices").First()["Params"] =
					"InternalNumber=9001;CommChannelNum=1;ObjNumShift=0;Host=0.0.0.0;Port=" + Port + ";ChannelType=5;ServerId=0000001;ReconnectFilterInterval=" + ReconnectFilter;
			AndromedaIniFile.Instance.GetIniFile().IniWriteValue("EvMan", "Port", EvMan.Port.ToString());
			A28StandIn.Run(Service, "OnStart");
			// data is dropped until the service is connected to the event manager
			Thread.Sleep(1500);
		}

		/// <summary>
		/// A device: connects and sends one frame.
		/// </summary>
		public TcpClient Device(string frame)
		{
			var device = new TcpClient("127.0.0.1", Port);
			// The pause gives the server time to accept the connection before the first frame is
			// written.
			Thread.Sleep(300);
			Send(device, frame);
			return device;
		}

		public static void Send(TcpClient device, string frame)
		{
			// Each frame ends with CRLF.
			var bytes = Encoding.ASCII.GetBytes(frame + "\r\n");
			device.GetStream().Write(bytes, 0, bytes.Length);
		}

		public void Dispose()
		{
			// EvMan stays listening (see LLR8000ParserTests.Dispose)
			A28StandIn.Run(Service, "OnStop");
		}
	}

	public class NemanServiceTests : IClassFixture<NemanServiceFixture>
	{
		private readonly NemanServiceFixture _f;

		public NemanServiceTests(NemanServiceFixture fixture)
		{
			_f = fixture;
		}

		[Fact]
		public void Log1Frame_ReachesEvManAsContactId_AfterZZWEOnTheFirstFrame()
		{
			// The device number 0002201 appears as 2201 in the expected frames. The connection
			// event is expected before the LOG1 event.
			using (_f.Device("$$$#0000001#0002201#LOG1(5)(23)(1)(2)"))
			{
				Assert.NotNull(_f.EvMan.Next("5001 18002201ZZWE000000"));
				Assert.NotNull(_f.EvMan.Next("5015 18002201E130002001"));
			}
		}

		[Fact]
		public void FrameForAnotherServerId_GetsZZUG_AndTheConnectionIsClosed()
		{
			// Server id 0000002 does not match the service's, so the device is refused.
			using (var device = _f.Device("$$$#0000002#0002202#LOG1(5)(23)(1)(2)"))
			{
				Assert.NotNull(_f.EvMan.Next("5001 18002202ZZUG000000"));
				device.ReceiveTimeout = 5000;
				// Read returning 0 means the server closed the connection. ReceiveTimeout makes a
				// connection left open fail after 5 s instead of hanging.
				Assert.Equal(0, device.GetStream().Read(new byte[1], 0, 1));
				Assert.DoesNotContain(_f.EvMan.Seen, f => f.Contains("18002202ZZWE") || f.Contains("18002202E130"));
			}
		}

		[Fact]
		public void DeviceGone_GetsZZWF_OnceTheReconnectFilterHasPassed()
		{
			// The device leaves when the using disposes its client; the stopwatch starts only
			// after that.
			using (_f.Device("$$$#0000001#0002203#LOG1(5)(6)(0)(1)"))
				Assert.NotNull(_f.EvMan.Next("18002203ZZWE"));
			var gone = Stopwatch.StartNew();

			Assert.NotNull(_f.EvMan.Next("5001 18002203ZZWF000000", 15));
			// The gone event must not come before the filter's 3 s have passed since the
			// disconnect.
			Assert.True(gone.Elapsed.TotalSeconds >= NemanServiceFixture.ReconnectFilter);
		}

		[Fact]
		public void DeviceBackWithinTheReconnectFilter_GetsNoSecondZZWE_AndNoZZWF_UntilItLeaves()
		{
			using (_f.Device("$$$#0000001#0002205#LOG1(5)(23)(1)(2)"))
				Assert.NotNull(_f.EvMan.Next("5015 18002205E130002001"));
			// 1 s is inside the 3 s filter, so the second connection counts as the same stay.
			Thread.Sleep(1000);
			using (_f.Device("$$$#0000001#0002205#LOG1(5)(24)(1)(2)"))
			{
				Assert.NotNull(_f.EvMan.Next("5015 18002205R130002001"));
				// While the device stays connected, no gone event may come within filter + 6 = 9
				// s. Across both connections there is exactly one connection event.
				Assert.Null(_f.EvMan.Next("18002205ZZWF", NemanServiceFixture.ReconnectFilter + 6));
				Assert.Single(_f.EvMan.Seen, f => f.Contains("18002205ZZWE"));
			}
			Assert.NotNull(_f.EvMan.Next("5001 18002205ZZWF000000", 15));
		}

		[Fact]
		public void SourceOnAHostNoLongerLocal_ListensOnAllInterfacesInstead()
		{
			var db = A28StandIn.Start().Database;
			var port = A28StandIn.FreePort();
			var service = new NemanEventSourceWindowsService();
			Row row;
			object saved;
			lock (db)
			{
				row = db["EventSource"].Where("Name", "Neman devices").First();
				saved = row["Params"];
				row["Params"] = "InternalNumber=9001;CommChannelNum=1;ObjNumShift=0;Host=192.0.2.1;Port=" + port + ";ChannelType=5;ServerId=0000001;ReconnectFilterInterval=3";
			}
			try
			{
				A28StandIn.Run(service, "OnStart");
				using (new TcpClient("127.0.0.1", port)) { }
			}
			finally
			{
				lock (db)
					row["Params"] = saved;
				A28StandIn.Run(service, "OnStop");
			}
		}

		[Fact]
		public void CloseConnection_AfterAnotherDeviceLeft_ClosesTheLiveOne()
		{
			var port = A28StandIn.FreePort();
			var server = new NemanServer("127.0.0.1", port, 1, 0);
			server.Start();
			try
			{
				// A first device connects and leaves at once, so the server has a closed
				// connection behind it. CloseConnection must still find the live device by its
				// endpoint.
				new TcpClient("127.0.0.1", port).Close();
				Thread.Sleep(300);
				using (var device = new TcpClient("127.0.0.1", port))
				{
					Thread.Sleep(300);
					// The server sees the device at the client's local endpoint.
					server.CloseConnection((IPEndPoint)device.Client.LocalEndPoint);
					device.ReceiveTimeout = 5000;
					Assert.Equal(0, device.GetStream().Read(new byte[1], 0, 1));
				}
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void UnknownLog1Code_SendsNoEvent_ButTheDeviceStillCountsAsConnected()
		{
			// Code 37 has no Contact ID mapping (see Log1Tests), so only the connection event is
			// sent.
			using (var device = _f.Device("$$$#0000001#0002204#LOG1(5)(37)(1)(2)"))
			{
				Assert.NotNull(_f.EvMan.Next("5001 18002204ZZWE000000"));
				Thread.Sleep(300);
				// A second frame on the same connection, with code 7, must still produce its
				// event, showing the device stayed connected.
				NemanServiceFixture.Send(device, "$$$#0000001#0002204#LOG1(6)(7)(1)(0)");

				// Next("18002204") returns the next frame for this device. It must be the E401
				// event, not a second connection event.
				Assert.StartsWith("5015 18002204E401000001", _f.EvMan.Next("18002204"));
			}
		}

		/// <summary>
		/// The service's EvManMessenger (QuariRo.Common) on its own, against an event manager that answers when
		/// the test says: resend every 1 s, reconnect after 5 s.
		/// </summary>
		private static EvManMessenger Messenger(string host, int port, int reconnect = 5000)
		{
			// reconnect is the reconnect delay in ms; 1000 is the resend interval.
			return new EvManMessenger(host, port, new AndromedaLogger("EvManMessengerTests"), reconnect, 1000);
		}

		[Fact]
		public void EvManMessenger_AnswerToARepeatedFrame_RemovesNoOtherEvent()
		{
			var evMan = new TestEvMan { Silent = true };
			var messenger = Messenger("127.0.0.1", evMan.Port);
			messenger.AddEvent("E130", 2206, DateTime.Now);
			messenger.Start();
			// With the event manager silent, E130 is sent twice, the second time as a resend.
			Assert.NotNull(evMan.Next("18002206E130"));
			Assert.NotNull(evMan.Next("18002206E130"));
			// 0x06 (ACK) answers one of the two E130 copies. The second ACK, sent once R130 is
			// queued, must not take R130 off the queue, so R130 is still expected.
			evMan.Reply(0x06);
			Thread.Sleep(200);
			messenger.AddEvent("R130", 2206, DateTime.Now);
			evMan.Reply(0x06);

			Assert.NotNull(evMan.Next("18002206R130", 5));
			messenger.Stop();
		}

		[Fact]
		public void EvManMessenger_Nak_ResendsOverANewConnection_ThatStaysUp()
		{
			var evMan = new TestEvMan { Silent = true };
			var messenger = Messenger("127.0.0.1", evMan.Port);
			messenger.AddEvent("E130", 2207, DateTime.Now);
			messenger.Start();
			Assert.NotNull(evMan.Next("18002207E130"));
			// 0x15 (NAK) makes the messenger send again, expected within 3 s, and half a second
			// later it must still count as connected.
			evMan.Reply(0x15);

			Assert.NotNull(evMan.Next("18002207E130", 3));
			Thread.Sleep(500);
			Assert.True(messenger.Connected);
			messenger.Stop();
		}

		[Fact]
		public void EvManMessenger_HostThatDoesNotResolve_IsTriedAgainOnTheTimer()
		{
			var failures = 0;
			// A .invalid name never resolves. With a 100 ms reconnect delay, the 1 s wait leaves
			// room for several tries.
			var messenger = Messenger("nonexistent.invalid", 7000, 100);
			messenger.OnEvManNetworkConnectionFail += e => Interlocked.Increment(ref failures);
			messenger.Stop(true);
			Thread.Sleep(1000);
			messenger.Stop();

			// More than one failure shows the timer kept retrying after the first failed lookup.
			Assert.True(failures > 1);
		}
	}
}
