// Stand-in for the event manager (EvMan): the TCP server the services deliver their events to.
// Frames end with 0x14; each is answered with one 0x06 (ACK) and printed on one line.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace QuariRo.Stubs.EvMan
{
	public static class Program
	{
		private static readonly object Out = new object();

		/// <summary>
		/// EvMan.exe port: listens on 127.0.0.1:port for any number of connections.
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: mono EvMan.exe <port>");
				return 2;
			}
			var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			Print("EvMan stand-in listening on {0}", listener.LocalEndpoint);
			while (true)
			{
				var client = listener.AcceptTcpClient();
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}

		private static void Serve(TcpClient client)
		{
			EndPoint peer = null;
			var frame = new List<byte>();
			var buffer = new byte[1024];
			try
			{
				peer = client.Client.RemoteEndPoint;
				Print("{0} connected", peer);
				using (client)
				{
					var stream = client.GetStream();
					int n;
					while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
					{
						for (var i = 0; i < n; i++)
						{
							if (buffer[i] != 0x14)
							{
								frame.Add(buffer[i]);
								continue;
							}
							Print("{0} frame {1}", peer, Describe(Encoding.UTF8.GetString(frame.ToArray())));
							frame.Clear();
							stream.WriteByte(0x06);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Print("{0} {1}", peer, ex.Message);
			}
			Print("{0} disconnected", peer);
		}

		/// <summary>
		/// "5" CC T " 18" object, code(4), partition(3 hex), zone(3 hex), hh:mm:ss-DD/MM, read from the end.
		/// </summary>
		private static string Describe(string f)
		{
			var at = f.IndexOf(" 18", StringComparison.Ordinal);
			if (f.Length < 28 || at != 4)
				return string.Format("\"{0}\" (not in the event format)", f);
			var time = f.Substring(f.Length - 14);
			var zone = f.Substring(f.Length - 17, 3);
			var part = f.Substring(f.Length - 20, 3);
			var code = f.Substring(f.Length - 24, 4);
			var obj = f.Substring(at + 3, f.Length - 24 - at - 3);
			return string.Format("\"{0}\" channel={1} type={2} object={3} code={4} part={5} zone={6} time={7}",
				f, f.Substring(1, 2), f[3], obj, code, part, zone, time);
		}

		private static void Print(string format, params object[] args)
		{
			lock (Out)
				Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + string.Format(format, args));
		}
	}
}
