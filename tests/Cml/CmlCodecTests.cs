/*
 * Exercises the CML codec and network classes without the service. Message objects are built,
 * turned into frames, optionally passed through a pair of RC4 ends, unstuffed by Body and parsed
 * back, and fixed hex frames are compared byte for byte with what the encoders produce. The last
 * four tests open real loopback sockets and collect the NetworkEvent arguments, raised on the
 * library's own threads, in BlockingCollections. They wait on those collections with timeouts, so
 * a hang shows up as a failed TryTake rather than a stuck run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using QuariRo.CML.Common;
using QuariRo.CML.Network;
using QuariRo.CML.Network.Cryptography;
using QuariRo.Common;
using QuariRo.Common.EventSources;
using Xunit;

namespace QuariRo.Tests.Cml
{
	/// <summary>
	/// CML messages (QuariRo.CML.Common) through the RC4 link (QuariRo.CML.Network), with the frames of shared/notes/services.md §2.4.
	/// </summary>
	public class CmlCodecTests
	{
		/// <summary>
		/// Parses a frame written as two-digit hex values separated by single spaces, as every
		/// frame in these tests is written.
		/// </summary>
		private static byte[] Bytes(string hex)
		{
			return hex.Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray();
		}

		/// <summary>
		/// The frame as the service hands it to a decoder: unstuffed, without the closing FD.
		/// </summary>
		private static byte[] Body(byte[] frame)
		{
			// The encoders and the RC4 decoder must end their output with END. It is checked and
			// dropped here before unstuffing, so FromByteArray gets the same bare body that the
			// theory tests below pass to it directly.
			Assert.Equal(ByteStaffing.END, frame.Last());
			return ByteStaffing.ProcessAfterReceive(frame.Take(frame.Length - 1).ToArray());
		}

		private static CMLCryptoRC4[] Link()
		{
			// Both ends get the same 20-byte key (7, 14, … 140). RC4 is a stream cipher, so each
			// end advances its keystream on every call; one pair therefore serves one direction,
			// and its Encode and Decode calls must match one to one and in order.
			var key = Enumerable.Range(1, 20).Select(i => (byte)(i * 7)).ToArray();
			var ends = new[] { new CMLCryptoRC4(), new CMLCryptoRC4() };
			ends[0].Init(key);
			ends[1].Init(key);
			return ends;
		}

		[Fact]
		public void Account_LoginAndReply_CrossTheRc4LinkBothWays()
		{
			// A fresh link for each direction keeps each keystream in step with exactly one
			// message: index 0 encodes and index 1 decodes.
			var up = Link();
			var down = Link();
			var idc = Enumerable.Range(0, 12).Select(i => (byte)(0xF0 + i)).ToArray();
			// The IDC bytes F0 to FB come back as the hex text asserted below. The login carries
			// no time, while the reply ACCOUNT built next carries only a time.
			var login = new ACCOUNT(1001, 0, 0, 65541, 3, 256, idc).ToByteArray();

			var sent = up[0].Encode(login);
			var got = ACCOUNT.FromByteArray(Body(up[1].Decode(sent)), false);
			var reply = new ACCOUNT(new cml_time(0x6B203379)).ToByteArray();
			var back = ACCOUNT.FromByteArray(Body(down[1].Decode(down[0].Encode(reply))), false);

			// Encrypted bytes equal to the plain frame would mean Encode did not encrypt.
			Assert.NotEqual(login, sent);
			Assert.Equal(1001u, got.ACCNUM);
			Assert.Equal(65541u, got.HWVERSION);
			Assert.Equal("F0F1F2F3F4F5F6F7F8F9FAFB", got.IDCAsString);
			Assert.False(got.HasTime);
			Assert.Equal(0x6B203379u, back.Time.Seconds);
		}

		[Fact]
		public void Account_WithImeiAndCsn_KeepsTheCsn_AndHasAnEmptyIdc()
		{
			// With the IMEI constructor, CSN and IMEI survive the round trip and the IDC reads
			// back as an empty string.
			var got = ACCOUNT.FromByteArray(Body(new ACCOUNT(1001, 777, 0, 65541, 3, 256, "356938035643809").ToByteArray()), false);

			Assert.Equal(777u, got.CSN);
			Assert.Equal("356938035643809", got.IMEI);
			Assert.Equal("", got.IDCAsString);
		}

		[Fact]
		public void LongLength_WithTheLowByteAbove127_ReadsBack()
		{
			// One tag byte, then the length encoding of 200, then 200 zero bytes. The expected
			// start of 3 is one tag byte plus two length bytes.
			var frame = new byte[] { 0x0F }.Concat(CMLLengthProcessor.ProcessLengthForSending(200)).Concat(new byte[200]).ToArray();
			int start = 0, length = 0;

			// Both results come back through ref; start indexes the first data byte within frame.
			CMLByteProcessor.GetDataStartAndLength(frame, ref start, ref length);

			Assert.Equal(3, start);
			Assert.Equal(200, length);
		}

		[Fact]
		public void PanelEvack_ForTime_KeepsTheResultAndTheTimeValue()
		{
			var reply = new EVACK(5, CMLEventTag.COMMAND, new CMLCmd_TIME(CMLCommandResult.OK, new cml_time(0x6B203379)));

			// GetValue returns object, so Assert.IsType below both checks the type and hands back
			// the cml_time to read.
			var evack = EVACK.FromByteArray(Body(reply.ToByteArray()), false);

			Assert.Equal(CMLCommandResult.OK, evack.Command.CommandResult);
			Assert.Equal(0x6B203379u, Assert.IsType<cml_time>(evack.Command.GetValue()).Seconds);
		}

		[Fact]
		public void PanelEvent_DocumentedFrame_DecodesAndEncodesBack()
		{
			var frame = Bytes("46 17 01 02 2C 01 08 01 00 09 02 30 11 0A 01 01 0B 01 03 0C 04 00 00 00 5F FD");

			var pe = PANEL_EVENT.FromByteArray(Body(frame), false);

			Assert.Equal(300u, pe.EventNum);
			Assert.Equal(0x1130u, pe.CODE);
			Assert.Equal(1u, pe.PART);
			Assert.Equal(3u, pe.ZONEUSER);
			// Re-encoding must rebuild the very same frame, END included, so every field and the
			// length must be written exactly as they were read.
			Assert.Equal(frame, pe.ToByteArray());
			Assert.Equal(Bytes("02 04 01 02 2C 01 FD"), new EVACK(pe.EventNum, CMLEventTag.PANEL_EVENT).ToByteArray());
		}

		[Fact]
		public void QueuedCommands_AreTheDocumentedFrames()
		{
			// Whole frames, END included, are compared, so any change to field order or length in
			// these four commands fails here.
			Assert.Equal(Bytes("0F 13 01 01 0C 3C 0E 00 01 FF 01 09 01 01 02 02 01 FF 03 01 01 FD"),
				new CMLCmd_SC_ARM_DISARM(12, 1, 2).ToByteArray());
			Assert.Equal(Bytes("0F 15 01 01 0D 43 10 00 01 FF 01 0B 01 01 01 03 00 04 04 31 32 33 34 FD"),
				new CMLCmd_MOBILE_APP_ARM_DISARM_CODE(13, 1, 0, "1234").ToByteArray());
			Assert.Equal(Bytes("0F 16 01 01 0E 47 11 00 01 FF 01 0C 00 01 01 01 01 00 02 01 05 03 01 00 FD"),
				new CMLCmd_ACT_ON_OC(14, 1, CMLCmd_ACT_ON_OC.ACTION_PULSE, 5).ToByteArray());
			Assert.Equal(Bytes("10 0C 01 01 0F 08 05 28 03 00 01 03 0A 00 FD"),
				new CMLSettingArmAllowed(15, CMLSettingArmAllowed.ARM_DISALLOWED_DEBT).ToByteArray());
		}

		[Theory]
		[InlineData("02 0A 01 01 05 0F 05 3C 03 03 01 04", CMLCommand.SC_ARM_DISARM, 4)]
		[InlineData("02 0A 01 01 06 0F 05 43 03 03 01 05", CMLCommand.MOBILE_APP_ARM_DISARM_CODE, 5)]
		public void PanelEvack_ForAQueuedCommand_CarriesTheDeviceResult(string frame, CMLCommand tag, int result)
		{
			// These frames have no closing END and need no unstuffing, so they go to FromByteArray
			// without Body.
			var evack = EVACK.FromByteArray(Bytes(frame), false);

			Assert.Equal(CMLEventTag.COMMAND, evack.EventTag);
			Assert.Equal(tag, evack.Command.CommandTag);
			Assert.Equal(result, (int)evack.Command.CommandResult);
		}

		[Fact]
		public void PanelEvack_ForTheArmAllowedSetting_NamesTheSetting()
		{
			var evack = EVACK.FromByteArray(Bytes("02 0C 01 01 08 10 07 08 05 28 03 00 01 03"), false);

			Assert.Equal(8u, evack.EventNum);
			Assert.Equal(CMLEventTag.SETTING, evack.EventTag);
			Assert.Equal(CMLSetting.SETTING_ARM_ALLOWED, evack.Setting);
		}

		/// <summary>
		/// QuariRo.CML.Network's server: nonce handshake, the panel's message decrypted, the reply sent back to the
		/// endpoint the data came from and readable by the panel.
		/// </summary>
		[Fact]
		public void CmlServer_DecryptsThePanelAndRepliesToItsEndpoint()
		{
			var port = A28StandIn.FreePort();
			var server = new CMLServer("127.0.0.1", port, (uint)CMLEncryptionAlgorythm.RC4, "", 5);
			// Only DataReceived events are queued; the test ignores every other event the server
			// raises.
			var data = new BlockingCollection<NetworkEventEventArgs>();
			server.NetworkEvent += (s, e) => { if (e.EventType == NetworkEventType.DataReceived) data.Add(e); };
			server.StartListen();
			try
			{
				using (var panel = new TestPanel(port))
				{
					panel.Send(new PING(7).ToByteArray());
					NetworkEventEventArgs got;
					// Waits at most 5 s. ByteData must equal the plain PING, which shows the
					// server has already decrypted it.
					Assert.True(data.TryTake(out got, 5000));
					Assert.Equal(new PING(7).ToByteArray(), got.ByteData);

					// Replying to the endpoint taken from the event sends the EVACK back over the
					// connection the PING came on; panel.Next then waits for that tag.
					server.SendToClient(got.EndPoint, new EVACK(7, CMLEventTag.PING).ToByteArray());
					var reply = panel.Next(CMLEventTag.EVACK);

					Assert.NotNull(reply);
					Assert.Equal(7u, EVACK.FromByteArray(reply, false).EventNum);
				}
			}
			finally
			{
				// Stopping in finally frees the port even when an assert fails.
				server.StopServer();
			}
		}

		[Fact]
		public void CmlServer_KeepsWhatArrivesBeyondOneRead()
		{
			var port = A28StandIn.FreePort();
			var server = new CMLServer("127.0.0.1", port, (uint)CMLEncryptionAlgorythm.RC4, "", 5);
			var data = new BlockingCollection<byte[]>();
			server.NetworkEvent += (s, e) => { if (e.EventType == NetworkEventType.DataReceived) data.Add(e.ByteData); };
			server.StartListen();
			try
			{
				using (var panel = new TestPanel(port))
				{
					// Sixty PINGs go in one send; the check below confirms they exceed 256 bytes,
					// so they cannot all be handled as one small read.
					var pings = Enumerable.Range(1, 60).SelectMany(i => new PING((uint)i).ToByteArray()).ToArray();
					panel.Send(pings);
					var got = new List<byte>();
					byte[] chunk;
					// Collects chunks until all bytes have arrived or 3 s pass with nothing new.
					// Chunks may split or join frames anywhere; only order and completeness are
					// asserted.
					while (got.Count < pings.Length && data.TryTake(out chunk, 3000))
						got.AddRange(chunk);

					Assert.True(pings.Length > 256);
					Assert.Equal(pings, got);
				}
			}
			finally
			{
				server.StopServer();
			}
		}

		[Fact]
		public void CmlClientDevice_UnreachableServer_EndsConnecting()
		{
			// Nothing listens on the free port, so the connect must fail. The loop polls
			// Connecting for up to 50 × 100 ms = 5 s.
			var client = new CMLClientDevice("127.0.0.1", A28StandIn.FreePort(), CMLEncryptionAlgorythm.None, "");
			client.Connect();
			for (var i = 0; i < 50 && client.Connecting; i++)
				Thread.Sleep(100);

			Assert.False(client.Connecting);
			Assert.False(client.Connected);
		}

		/// <summary>
		/// QuariRo.CML.Network's client: each message of one read, the server's close, and a second connect after Disconnect.
		/// </summary>
		[Fact]
		public void CmlClientDevice_SplitsARead_SeesTheClose_AndConnectsAgain()
		{
			// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			// Without encryption, the bytes the accepted socket sends arrive exactly as written.
			var client = new CMLClientDevice("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, CMLEncryptionAlgorythm.None, "");
			var messages = new BlockingCollection<byte[]>();
			client.NetworkEvent += (s, e) => { if (e.EventType == NetworkEventType.DataRecievedFromServer) messages.Add(e.ByteData); };
			try
			{
				client.Connect();
				using (var server = listener.AcceptSocket())
				{
					// Two END-terminated messages go in one send. Each must arrive as its own
					// DataRecievedFromServer event, with its END kept.
					server.Send(new byte[] { 0x01, 0xFD, 0x02, 0xFD });
					byte[] first, second;
					Assert.True(messages.TryTake(out first, 3000));
					Assert.True(messages.TryTake(out second, 3000));
					Assert.Equal(new byte[] { 0x01, 0xFD }, first);
					Assert.Equal(new byte[] { 0x02, 0xFD }, second);
				}
				// Leaving the using block closed the accepted socket; Connected must drop within
				// 30 × 100 ms.
				for (var i = 0; i < 30 && client.Connected; i++)
					Thread.Sleep(100);
				Assert.False(client.Connected);

				// Disconnect first, then Connect again on the same object. The listener is still
				// started, so it accepts this second connection.
				client.Disconnect();
				client.Connect();
				using (listener.AcceptSocket())
				{
					for (var i = 0; i < 30 && !client.Connected; i++)
						Thread.Sleep(100);
					Assert.True(client.Connected);
				}
			}
			finally
			{
				// Dispose and Stop in finally release the client and the port even when an assert
				// fails.
				client.Dispose();
				listener.Stop();
			}
		}
	}
}
