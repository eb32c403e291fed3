// Test helpers for the CML tests: an event manager and a CML panel, both inside the test process.
// The panel speaks the service's link: nonce handshake, RC4 both ways (QuariRo.CML.Network), frames of the QuariRo.CML.Common codec.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using QuariRo.CML.Common;
using QuariRo.CML.Network.Cryptography;

namespace QuariRo.Tests.Cml
{
	/// <summary>
	/// Event manager: answers every frame (ended by 0x14) with 0x06 and keeps its text; when Silent,
	/// the test answers on the latest connection with Reply.
	/// </summary>
	public sealed class TestEvMan : IDisposable
	{
		private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
		public readonly BlockingCollection<string> Frames = new BlockingCollection<string>();
		public readonly ConcurrentQueue<string> Seen = new ConcurrentQueue<string>();
		public bool Silent;
		private NetworkStream _latest;

		public TestEvMan()
		{
			_listener.Start();
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						var client = _listener.AcceptTcpClient();
						new Thread(() => Serve(client)) { IsBackground = true }.Start();
					}
				}
				catch (Exception) { }
			}) { IsBackground = true }.Start();
		}

		public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

		private void Serve(TcpClient client)
		{
			var frame = new List<byte>();
			var buffer = new byte[1024];
			try
			{
				var stream = _latest = client.GetStream();
				int n;
				while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
					for (var i = 0; i < n; i++)
					{
						if (buffer[i] != 0x14)
						{
							frame.Add(buffer[i]);
							continue;
						}
						Frames.Add(Encoding.UTF8.GetString(frame.ToArray()));
						Seen.Enqueue(Encoding.UTF8.GetString(frame.ToArray()));
						frame.Clear();
						if (!Silent)
							stream.WriteByte(0x06);
					}
			}
			catch (Exception) { }
		}

		public void Reply(byte answer)
		{
			_latest.WriteByte(answer);
		}

		/// <summary>
		/// The next frame that contains the text, skipping others; null when none comes in time.
		/// </summary>
		public string Next(string contains, int seconds = 10)
		{
			var until = DateTime.Now.AddSeconds(seconds);
			string f;
			while (DateTime.Now < until)
				if (Frames.TryTake(out f, 100) && f.Contains(contains))
					return f;
			return null;
		}

		public void Dispose()
		{
			_listener.Stop();
		}
	}

	/// <summary>
	/// A CML panel on one connection; Received holds the decrypted, unstuffed messages.
	/// </summary>
	public sealed class TestPanel : IDisposable
	{
		private readonly Socket _sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		private readonly CMLCryptoRC4 _enc = new CMLCryptoRC4();
		private readonly CMLCryptoRC4 _dec = new CMLCryptoRC4();
		private readonly BlockingCollection<byte[]> _received = new BlockingCollection<byte[]>();
		private DateTime _lastWrite = DateTime.MinValue;
		public volatile bool Closed;

		public TestPanel(int port)
		{
			_sock.Connect(IPAddress.Loopback, port);
			var ns = new byte[21];
			for (int got = 0, n; got < ns.Length; got += n)
				if ((n = _sock.Receive(ns, got, ns.Length - got, SocketFlags.None)) == 0)
					throw new Exception("closed in the handshake");
			var np = Guid.NewGuid().ToByteArray();
			_sock.Send(new byte[] { 0x02 }.Concat(np).Concat(new byte[4]).ToArray());
			var key = SHA1.Create().ComputeHash(ns.Skip(1).Take(16).Concat(np).Concat(new byte[20]).ToArray());
			_enc.Init(key);
			_dec.Init(key);
			new Thread(Read) { IsBackground = true }.Start();
			Thread.Sleep(200);
		}

		private void Read()
		{
			var buffer = new byte[1024];
			var frame = new List<byte>();
			try
			{
				int n;
				while ((n = _sock.Receive(buffer)) > 0)
					foreach (var b in _dec.Decode(buffer.Take(n).ToArray()))
					{
						if (b != ByteStaffing.END)
						{
							frame.Add(b);
							continue;
						}
						_received.Add(ByteStaffing.ProcessAfterReceive(frame.ToArray()));
						frame.Clear();
					}
			}
			catch (Exception) { }
			Closed = true;
		}

		/// <summary>
		/// One framed message a write, spaced: the service joins no frame split over two reads.
		/// </summary>
		public void Send(byte[] frame)
		{
			var wait = 300 - (int)(DateTime.Now - _lastWrite).TotalMilliseconds;
			if (wait > 0)
				Thread.Sleep(wait);
			_sock.Send(_enc.Encode(frame));
			_lastWrite = DateTime.Now;
		}

		/// <summary>
		/// The next message with this tag, skipping others; null when none comes in time.
		/// </summary>
		public byte[] Next(CMLEventTag tag, int seconds = 5)
		{
			var until = DateTime.Now.AddSeconds(seconds);
			byte[] m;
			while (DateTime.Now < until)
				if (_received.TryTake(out m, 100) && m[0] == (byte)tag)
					return m;
			return null;
		}

		/// <summary>
		/// Sends ACCOUNT and answers the service's TIME and PING commands with a bare EVACK.
		/// </summary>
		public ACCOUNT? Login(uint account, string idc, uint hwVersion = 65541)
		{
			var id = Enumerable.Range(0, 12).Select(i => Convert.ToByte(idc.Substring(i * 2, 2), 16)).ToArray();
			Send(new ACCOUNT(account, 0, 0, hwVersion, 1, 256, id).ToByteArray());
			var reply = Next(CMLEventTag.ACCOUNT);
			if (reply == null)
				return null;
			for (var i = 0; i < 2; i++)
			{
				var command = Next(CMLEventTag.COMMAND);
				Send(new EVACK(COMMAND.FromByteArray(command, false).EventNum).ToByteArray());
			}
			return ACCOUNT.FromByteArray(reply, false);
		}

		public bool WaitClosed(int seconds)
		{
			var until = DateTime.Now.AddSeconds(seconds);
			while (!Closed && DateTime.Now < until)
				Thread.Sleep(100);
			return Closed;
		}

		public void Dispose()
		{
			_sock.Close();
		}
	}
}
