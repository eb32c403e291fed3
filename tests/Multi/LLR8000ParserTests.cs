/*
 * Tests the LLR8000 record parser by feeding text to `ProcessData`. Checks the frames the test
 * event manager receives and the records the stream reports as processed. A subclass exposes the
 * stream's buffer lock and its processed messages. The constructor wires config, processor, sender
 * and stream anew for each test. The tests cover records spread across reads, a 500 ms timeout on
 * leftover data, unknown codes, zone numbers and the code table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using QuariRo.Common.EventSources;
using QuariRo.Common.EventSources.DB;
using QuariRo.Common.EvMan;
using QuariRo.Common.Logging;
using QuariRo.LLR8000.Common;
using QuariRo.Tests.Cml;
using Xunit;

namespace QuariRo.Tests.Multi
{
	/// <summary>
	/// The LLR8000 record parser (QuariRo.LLR8000.Common BaseLLR8000Stream, LLR8000EventProcessor) of a source with
	/// InternalNumber 9100, channel 3, Ethernet and an object shift of 1000; its events go to a
	/// test event manager.
	/// </summary>
	public sealed class LLR8000ParserTests : IDisposable
	{
		/// <summary>
		/// Collects each whole record the base class reports as processed, so tests can compare
		/// them in order.
		/// </summary>
		private sealed class Stream : BaseLLR8000Stream
		{
			public readonly List<string> Messages = new List<string>();

			public Stream(LLR8000EventProcessor processor, AndromedaLogger logger) : base(processor, logger) { }

			/// <summary>
			/// Exposes `BufferLock`, letting a test hold the lock the timeout path must take.
			/// </summary>
			public object Lock => BufferLock;

			protected override void OnProcessedMessage(string message)
			{
				Messages.Add(message);
			}
		}

		private readonly TestEvMan _evMan = new TestEvMan();
		private readonly EvManSender _sender;
		private readonly Stream _stream;

		public LLR8000ParserTests()
		{
			var logger = new AndromedaLogger("LLR8000ParserTests");
			// `Params` is a semicolon-separated list of key=value pairs read by the config
			// constructor.
			var config = new CommonEventSourceConfig(new EventSource { EventSourceID = 100, Enabled = true,
				Params = "InternalNumber=9100;CommChannelNum=3;ObjNumShift=1000;ChannelType=4;Transport=TCP;TcpHost=0.0.0.0;TcpPort=1;Protocol=LLR8000" });
			_sender = new EvManSender("127.0.0.1", _evMan.Port, logger, 200, 100);
			_stream = new Stream(new LLR8000EventProcessor(config, _sender, logger), logger);
		}

		public void Dispose()
		{
			// the test event manager stays listening: on Mono, stopping it ends its accept thread with
			// an exception that takes the test run down
			_sender.Stop();
		}

		[Fact]
		public void RecordsInOneRead_AndSplitAcrossReads_AreAssembled()
		{
			// Each record is 28 characters. The first read holds one record plus 7 characters of
			// the next, and the second read supplies its remaining 21.
			_stream.ProcessData("0012001055000000000000000000" + "0012019");
			_stream.ProcessData("055000000000000000000");

			Assert.NotNull(_evMan.Next("5034 18001012E130000001"));
			Assert.NotNull(_evMan.Next("5034 18001012R130000003"));
			Assert.Equal(new[] { "0012001055000000000000000000", "0012019055000000000000000000" }, _stream.Messages);
		}

		[Fact]
		public void TextBeforeARecord_IsDroppedSilently()
		{
			// The two leading characters are not part of a record and are skipped with no error
			// frame sent.
			_stream.ProcessData("xx0012055000000000000000000000");

			Assert.NotNull(_evMan.Next("5034 18001012R305000000"));
			Assert.Equal(new[] { "0012055000000000000000000000" }, _stream.Messages);
		}

		[Fact]
		public void UnknownCode_SendsZZYXWithTheCodeAsZone_AndDropsTheBuffer()
		{
			// Code 099 has no entry in the code table. After the error frame, the valid record
			// that follows in the same read is discarded too.
			_stream.ProcessData("0012099055000000000000000000" + "0012001055000000000000000000");

			Assert.StartsWith("5001 18009100ZZYX000063", _evMan.Next("ZZYX"));
			Assert.Null(_evMan.Next("E130", 1));
			Assert.Empty(_stream.Messages);
		}

		[Fact]
		public void NoRecordIn28Characters_SendsZZWK()
		{
			// The text is exactly 28 characters with no record inside, which triggers the error at
			// once.
			_stream.ProcessData("GARBLED: no LLR8000 record!!");

			Assert.StartsWith("5001 18009100ZZWK000000", _evMan.Next("ZZWK"));
			Assert.Empty(_stream.Messages);
		}

		[Fact]
		public void ShortDataLeftFor500ms_SendsZZWK()
		{
			// Seven characters alone never complete a record, so the timeout reports them.
			_stream.ProcessData("0012001");

			Assert.StartsWith("5001 18009100ZZWK000000", _evMan.Next("ZZWK"));
		}

		[Fact]
		public void DataArrivingWhileTheTimeoutWaitsForTheLock_IsKept()
		{
			// Holding the lock for 800 ms makes the timeout fire and wait. Once it gets the lock
			// it must see the new data and must not discard it or report ZZWK.
			_stream.ProcessData("0012001");
			lock (_stream.Lock)
			{
				// the 500 ms timeout fires and waits here while the rest and a new record's start arrive
				Thread.Sleep(800);
				_stream.ProcessData("055000000000000000000" + "0012");
			}
			// The pause lets the waiting timeout take the lock before the final part arrives.
			Thread.Sleep(100);
			_stream.ProcessData("019055000000000000000000");

			Assert.NotNull(_evMan.Next("5034 18001012E130000001"));
			Assert.NotNull(_evMan.Next("5034 18001012R130000003"));
			Assert.DoesNotContain(_evMan.Seen, f => f.Contains("ZZWK"));
		}

		[Theory]
		[InlineData("001", 1u)]
		[InlineData("024", 8u)]
		[InlineData("016", 0u)]
		[InlineData("05x", 0u)]
		public void ZoneNumber_FollowsTheCode(string code, uint zone)
		{
			// A code that is not all digits, such as 05x, gives zone 0.
			Assert.Equal(zone, new LLR8000Model { EventCode = code }.ZoneNumber);
		}

		[Fact]
		public void CodeTable_HoldsTheDefaultsOfLLR8000CodesIni()
		{
			var table = CodeTable.GetInstance();

			// Reads the ini file from the test output directory to confirm the shipped defaults
			// match the table.
			Assert.Contains("055=R305", File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LLR8000Codes.ini")));
			Assert.Equal("R305", table["055"]);
			Assert.Equal("E130", table["001"]);
			Assert.Equal("R130", table["024"]);
			Assert.Null(table["099"]);
		}

		[Fact]
		public void CodeTable_PadsCodesToThreeDigits()
		{
			var table = CodeTable.GetInstance();

			// Both the long and string indexers pad the key to three digits, so 55 finds "055" and
			// "1" finds "001". A four-digit key finds nothing.
			Assert.Equal("R305", table[55L]);
			Assert.Equal("E130", table["1"]);
			Assert.Null(table["1055"]);
			// This writes into the shared singleton, so the "098" entry stays visible to later
			// tests in the same run.
			table["98"] = "E998";
			Assert.Equal("E998", table["098"]);
		}
	}
}
