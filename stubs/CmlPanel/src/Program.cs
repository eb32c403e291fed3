// Stand-in for a CML alarm panel (e.g. a NordGSM transmitter): connects to the CML service, does the
// RC4 nonce handshake, logs in with ACCOUNT, sends panel events and PINGs, and answers the commands
// and settings the service sends. Messages are built and read with the project's own codec (QuariRo.CML.Common) and
// RC4 (QuariRo.CML.Network Cryptography).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using QuariRo.CML.Common;
using QuariRo.CML.Network.Cryptography;

namespace QuariRo.Stubs.CmlPanel
{
	public static class Program
	{
		private const string Usage =
			"usage: mono CmlPanel.exe --port P [--host 127.0.0.1] --acc 1001 --idc <24 hex> [--hw 65541] [--sw 1]\n" +
			"       [--event CODE:PART:ZONE (hex code, e.g. 1130:1:3)]... [--ping] [--garbage] [--result N]\n" +
			"       [--serve SECONDS] [--ping-every SECONDS] [--silent SECONDS]";

		private static Socket _sock;
		private static readonly CMLCryptoRC4 Encrypter = new CMLCryptoRC4();
		private static readonly CMLCryptoRC4 Decrypter = new CMLCryptoRC4();
		private static readonly BlockingCollection<byte[]> Received = new BlockingCollection<byte[]>();
		private static readonly object WriteLock = new object();
		private static DateTime _lastWrite = DateTime.MinValue;
		private static uint _eventNumber = 100;
		private static byte _result;
		private static volatile bool _closed;

		public static int Main(string[] args)
		{
			var o = Options(args);
			if (!o.ContainsKey("port") || !o.ContainsKey("acc") || !o.ContainsKey("idc"))
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}
			_result = byte.Parse(Get(o, "result", "0"));
			var idc = Enumerable.Range(0, o["idc"][0].Length / 2).Select(i => Convert.ToByte(o["idc"][0].Substring(i * 2, 2), 16)).ToArray();

			_sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			_sock.Connect(Get(o, "host", "127.0.0.1"), int.Parse(o["port"][0]));
			Print("connected to {0}", _sock.RemoteEndPoint);
			Handshake();
			new Thread(Reader) { IsBackground = true }.Start();

			Thread.Sleep(200);
			Send(new ACCOUNT(uint.Parse(o["acc"][0]), 777, 0, uint.Parse(Get(o, "hw", "65541")), uint.Parse(Get(o, "sw", "1")), 256, idc).ToByteArray(), "ACCOUNT");
			if (!Pump(5, CMLEventTag.ACCOUNT))
				return Fail("no ACCOUNT reply");
			Pump(2, CMLEventTag.NO_TAG);

			foreach (var e in o.ContainsKey("event") ? o["event"] : new List<string>())
			{
				var f = e.Split(':');
				var pe = new PANEL_EVENT(++_eventNumber, 0, uint.Parse(f[0], NumberStyles.HexNumber), uint.Parse(f[1]), uint.Parse(f[2]), cml_time.FromDateTime(DateTime.Now));
				Send(pe.ToByteArray(), pe.ToString());
				if (!Pump(5, CMLEventTag.EVACK))
					return Fail("no EVACK for the panel event");
			}
			if (o.ContainsKey("ping"))
				SendPing();
			if (o.ContainsKey("garbage"))
			{
				// a PANEL_EVENT with an item tag (0x7E) the codec does not know
				var body = new byte[] { 0x01, 0x01, (byte)++_eventNumber, 0x7E, 0x01, 0x00 };
				var frame = new List<byte> { (byte)CMLEventTag.PANEL_EVENT, (byte)body.Length };
				frame.AddRange(body);
				Send(ByteStaffing.ProcessForSending(frame.ToArray()).Concat(new[] { ByteStaffing.END }).ToArray(), "PANEL_EVENT with unknown item tag 0x7E");
				if (!Pump(5, CMLEventTag.EVNACK))
					return Fail("no EVNACK for the undecodable frame");
			}

			var serveUntil = DateTime.Now.AddSeconds(int.Parse(Get(o, "serve", "0")));
			var pingEvery = int.Parse(Get(o, "ping-every", "0"));
			var nextPing = DateTime.Now.AddSeconds(pingEvery);
			while (DateTime.Now < serveUntil && !_closed)
			{
				Pump(1, CMLEventTag.NO_TAG);
				if (pingEvery > 0 && DateTime.Now >= nextPing)
				{
					SendPing();
					nextPing = DateTime.Now.AddSeconds(pingEvery);
				}
			}

