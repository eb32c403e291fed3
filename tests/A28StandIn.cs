// Test helper: starts the A28 database stand-in (stubs/SqlServer) once per test run, on a free
// port, and points the Andromeda.ini beside the tests at it. Tests that reach the database call
// A28StandIn.Start() first. FreePort and Run serve the service fixtures.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using QuariRo.Common.AndromedaConfig;
using QuariRo.Stubs.SqlServer;

namespace QuariRo.Tests
{
	public static class A28StandIn
	{
		private static readonly Lazy<TdsServer> server = new Lazy<TdsServer>(() =>
		{
			var s = new TdsServer(Database.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "a28.data")), 0, null);
			s.Start();
			AndromedaIniFile.Instance.GetIniFile().IniWriteValue("DB", "ConnectionString",
				"Data Source=127.0.0.1," + s.Port + ";Initial Catalog=A28;User ID=sa;Password=a28");
			return s;
		});

		public static TdsServer Start()
		{
			return server.Value;
		}

		/// <summary>
		/// A TCP port that nothing listens on now.
		/// </summary>
		public static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>
		/// Runs the service's OnStart or OnStop, as `-console` and the service host do.
		/// </summary>
		public static void Run(ServiceBase service, string method)
		{
			typeof(ServiceBase).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(service, method == "OnStart" ? new object[] { new string[0] } : null);
		}
	}
}
