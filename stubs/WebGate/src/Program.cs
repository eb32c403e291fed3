// Stand-in for the MyAlarm cloud gateway (WebGate) that QuariRo.WebApi.WebGate's WebGateClient calls:
// HTTPS on 127.0.0.1 (certificate from make-cert.sh), POST /json/myalarm.<op>?<query> with an
// empty body, answered in the JSON that QuariRo.WebApi.WebGate's responses parse. It keeps the linked users per
// object number in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;

namespace QuariRo.Stubs.WebGate
{
	/// <summary>
	/// Answers HTTPS requests on the loopback address, one per connection: Main accepts each TCP
	/// client and hands it to Serve on a pool task, and Serve completes a TLS 1.2 handshake with
	/// the given certificate, reads the request line and headers, discards any body and writes a
	/// single response. Only POST paths starting /json/myalarm. reach the one shared Gateway, under
	/// a lock on it because connections run in parallel; the rest of the path names the operation
	/// and the query string carries every argument. Gateway keeps all accounts and links in memory
	/// until the process ends.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// WebGate.exe port pfx securityCenterId signature. Requests must carry this security
		/// center id and signature and an expiry in the future, else the answer is 403.
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length < 4)
			{
				Console.Error.WriteLine("usage: mono WebGate.exe <port> <pfx> <security center id> <signature>");
				return 2;
			}
			var cert = new X509Certificate2(args[1], "webgate");
			var gate = new Gateway(args[2], args[3]);
			var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			Console.WriteLine("WebGate stand-in listening on https://127.0.0.1:{0}/json", ((IPEndPoint)listener.LocalEndpoint).Port);
			while (true)
			{
				var client = listener.AcceptTcpClient();
				Task.Run(() => Serve(client, cert, gate));
			}
		}

		/// <summary>
		/// One request per connection: the answer says Connection: close.
		/// </summary>
		private static void Serve(TcpClient client, X509Certificate2 cert, Gateway gate)
		{
			try
			{
				using (client)
				using (var ssl = new SslStream(client.GetStream()))
				{
					ssl.AuthenticateAsServer(cert, false, SslProtocols.Tls12, false);
					string[] line = ReadLine(ssl).Split(' ');
					var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					for (string h = ReadLine(ssl); h != ""; h = ReadLine(ssl))
						headers[h.Substring(0, h.IndexOf(':'))] = h.Substring(h.IndexOf(':') + 1).Trim();
					SkipBody(ssl, headers);

					int status;
					string body;
					var uri = new Uri("https://127.0.0.1" + line[1]);
					if (line[0] != "POST" || !uri.AbsolutePath.StartsWith("/json/myalarm."))
					{
						status = 404;
						body = "";
					}
					else
					{
						lock (gate)
							status = gate.Handle(uri.AbsolutePath.Substring("/json/myalarm.".Length), HttpUtility.ParseQueryString(uri.Query), out body);
					}
					Console.WriteLine("{0} {1} -> {2} {3}", line[0], line[1], status, body);

					byte[] data = Encoding.UTF8.GetBytes(body);
					byte[] head = Encoding.ASCII.GetBytes(string.Format(
						"HTTP/1.1 {0} {1}\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n",
						status, ((HttpStatusCode)status).ToString(), data.Length));
					ssl.Write(head);
					ssl.Write(data);
					ssl.Flush();
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("connection failed: {0}", e.Message);
			}
		}

		private static string ReadLine(Stream s)
		{
			var sb = new StringBuilder();
			for (int b = s.ReadByte(); b != '\n'; b = s.ReadByte())
			{
				if (b < 0) throw new EndOfStreamException();
				if (b != '\r') sb.Append((char)b);
			}
			return sb.ToString();
		}

		/// <summary>
		/// The client's body is empty, sent either with a length or chunked.
		/// </summary>
		private static void SkipBody(Stream s, Dictionary<string, string> headers)
		{
			string v;
			if (headers.TryGetValue("Content-Length", out v))
			{
				for (long n = long.Parse(v); n > 0; n--) s.ReadByte();
			}
			else if (headers.TryGetValue("Transfer-Encoding", out v) && v.Contains("chunked"))
			{
				for (int n; (n = Convert.ToInt32(ReadLine(s).Split(';')[0], 16)) > 0; ReadLine(s))
					for (; n > 0; n--) s.ReadByte();
				while (ReadLine(s) != "") { }
			}
		}
	}

	/// <summary>
	/// The gateway's state: MyAlarm accounts by phone, and per object number the linked users.
	/// </summary>
	public class Gateway
	{
		private class Link
		{
			public string Id;
			public int CustomerId;
			public string Role;
			public string Phone;
			public bool Panic;
		}

		private readonly string _securityCenterId;
		private readonly string _signature;
		private readonly Dictionary<string, string> _accounts = new Dictionary<string, string>();
		private readonly Dictionary<int, List<Link>> _links = new Dictionary<int, List<Link>>();
		private int _nextId = 1000;

		public Gateway(string securityCenterId, string signature)
		{
			_securityCenterId = securityCenterId;
			_signature = signature;
		}

		public int Handle(string op, NameValueCollection q, out string body)
		{
			body = "";
			long expires;
			if (q["security_center_id"] != _securityCenterId || q["signature"] != _signature
				|| !long.TryParse(q["expires"], out expires) || expires < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
				return 403;
			int objectNumber;
			if (!int.TryParse(q["object_number"], out objectNumber))
				return Error(out body, "object_number");
			List<Link> links;
			if (!_links.TryGetValue(objectNumber, out links))
				_links[objectNumber] = links = new List<Link>();
			Link link = links.FirstOrDefault(l => l.Id == q["myalarm_user_id"]);

			switch (op)
			{
				case "get_users_list_for_security_center":
					return Ok(out body, links.Select(l => new Dictionary<string, object> {
						{ "myalarm_user_id", l.Id }, { "customer_id", l.CustomerId }, { "role", l.Role },
						{ "phone_number", l.Phone }, { "virtual_panic_button", l.Panic ? 1 : 0 } }).ToList());

				case "link_user":
					int customerId;
					string phone = q["phone_number"], role = q["user_role"];
					if (!int.TryParse(q["customer_id"], out customerId) || string.IsNullOrEmpty(phone) || (role != "admin" && role != "user"))
						return Error(out body, "customer_id, phone_number, user_role");
					if (links.Any(l => l.CustomerId == customerId))
						return Error(out body, "customer already linked");
					string id = q["myalarm_user_id"];
					bool isNew = false;
					if (id == null && !_accounts.TryGetValue(phone, out id))
					{
						id = (_nextId++).ToString();
						isNew = true;
					}
					_accounts[phone] = id;
					links.Add(new Link { Id = id, CustomerId = customerId, Role = role, Phone = phone });
					return Ok(out body, new Dictionary<string, object> { { "myalarm_user_id", id }, { "is_new_user", isNew } });

				case "unlink_user":
					if (link == null)
						return Error(out body, "myalarm_user_id not linked");
					links.Remove(link);
					return Ok(out body, true);

				case "enable_virtual_panic_button":
					if (link == null || (q["enabled"] != "0" && q["enabled"] != "1"))
						return Error(out body, "myalarm_user_id, enabled");
					link.Panic = q["enabled"] == "1";
					return Ok(out body, true);

				default:
					body = "";
					return 404;
			}
		}

		private static int Ok(out string body, object response)
		{
			body = new JavaScriptSerializer().Serialize(new Dictionary<string, object> { { "response", response } });
			return 200;
		}

		private static int Error(out string body, string what)
		{
			body = new JavaScriptSerializer().Serialize(new Dictionary<string, object> { { "error", "invalid " + what } });
			return 400;
		}
	}
}