			if (o.ContainsKey("silent") && !_closed)
			{
				var start = DateTime.Now;
				Print("silent now, sending nothing");
				var until = start.AddSeconds(int.Parse(o["silent"][0]));
				while (DateTime.Now < until && !_closed)
					Pump(1, CMLEventTag.NO_TAG);
				Print(_closed ? "closed by the service after {0:0} s of silence" : "still connected after {0:0} s", (DateTime.Now - start).TotalSeconds);
			}
			if (!_closed)
				_sock.Close();
			Print("done");
			return 0;
		}

		/// <summary>
		/// Service: 02, 16-byte nonce Ns, 4 zero bytes. Panel: the same with its nonce Np. Both ends then
		/// key RC4 with SHA1(Ns | Np | 20-byte master key of zeros), one stream each way.
		/// </summary>
		private static void Handshake()
		{
			var ns = new byte[21];
			for (int got = 0, n; got < ns.Length; got += n)
				if ((n = _sock.Receive(ns, got, ns.Length - got, SocketFlags.None)) == 0)
					throw new Exception("closed during the handshake");
			var np = new byte[16];
			using (var rng = RandomNumberGenerator.Create())
				rng.GetBytes(np);
			var hello = new byte[21];
			hello[0] = 0x02;
			Array.Copy(np, 0, hello, 1, 16);
			_sock.Send(hello);
			byte[] key;
			using (var sha1 = SHA1.Create())
				key = sha1.ComputeHash(ns.Skip(1).Take(16).Concat(np).Concat(new byte[20]).ToArray());
			Encrypter.Init(key);
			Decrypter.Init(key);
			Print("handshake done, session key {0}", BitConverter.ToString(key).Replace("-", ""));
		}

		private static void Reader()
		{
			var buffer = new byte[1024];
			var frame = new List<byte>();
			try
			{
				int n;
				while ((n = _sock.Receive(buffer)) > 0)
				{
					foreach (var b in Decrypter.Decode(buffer.Take(n).ToArray()))
					{
						if (b != ByteStaffing.END)
						{
							frame.Add(b);
							continue;
						}
						Received.Add(ByteStaffing.ProcessAfterReceive(frame.ToArray()));
						frame.Clear();
					}
				}
			}
			catch (Exception ex)
			{
				if (!_closed)
					Print("read: {0}", ex.Message);
			}
			_closed = true;
			Print("connection closed");
		}

		/// <summary>
		/// Handles what arrives for up to the given seconds; true as soon as a message with the awaited tag came.
		/// </summary>
		private static bool Pump(int seconds, CMLEventTag awaited)
		{
			var until = DateTime.Now.AddSeconds(seconds);
			byte[] m;
			while (DateTime.Now < until)
			{
				if (!Received.TryTake(out m, 100))
				{
					if (_closed)
						return false;
					continue;
				}
				var tag = (CMLEventTag)m[0];
				Print("<< {0}  {1}", Hex(m), Describe(m));
				if (tag == CMLEventTag.COMMAND)
					AnswerCommand(m);
				else if (tag == CMLEventTag.SETTING)
					AnswerSetting(m);
				if (tag == awaited)
					return true;
			}
			return false;
		}

		private static string Describe(byte[] m)
		{
			try
			{
				switch ((CMLEventTag)m[0])
				{
					case CMLEventTag.ACCOUNT: return ACCOUNT.FromByteArray(m, false).ToString();
					case CMLEventTag.EVACK: return EVACK.FromByteArray(m, false).ToString();
					case CMLEventTag.EVNACK: return EVNACK.FromByteArray(m, false).ToString();
					case CMLEventTag.COMMAND:
						var c = COMMAND.FromByteArray(m, false);
						return c.Command != null ? c.ToString() : string.Format("COMMAND number = {0} tag = 0x{1:X2}", c.EventNum, CommandTag(m));
					case CMLEventTag.SETTING: return string.Format("SETTING number = {0}", EventNumber(m));
				}
			}
			catch (Exception ex)
			{
				return "undecodable: " + ex.Message;
			}
			return "?";
		}

		/// <summary>
		/// TIME and PING settings of the service get a bare EVACK (an attached command would make it look
		/// the event number up in its command queue); queued commands get EVACK with their result.
		/// </summary>
		private static void AnswerCommand(byte[] m)
		{
			var number = EventNumber(m);
			var tag = CommandTag(m);
			if (tag == (byte)CMLCommand.TIME || tag == (byte)CMLCommand.PING)
			{
				var ack = new EVACK(number);
				Send(ack.ToByteArray(), ack.ToString());
				return;
			}
			var answer = new EVACK(number, CMLEventTag.COMMAND, new CommandAnswer((CMLCommand)tag, _result));
			Send(answer.ToByteArray(), string.Format("EVACK number = {0} for command 0x{1:X2}, result {2}", number, tag, _result));
		}

