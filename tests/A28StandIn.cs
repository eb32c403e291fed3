// Test helper: starts the A28 database stand-in (stubs/SqlServer) once per test run, on a free
// port, and points the Andromeda.ini beside the tests at it. Tests that reach the database call
// A28StandIn.Start() first.
using System;
using System.IO;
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
	}
}
