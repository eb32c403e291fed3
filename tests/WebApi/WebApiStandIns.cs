// Test helper: starts, once per test run, the stand-ins the Web API code reaches when it runs
// inside the tests: the A28 database (stubs/SqlServer) on the port of the a28 connection string
// and the MyAlarm gateway (stubs/WebGate) on the port of WebGateURL (both in App.config).
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using QuariRo.Stubs.SqlServer;
using QuariRo.WebApi.Utils;
using QuariRo.WebApi.WebGate;
using QuariRo.WebApi.WebGate.Requests;

namespace QuariRo.Tests.WebApi
{
	public static class WebApiStandIns
	{
		private const string Pfx = "/var/lib/quariro-webgate/webgate.pfx";

		private static readonly Lazy<Database> database = new Lazy<Database>(() =>
		{
			// Under Mono the first System.Web call that reaches HttpRuntime (HttpUtility in QuariRo.WebApi.WebGate's
			// WebGateHttpContent and in the gateway stand-in) swaps, in a second AppDomain such as
			// xunit's, this configuration for an empty web one. Let it happen here, then put the
			// tests' configuration back.
			var cm = typeof(ConfigurationManager);
			var own = cm.GetProperty("ConfigurationSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			new WebGateHttpContent(new LinkUserRequest(0, "", 0, "") { PhoneNumber = "+" }).Dispose();
			cm.GetMethod("ChangeConfigurationSystem", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { own });

			var cs = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["a28"].ConnectionString);
			var db = Database.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "a28.data"));
			new TdsServer(db, int.Parse(cs.DataSource.Split(',')[1]), null).Start();

			// The gateway's certificate, made and put into the trust store on the first run (as root).
			Process.Start("sh", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../stubs/WebGate/make-cert.sh")).WaitForExit();
			var gate = ComplexConfigSingleton.Instance;
			var port = int.Parse(gate.WebGateURL.Split(':')[1]);
			new Thread(() => QuariRo.Stubs.WebGate.Program.Main(new[] { port.ToString(), Pfx, gate.SecurityCenterID, gate.Signature })) { IsBackground = true }.Start();
			for (var i = 0; i < 50; i++)
			{
				try
				{
					using (new TcpClient("127.0.0.1", port))
						break;
				}
				catch (SocketException)
				{
					Thread.Sleep(100);
				}
			}
			return db;
		});

		/// <summary>
		/// The database behind the a28 connection string, for tests that add their own rows.
		/// </summary>
		public static Database Start()
		{
			return database.Value;
		}
	}
}