		/// <summary>
		/// EVACK with the SETTING attachment: 10 L, 08 (SET) L, 28 (SECURITY) L, 00 (ARM_ALLOWED) 01 value.
		/// </summary>
		private static void AnswerSetting(byte[] m)
		{
			var number = EventNumber(m);
			var value = m[m.Length - 3];
			var body = new List<byte> { (byte)CMLEventItem.EVENT_NUM };
			var num = CMLByteConverter.GetBytes(number);
			body.Add((byte)num.Length);
			body.AddRange(num);
			body.AddRange(new byte[] { (byte)CMLEventTag.SETTING, 0x07, (byte)CMLSettingOperationType.SET, 0x05, (byte)CMLSetting.SECURITY, 0x03, (byte)CMLSetting.ARM_ALLOWED, 0x01, value });
			var frame = new List<byte> { (byte)CMLEventTag.EVACK, (byte)body.Count };
			frame.AddRange(body);
			Send(ByteStaffing.ProcessForSending(frame.ToArray()).Concat(new[] { ByteStaffing.END }).ToArray(), string.Format("EVACK number = {0} for setting ARM_ALLOWED = {1}", number, value));
		}

		private static void SendPing()
		{
			var ping = new PING(++_eventNumber);
			Send(ping.ToByteArray(), ping.ToString());
			Pump(5, CMLEventTag.EVACK);
		}

		/// <summary>
		/// The service reads at most 256 bytes a time and drops what else is waiting, so writes are spaced.
		/// </summary>
		private static void Send(byte[] frame, string what)
		{
			lock (WriteLock)
			{
				var wait = 300 - (int)(DateTime.Now - _lastWrite).TotalMilliseconds;
				if (wait > 0)
					Thread.Sleep(wait);
				Print(">> {0}  {1}", Hex(frame), what);
				_sock.Send(Encrypter.Encode(frame));
				_lastWrite = DateTime.Now;
			}
		}

		private static uint EventNumber(byte[] m)
		{
			var start = m[1] > 127 ? 3 : 2;
			return m[start] == (byte)CMLEventItem.EVENT_NUM ? BitConverter.ToUInt32(CMLByteProcessor.ExtractBytes(m, start, ref start), 0) : 0;
		}

		/// <summary>
		/// The command tag follows the event number (01) and the optional time (02) items.
		/// </summary>
		private static byte CommandTag(byte[] m)
		{
			var i = m[1] > 127 ? 3 : 2;
			while (i < m.Length && (m[i] == 0x01 || m[i] == 0x02))
				i += m[i + 1] + 2;
			return i < m.Length ? m[i] : (byte)0;
		}

		private static int Fail(string why)
		{
			Print("FAILED: {0}", why);
			return 1;
		}

		private static string Hex(byte[] b)
		{
			return BitConverter.ToString(b).Replace("-", " ");
		}

		private static void Print(string format, params object[] args)
		{
			Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + "panel " + string.Format(format, args));
		}

		private static string Get(Dictionary<string, List<string>> o, string name, string fallback)
		{
			return o.ContainsKey(name) ? o[name][0] : fallback;
		}

		private static Dictionary<string, List<string>> Options(string[] args)
		{
			var o = new Dictionary<string, List<string>>();
			for (var i = 0; i < args.Length; i++)
			{
				if (!args[i].StartsWith("--"))
					continue;
				var name = args[i].Substring(2);
				if (!o.ContainsKey(name))
					o[name] = new List<string>();
				if (i + 1 < args.Length && !args[i + 1].StartsWith("--"))
					o[name].Add(args[++i]);
			}
			return o;
		}
	}

	/// <summary>
	/// The command item a panel puts into its EVACK: tag, length, then the result field 03 01 result.
	/// </summary>
	internal class CommandAnswer : ICMLCommand
	{
		private readonly byte _result;

		public CommandAnswer(CMLCommand tag, byte result)
		{
			CommandTag = tag;
			_result = result;
		}

		public CMLCommand CommandTag { get; private set; }
		public CMLCommandType CommandType => CMLCommandType.NoCommandType;
		public CMLCommandResult CommandResult => (CMLCommandResult)_result;
		public bool HasParam => false;
		public bool HasValue => false;
		public byte[] ParamToByteArray() => new byte[0];
		public byte[] ValueToByteArray() => new byte[0];
		public object GetParam() => null;
		public object GetValue() => null;

		public byte[] ToByteArray()
		{
			return new byte[] { (byte)CommandTag, 0x03, (byte)CMLCommandFields.CMD_RESULT_TAG, 0x01, _result };
		}
	}
}
