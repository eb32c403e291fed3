/*
 * Tests two things about event-source configs. First, the port-conflict check
 * `BaseEventSourceConfig.TestConflictedConfigurations`, run over a table of config pairs. Second,
 * a database round trip for each config type: the config is written with
 * `EventSourceDBWorker.ModifyEventSourceConfig`, read back with that type's reader, and then
 * deleted. The table rows use the `Cml` and `Common` helpers, and every round-trip test goes
 * through `RoundTrip`.
 */
using System.Collections.Generic;
using System.Linq;
using QuariRo.Common.DB;
using QuariRo.Common.EventSources;
using QuariRo.Common.EventSources.Configurations.TransportProtocol;
using Xunit;

namespace QuariRo.Tests.ConfigTool
{
	/// <summary>
	/// QuariRo.Common.EventSources's conflict check, and each config type stored (ToString into Params) and read back
	/// (CreateFromDB, or the LINQ row for a universal source) through the A28 stand-in.
	/// </summary>
	public class EventSourceConfigTests
	{
		/// <summary>
		/// Sets `CmlEventSourceType` on the config. The default id 1 differs from the id 10 that
		/// most tested configs use, so the check treats the two as different sources.
		/// </summary>
		private static CmlEventSourceConfig Cml(string name, string host, int port, bool enabled = true, int id = 1)
		{
			return new CmlEventSourceConfig(EventSourceType.CmlEventSourceType) { EventSourceId = id, Name = name, Host = host, Port = port, Enabled = enabled };
		}

		/// <summary>
		/// Every result has id 2 and the name LLR, so an expected report reads "LLR (host:port)".
		/// Only the transport decides whether the source has a TCP endpoint.
		/// </summary>
		private static CommonEventSourceConfig Common(BaseTransportProtocolConfiguration transport)
		{
			return new CommonEventSourceConfig { EventSourceId = 2, Name = "LLR", TransportProtocol = transport, Enabled = true };
		}

		/// <summary>
		/// Each row holds the config under test, one existing config, and the expected report text,
		/// or null when no conflict is expected. "\n" is replaced by `Environment.NewLine` before
		/// comparing.
		/// </summary>
		public static IEnumerable<object[]> Conflicts()
		{
			var tested = Cml("tested", "0.0.0.0", 7700, id: 10);
			yield return new object[] { tested, Cml("same port", "0.0.0.0", 7700), "\nsame port (0.0.0.0:7700)" };
			yield return new object[] { Cml("tested", "192.0.2.2", 7700, id: 10), Cml("any host", "0.0.0.0", 7700), "\nany host (0.0.0.0:7700)" };
			yield return new object[] { tested, Common(new TcpIpTransportProtocolConfiguration { Host = "0.0.0.0", Port = 7700 }), "\nLLR (0.0.0.0:7700)" };
			yield return new object[] { Common(new TcpIpTransportProtocolConfiguration { Host = "0.0.0.0", Port = 7700 }), Cml("cml", "0.0.0.0", 7700), "\ncml (0.0.0.0:7700)" };
			// The same host on port 7701 against port 7700 is free.
			yield return new object[] { tested, Cml("other port", "0.0.0.0", 7701), null };
			// Two different specific hosts may share a port.
			yield return new object[] { Cml("tested", "192.0.2.2", 7700, id: 10), Cml("other host", "192.0.2.3", 7700), null };
			yield return new object[] { Cml("tested", "192.0.2.2", 7700, id: 10), Common(new TcpIpTransportProtocolConfiguration { Host = "192.0.2.3", Port = 7700 }), null };
			// A disabled source on either side never conflicts.
			yield return new object[] { tested, Cml("disabled", "0.0.0.0", 7700, enabled: false), null };
			yield return new object[] { Cml("tested", "0.0.0.0", 7700, enabled: false, id: 10), Cml("enabled", "0.0.0.0", 7700), null };
			// An existing config with the tested config's own id 10 is skipped.
			yield return new object[] { tested, Cml("itself", "0.0.0.0", 7700, id: 10), null };
			// An RS232 transport has no host or port, so it conflicts with nothing.
			yield return new object[] { Common(new Rs232TransportProtocolConfiguration { PortNumber = "/dev/ttyS0", BaudRate = 19200 }), Cml("cml", "0.0.0.0", 7700), null };
			yield return new object[] { tested, new BarrierEventSourceConfig("0.0.0.0", 7700, 9001, 1, 0, 0, true, "barrier on COM", "", 60, 15, 0, 1, 1, 9600), null };
			yield return new object[] { tested, new BarrierEventSourceConfig("0.0.0.0", 7700, 9001, 1, 0, 0, true, "barrier on TCP", "", 60, 15, 0, 0, 1, 9600), "\nbarrier on TCP (0.0.0.0:7700)" };
		}

		[Theory]
		[MemberData(nameof(Conflicts))]
		public void TestConflictedConfigurations_FindsSourcesListeningOnTheSamePort(BaseEventSourceConfig tested, BaseEventSourceConfig existing, string conflict)
		{
			string found;

			// Returns true when no conflict is found, and fills `found` with one line per
			// conflicting source.
			var free = BaseEventSourceConfig.TestConflictedConfigurations(tested, new[] { existing }, out found);

			// The result and the text must agree: free exactly when the expected text is null.
			Assert.Equal(conflict == null, free);
			Assert.Equal(conflict?.Replace("\n", System.Environment.NewLine), found);
		}

		/// <summary>
		/// xUnit creates a new instance for every test, so `A28StandIn.Start` runs before each one.
		/// Only the round-trip tests touch the database.
		/// </summary>
		public EventSourceConfigTests()
		{
			A28StandIn.Start();
		}

