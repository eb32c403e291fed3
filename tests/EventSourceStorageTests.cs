/*
 * Tests event-source storage against the database through `EventSourceDBWorker`. One test walks a
 * source through insert, update and delete. Others check the error on a missing source, the
 * single-row LINQ read, the flags a loaded source gets, and how barrier sources are listed. Two
 * tests depend on a preloaded source named "LLR8000 over TCP", and every test finds its rows by
 * name or id.
 */
using System.Data.SqlClient;
using System.Linq;
using QuariRo.Common.DB;
using QuariRo.Common.EventSources;
using QuariRo.Common.EventSources.Configurations.TransportProtocol;
using Xunit;

namespace QuariRo.Tests
{
	/// <summary>
	/// Event-source storage (QuariRo.Common.EventSources EventSourceDBWorker) through the A28 stand-in.
	/// </summary>
	public class EventSourceStorageTests
	{
		/// <summary>
		/// xUnit builds one instance per test, so the store is started before each test.
		/// </summary>
		public EventSourceStorageTests()
		{
			A28StandIn.Start();
		}

		[Fact]
		public void ModifyEventSourceConfig_AddsChangesAndDeletesASource()
		{
			var jupiter = EventSourceType.JupiterEventSourceType;
			// The id -1 is passed in, yet the read-back id must be positive, so the id comes from
			// the insert.
			var config = new CmlEventSourceConfig(-1, "0.0.0.0", 7101, 42, 3, 0, true, "Jupiter test", "added by a test", 0, 60);
			EventSourceDBWorker.ModifyEventSourceConfig(config, DbOperation.Insert, jupiter);

			// The source is stored with the Jupiter type and read back as CML configs through the
			// Jupiter reader.
			var stored = EventSourceDBWorker.GetJupiterEventSourceConfigs().Single(c => c.Name == "Jupiter test");
			Assert.True(stored.EventSourceId > 0);
			Assert.Equal(7101, stored.Port);
			Assert.Equal(42u, stored.InternalNumber);
			Assert.Equal(60u, stored.PingInterval);
			Assert.True(stored.Enabled);

			stored.Port = 7102;
			stored.Disable();
			// The update locates the row by the id taken from the read, not by name.
			EventSourceDBWorker.ModifyEventSourceConfig(stored, DbOperation.Update, jupiter);
			var changed = EventSourceDBWorker.GetJupiterEventSourceConfigs().Single(c => c.EventSourceId == stored.EventSourceId);
			Assert.Equal(7102, changed.Port);
			Assert.False(changed.Enabled);

			EventSourceDBWorker.ModifyEventSourceConfig(changed, DbOperation.Delete, jupiter);
			Assert.DoesNotContain(EventSourceDBWorker.GetJupiterEventSourceConfigs(), c => c.EventSourceId == stored.EventSourceId);
		}

		[Fact]
		public void ModifyEventSourceConfig_UnknownSource_ThrowsTheProcedureError()
		{
			// No row has id `int.MaxValue`, so the update must fail as a `SqlException` rather
			// than do nothing.
			var config = new CmlEventSourceConfig(int.MaxValue, "0.0.0.0", 7103, 43, 1, 0, true, "never stored", "", 0, 60);

			Assert.Throws<SqlException>(() => EventSourceDBWorker.ModifyEventSourceConfig(config, DbOperation.Update, EventSourceType.JupiterEventSourceType));
		}

		[Fact]
		public void GetCommonEventSourceConfig_ReadsTheTableThroughLinqToSql()
		{
			var listed = EventSourceDBWorker.GetCommonEventSourceConfigs().First(c => c.Name == "LLR8000 over TCP");

			// The predicate runs over table rows (`EventSourceID`), not over config objects.
			var one = EventSourceDBWorker.GetCommonEventSourceConfig(a => a.EventSourceID == listed.EventSourceId);

			Assert.Equal(((TcpIpTransportProtocolConfiguration)listed.TransportProtocol).Port, Assert.IsType<TcpIpTransportProtocolConfiguration>(one.TransportProtocol).Port);
			// No row has id -5, so the result is null rather than an exception.
			Assert.Null(EventSourceDBWorker.GetCommonEventSourceConfig(a => a.EventSourceID == -5));
		}

		[Fact]
		public void GetCommonEventSourceConfigs_ALoadedSourceAsksForNoServiceRestart()
		{
			var loaded = EventSourceDBWorker.GetCommonEventSourceConfigs().First(c => c.Name == "LLR8000 over TCP");

			Assert.Equal(9002u, loaded.InternalNumber);
			// A source read from storage starts with `ServiceRestartRequired` false.
			Assert.False(loaded.ServiceRestartRequired);
		}

		[Fact]
		public void GetBarrierEventSourceConfigs_KeepsOnlyTheFirstStoredSource()
		{
			var barrier = EventSourceType.BarrierEventSourceType;
			foreach (var name in new[] { "Barrier one", "Barrier two" })
				EventSourceDBWorker.ModifyEventSourceConfig(new BarrierEventSourceConfig("0.0.0.0", 7104, 44, 1, 0, 0, true, name, "", 5, 60, 0, 0, 1, 9600), DbOperation.Insert, barrier);

			// `Assert.Single` also requires that no other barrier source was stored before this
			// test.
			var first = Assert.Single(EventSourceDBWorker.GetBarrierEventSourceConfigs());
			Assert.Equal("Barrier one", first.Name);

			// Deleting the first source makes the remaining one visible, and after the last delete
			// the list is empty.
			EventSourceDBWorker.ModifyEventSourceConfig(first, DbOperation.Delete, barrier);
			var second = Assert.Single(EventSourceDBWorker.GetBarrierEventSourceConfigs());
			Assert.Equal("Barrier two", second.Name);
			EventSourceDBWorker.ModifyEventSourceConfig(second, DbOperation.Delete, barrier);
			Assert.Empty(EventSourceDBWorker.GetBarrierEventSourceConfigs());
		}
	}
}
