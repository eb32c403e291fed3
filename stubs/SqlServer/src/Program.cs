// Stand-in for the A28 SQL Server database: a TDS server on 127.0.0.1 that Mono's
// System.Data.SqlClient (and LINQ to SQL over it) talks to. Tables live in memory, seeded from a28.data.
using System;
using System.IO;
using System.Threading;

namespace QuariRo.Stubs.SqlServer
{
	public static class Program
	{
		/// <summary>
		/// SqlServer.exe port [data file]; the data file defaults to a28.data beside the exe.
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: mono SqlServer.exe <port> [data file]");
				return 2;
			}
			var data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "a28.data");
			var server = new TdsServer(Database.Load(data), int.Parse(args[0]), Console.Out);
			server.Start();
			Console.WriteLine("A28 stand-in listening on 127.0.0.1:{0} (data {1})", server.Port, data);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