		[Fact]
		public void CmlConfig_RoundTripsThroughTheDatabase()
		{
			// The type is set explicitly because `RoundTrip` passes `config.EventSourceType` to
			// both the insert and the delete. By the expected text, 5000 reads back as
			// `ObjectNumberShift`, the trailing 1 as `CryptoMethod` and true as `Enabled`.
			var stored = RoundTrip(new CmlEventSourceConfig("192.0.2.2", 7710, 4242, 7, 5000, true, "CML round trip", "desc", 1) { EventSourceType = EventSourceType.CmlEventSourceType, PingInterval = 45, ChannelType = ChannelType.Ethernet },
				EventSourceDBWorker.GetCMLEventSourceConfigs);

			// Joining every field into one string makes a single failure show all the fields that
			// changed.
			Assert.Equal("192.0.2.2:7710 4242 7 5000 1 45 Ethernet desc True",
				$"{stored.Host}:{stored.Port} {stored.InternalNumber} {stored.ChannelNum} {stored.ObjectNumberShift} {stored.CryptoMethod} {stored.PingInterval} {stored.ChannelType} {stored.Description} {stored.Enabled}");
		}

		[Fact]
		public void NemanConfig_RoundTripsThroughTheDatabase()
		{
			// Per the expected text, 42 and 30 read back as `ServerId` and
			// `ReconnectFilterInterval`, and false as `Enabled`.
			var stored = RoundTrip(new NemanEventSourceConfig("0.0.0.0", 7711, 4243, 8, 1000, false, "Neman round trip", "desc", 42, 30) { EventSourceType = EventSourceType.NemanEventSourceType },
				EventSourceDBWorker.GetNemanEventSourceConfigs);

			Assert.Equal("0.0.0.0:7711 4243 8 1000 42 30 False",
				$"{stored.Host}:{stored.Port} {stored.InternalNumber} {stored.ChannelNum} {stored.ObjectNumberShift} {stored.ServerId} {stored.ReconnectFilterInterval} {stored.Enabled}");
		}

		[Fact]
		public void BarrierConfig_RoundTripsThroughTheDatabase()
		{
			var stored = RoundTrip(new BarrierEventSourceConfig("0.0.0.0", 7712, 4244, 9, 2000, 7000, true, "Barrier round trip", "desc", 90, 20, 1, 0, 3, 57600) { EventSourceType = EventSourceType.BarrierEventSourceType },
				EventSourceDBWorker.GetBarrierEventSourceConfigs);

			Assert.Equal("0.0.0.0:7712 4244 9 2000 7000 90 20 1 0 3 57600",
				$"{stored.Host}:{stored.Port} {stored.InternalNumber} {stored.ChannelNum} {stored.ObjectNumber2000Shift} {stored.ObjectNumber2007Shift} {stored.EventFilteredTime} {stored.ControlTime} {stored.Logging} {stored.UseComPort} {stored.ComNumber} {stored.ComBaudRate}");
		}

		[Fact]
		public void CommonConfig_RoundTripsTcpAndComTransportsThroughTheDatabase()
		{
			// `EventSourceProtocol` is never set here, yet the expected text has `ProtocolName`
			// LLR8000 after reading back.
			var tcp = RoundTrip(new CommonEventSourceConfig { Name = "LLR over TCP round trip", InternalNumber = 4245, ChannelNum = 10, ObjectNumberShift = 3000, ChannelType = ChannelType.GPRS, TransportProtocol = new TcpIpTransportProtocolConfiguration { Host = "0.0.0.0", Port = 7713 } },
				EventSourceDBWorker.GetCommonEventSourceConfigs);
			// The COM case sets only the transport, so only `PortNumber` and `BaudRate` are
			// checked.
			var com = RoundTrip(new CommonEventSourceConfig { Name = "LLR over COM round trip", TransportProtocol = new Rs232TransportProtocolConfiguration { PortNumber = "/dev/ttyS1", BaudRate = 38400 } },
				EventSourceDBWorker.GetCommonEventSourceConfigs);

			var tcpTransport = Assert.IsType<TcpIpTransportProtocolConfiguration>(tcp.TransportProtocol);
			Assert.Equal("4245 10 3000 GPRS 0.0.0.0:7713 LLR8000", $"{tcp.InternalNumber} {tcp.ChannelNum} {tcp.ObjectNumberShift} {tcp.ChannelType} {tcpTransport.Host}:{tcpTransport.Port} {tcp.EventSourceProtocol.ProtocolName}");
			var comTransport = Assert.IsType<Rs232TransportProtocolConfiguration>(com.TransportProtocol);
			Assert.Equal("/dev/ttyS1 38400", comTransport.PortNumber + " " + comTransport.BaudRate);
		}

		/// <summary>
		/// Stores the config as the editors do, reads it back as frmMain does, and deletes it.
		/// </summary>
		private static T RoundTrip<T>(T config, System.Func<IEnumerable<T>> read) where T : BaseEventSourceConfig
		{
			EventSourceDBWorker.ModifyEventSourceConfig(config, DbOperation.Insert, config.EventSourceType);
			// Selecting by `Name` means the name must be unique in the table. `Single` throws on
			// zero or several matches.
			var stored = read().Single(c => c.Name == config.Name);
			// The delete runs before the id assertion, so the row is removed even if that
			// assertion fails.
			EventSourceDBWorker.ModifyEventSourceConfig(stored, DbOperation.Delete, stored.EventSourceType);
			Assert.True(stored.EventSourceId > 0);
			return stored;
		}
	}
}
