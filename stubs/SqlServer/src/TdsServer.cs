// Stand-in for the A28 SQL Server database: the TDS listener and one session per client connection
// (PRELOGIN, LOGIN7, SQL batches, RPC requests, transaction-manager requests, attention).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace QuariRo.Stubs.SqlServer
{
	public sealed class TdsServer
	{
		private readonly Database _db;
		private readonly TcpListener _listener;
		private readonly TextWriter _log;
		private int _sessions;

		/// <summary>
		/// A server on 127.0.0.1 at the port (0 picks a free one); each request is written to log.
		/// </summary>
		public TdsServer(Database db, int port, TextWriter log)
		{
			_db = db;
			_log = log ?? TextWriter.Null;
			// The listener binds only to the loopback address, so clients on other hosts cannot
			// reach it.
			_listener = new TcpListener(IPAddress.Loopback, port);
		}

		public Database Database { get { return _db; } }

		public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

		public void Start()
		{
			_listener.Start();
			new Thread(AcceptLoop) { IsBackground = true, Name = "tds-accept" }.Start();
		}

		public void Stop()
		{
			_listener.Stop();
		}

		internal void Log(string format, params object[] args)
		{
			lock (_log)
			{
				_log.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + string.Format(format, args));
				_log.Flush();
			}
		}

		private void AcceptLoop()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = _listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				var session = new Session(this, client, Interlocked.Increment(ref _sessions));
				new Thread(session.Run) { IsBackground = true, Name = "tds-session" }.Start();
			}
		}
	}

	internal sealed class Session
	{
		private const byte Reply = 0x04;
		private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
		private static long _transactions;
		private readonly TdsServer _server;
		private readonly TcpClient _client;
		private readonly NetworkStream _stream;
		private readonly int _id;
		private int _packetSize = 4096;
		private Transaction _tran;
		private long _tranId;

		public Session(TdsServer server, TcpClient client, int id)
		{
			_server = server;
			_client = client;
			_stream = client.GetStream();
			_id = id;
		}

		public void Run()
		{
			try
			{
				byte type;
				byte[] message;
				while ((message = ReadMessage(out type)) != null)
				{
					switch (type)
					{
						case 0x12: Send(PreLogin()); break;
						case 0x10: Send(Login(message)); break;
						case 0x01: Send(Batch(message)); break;
						case 0x03: Send(Rpc(message)); break;
						case 0x0E: Send(TransactionManager(message)); break;
						// An attention is answered with a bare DONE that has the attention flag
						// set. Each request runs to completion before the next message is read, so
						// there is nothing left to cancel.
						case 0x06: Send(new TdsWriter().Byte(0xFD).UShort(DoneAttn).UShort(0).Long(0)); break;
						default:
							_server.Log("[{0}] unknown TDS message type 0x{1:X2}", _id, type);
							Send(Error(new TdsWriter(), new ProcedureException("TDS message type " + type + " is not handled by the A28 stand-in"), "")
								.Byte(0xFD).UShort(DoneError).UShort(0).Long(0));
							break;
					}
				}
			}
			catch (IOException)
			{
			}
			catch (Exception ex)
			{
				_server.Log("[{0}] session failed: {1}", _id, ex);
			}
			finally
			{
				if (_tran != null)
					lock (_server.Database)
						_tran.Rollback();
				_client.Close();
			}
		}

		#region Packets

		private byte[] ReadMessage(out byte type)
		{
			var ms = new MemoryStream();
			type = 0;
			while (true)
			{
				var header = ReadExact(8);
				if (header == null)
					return null;
				type = header[0];
				var length = (header[2] << 8) | header[3];
				var body = ReadExact(length - 8);
				if (body == null)
					return null;
				ms.Write(body, 0, body.Length);
				if ((header[1] & 0x01) != 0)
					return ms.ToArray();
			}
		}

		private byte[] ReadExact(int n)
		{
			var b = new byte[n];
			for (var read = 0; read < n;)
			{
				var r = _stream.Read(b, read, n - read);
				if (r <= 0)
					return null;
				read += r;
			}
			return b;
		}

		private void Send(TdsWriter w)
		{
			var data = w.ToArray();
			var chunk = _packetSize - 8;
			byte packetId = 1;
			for (var offset = 0; offset == 0 || offset < data.Length; offset += chunk)
			{
				var n = Math.Min(chunk, data.Length - offset);
				var last = offset + n >= data.Length;
				var packet = new byte[n + 8];
				packet[0] = Reply;
				packet[1] = (byte)(last ? 0x01 : 0x00);
				packet[2] = (byte)((n + 8) >> 8);
				packet[3] = (byte)(n + 8);
				packet[6] = packetId++;
				Buffer.BlockCopy(data, offset, packet, 8, n);
				_stream.Write(packet, 0, packet.Length);
				if (last)
					break;
			}
		}

		#endregion

		#region Login

		private TdsWriter PreLogin()
		{
			// VERSION, ENCRYPTION (not supported: the client stays in plain text), INSTOPT, THREADID, MARS
			var options = new[] { new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
			var w = new TdsWriter();
			var offset = options.Length * 5 + 1;
			for (var i = 0; i < options.Length; i++)
			{
				w.Byte(i).Byte(offset >> 8).Byte(offset).Byte(0).Byte(options[i].Length);
				offset += options[i].Length;
			}
			w.Byte(0xFF);
			foreach (var o in options)
				w.Raw(o);
			return w;
		}

		private TdsWriter Login(byte[] m)
		{
			var r = new TdsReader(m, 8);
			// User name and password in LOGIN7 are never checked, unlike SQL Server. Only the
			// packet size and the database name are read.
			_packetSize = Math.Max(512, Math.Min(32767, r.Int()));
			r.Pos = 68;
			var dbOffset = r.UShort();
			var dbLength = r.UShort();
			r.Pos = dbOffset;
			// When the client names no database, A28 is reported instead of the login's default
			// database.
			var database = dbLength > 0 ? r.Ucs2(dbLength) : "A28";
			_server.Log("[{0}] login, database {1}, packet size {2}", _id, database, _packetSize);

			var w = new TdsWriter();
			EnvChange(w, 1, Encoding.Unicode.GetBytes(database), database.Length, Encoding.Unicode.GetBytes("master"), 6);
			EnvChange(w, 7, TypeInfo.DefaultCollation, TypeInfo.DefaultCollation.Length, new byte[0], 0);
			// The LOGINACK is fixed, whatever TDS version the client asked for.
			var ack = new TdsWriter().Byte(1).Raw(new byte[] { 0x74, 0x00, 0x00, 0x04 }).BVarChar("Microsoft SQL Server").Raw(new byte[] { 12, 0, 0x07, 0xD0 });
			w.Byte(0xAD).UShort((int)ack.Length).Raw(ack.ToArray());
			var size = _packetSize.ToString();
			EnvChange(w, 4, Encoding.Unicode.GetBytes(size), size.Length, Encoding.Unicode.GetBytes("4096"), 4);
			return w.Byte(0xFD).UShort(0).UShort(0).Long(0);
		}

		private static void EnvChange(TdsWriter w, int type, byte[] newValue, int newLength, byte[] oldValue, int oldLength)
		{
			var body = new TdsWriter().Byte(type).Byte(newLength).Raw(newValue).Byte(oldLength).Raw(oldValue);
			w.Byte(0xE3).UShort((int)body.Length).Raw(body.ToArray());
		}

		#endregion

		#region Requests

		private static TdsReader SkipHeaders(byte[] m)
		{
			var r = new TdsReader(m);
			r.Pos = r.Int();
			return r;
		}

		private TdsWriter Batch(byte[] m)
		{
			var r = SkipHeaders(m);
			var sql = r.Ucs2((m.Length - r.Pos) / 2);
			_server.Log("[{0}] SQL {1}", _id, sql.Trim());
			var w = new TdsWriter();
			try
			{
				ResultSet rs;
				lock (_server.Database)
					rs = Execute(() => _server.Database.Execute(sql, name => { throw new ProcedureException("Must declare the scalar variable \"@" + name + "\".", 137); }));
				WriteResult(w, rs);
				return w.Byte(0xFD).UShort(DoneCount).UShort(0xC1).Long(rs.Rows.Count);
			}
			catch (Exception ex)
			{
				return Error(new TdsWriter(), ex as ProcedureException ?? new ProcedureException(ex.Message), "").Byte(0xFD).UShort(DoneError).UShort(0).Long(0);
			}
		}

		private TdsWriter Rpc(byte[] m)
		{
			var r = SkipHeaders(m);
			var w = new TdsWriter();
			while (r.More)
			{
				var nameLength = r.UShort();
				// Only procedure id 10 is mapped. Other well-known ids, which SQL Server accepts,
				// give a name that Invoke cannot find.
				var name = nameLength == 0xFFFF ? ProcedureById(r.UShort()) : r.Ucs2(nameLength);
				// The RPC option flags are read and ignored.
				r.UShort();
				var call = new Call(_server.Database, name.Split('.').Last().Trim('[', ']'));
				while (r.More && r.Peek() != 0xFF && r.Peek() != 0xFE && r.Peek() != 0x80)
				{
					var p = new Param { Name = r.BVarChar() };
					p.Output = (r.Byte() & 0x01) != 0;
					p.Info = r.TypeInfo();
					p.Value = r.Value(p.Info);
					call.Params.Add(p);
				}
				if (r.More)
					r.Byte();
				_server.Log("[{0}] RPC {1} {2}", _id, name, string.Join(", ", call.Params.Select(p => p.Name + "=" + Show(p.Value) + (p.Output ? " OUT" : ""))));
				RunCall(w, call, r.More);
			}
			return w;
		}

		private void RunCall(TdsWriter reply, Call call, bool more)
		{
			// the answer is built apart, so a failure while writing it leaves only the error in the reply
			var w = new TdsWriter();
			try
			{
				lock (_server.Database)
					Execute(() => { Invoke(call); return (object)null; });
				foreach (var rs in call.Results)
				{
					WriteResult(w, rs);
					w.Byte(0xFF).UShort(DoneMore | DoneCount).UShort(0xC1).Long(rs.Rows.Count);
				}
				w.Byte(0x79).Int(call.ReturnStatus);
				for (var i = 0; i < call.Params.Count; i++)
				{
					var p = call.Params[i];
					if (!p.Output)
						continue;
					w.Byte(0xAC).UShort(i).BVarChar(p.Name).Byte(0x01).Int(0).UShort(0x0001).TypeInfo(p.Info).Value(p.Info, p.Value);
				}
				w.Byte(0xFE).UShort(more ? DoneMore : 0).UShort(0xE0).Long(0);
				reply.Raw(w.ToArray());
				_server.Log("[{0}]   -> {1} result set(s) {2}, return {3}{4}", _id, call.Results.Count,
					string.Join("+", call.Results.Select(x => x.Rows.Count + " rows")), call.ReturnStatus,
					string.Concat(call.Params.Where(p => p.Output).Select(p => ", " + p.Name + "=" + Show(p.Value))));
			}
			catch (Exception ex)
			{
				Error(reply, ex as ProcedureException ?? new ProcedureException(call.Name + " failed: " + ex.Message), call.Name).Byte(0xFE).UShort(DoneError | (more ? DoneMore : 0)).UShort(0xE0).Long(0);
			}
		}

		/// <summary>
		/// Runs a request on this session's transaction.
		/// </summary>
		private T Execute<T>(Func<T> run)
		{
			Database.Current = _tran;
			try
			{
				return run();
			}
			finally
			{
				Database.Current = null;
			}
		}

		private static string ProcedureById(int id)
		{
			switch (id)
			{
				case 10: return "sp_executesql";
				default: return "procedure id " + id;
			}
		}

		private static void Invoke(Call call)
		{
			if (string.Equals(call.Name, "sp_executesql", StringComparison.OrdinalIgnoreCase))
			{
				// @stmt, @params (the declarations), then the parameters themselves
				var sql = (string)call.Params[0].Value;
				call.Results.Add(call.Db.Execute(sql, name =>
				{
					var p = call.Params.Skip(2).FirstOrDefault(x => string.Equals(x.Name.TrimStart('@'), name, StringComparison.OrdinalIgnoreCase));
					if (p == null)
						throw new ProcedureException("Must declare the scalar variable \"@" + name + "\".", 137);
					return p.Value;
				}));
				return;
			}
			var method = typeof(Procedures).GetMethod(call.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
			if (method == null)
				throw new ProcedureException(string.Format("Could not find stored procedure '{0}'.", call.Name), 2812);
			try
			{
				method.Invoke(null, new object[] { call });
			}
			catch (TargetInvocationException ex)
			{
				if (ex.InnerException is ProcedureException)
					throw ex.InnerException;
				throw new ProcedureException(call.Name + " failed: " + ex.InnerException.Message);
			}
		}

		private TdsWriter TransactionManager(byte[] m)
		{
			var r = SkipHeaders(m);
			var request = r.UShort();
			var w = new TdsWriter();
			var old = BitConverter.GetBytes(_tranId);
			switch (request)
			{
				case 5: // begin
					_tran = new Transaction();
					_tranId = Interlocked.Increment(ref _transactions);
					EnvChange(w, 8, BitConverter.GetBytes(_tranId), 8, new byte[0], 0);
					break;
				case 7: // commit
				case 8: // rollback
					if (_tran != null && request == 8)
						lock (_server.Database)
							_tran.Rollback();
					_tran = null;
					_tranId = 0;
					EnvChange(w, request == 7 ? 9 : 10, new byte[0], 0, old, 8);
					break;
				case 9: // save point: changes are kept or undone as a whole
					break;
				default:
					return Error(w, new ProcedureException("Distributed transactions are not handled by the A28 stand-in"), "")
						.Byte(0xFD).UShort(DoneError).UShort(0).Long(0);
			}
			_server.Log("[{0}] transaction {1} {2}", _id, request == 5 ? "begin" : request == 7 ? "commit" : request == 8 ? "rollback" : "save", request == 5 ? _tranId : BitConverter.ToInt64(old, 0));
			return w.Byte(0xFD).UShort(0).UShort(0).Long(0);
		}

		#endregion

		#region Tokens

		private static void WriteResult(TdsWriter w, ResultSet rs)
		{
			w.Byte(0x81).UShort(rs.Columns.Count);
			foreach (var c in rs.Columns)
				w.Int(0).UShort(c.Identity ? 0x0011 : 0x0001).TypeInfo(c.Info).BVarChar(c.Name);
			foreach (var row in rs.Rows)
			{
				w.Byte(0xD1);
				for (var i = 0; i < rs.Columns.Count; i++)
					w.Value(rs.Columns[i].Info, row[i]);
			}
		}

		private TdsWriter Error(TdsWriter w, ProcedureException ex, string procedure)
		{
			_server.Log("[{0}]   -> error {1}: {2}", _id, ex.Number, ex.Message);
			var body = new TdsWriter().Int(ex.Number).Byte(1).Byte(16).UsVarChar(ex.Message).BVarChar("A28STUB").BVarChar(procedure).Int(1);
			return w.Byte(0xAA).UShort((int)body.Length).Raw(body.ToArray());
		}

		private static string Show(object v)
		{
			return v == null ? "NULL" : v is string ? "'" + v + "'" : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
