// Stand-in for the A28 SQL Server database: one stored procedure call, its parameters and what it answers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariRo.Stubs.SqlServer
{
	public sealed class Param
	{
		public string Name;
		public bool Output;
		public TypeInfo Info;
		public object Value;
	}

	public sealed class Call
	{
		public readonly Database Db;
		public readonly string Name;
		public readonly List<Param> Params = new List<Param>();
		public readonly List<ResultSet> Results = new List<ResultSet>();

		/// <summary>
		/// The procedure's RETURN value.
		/// </summary>
		public int ReturnStatus;

		public Call(Database db, string name)
		{
			Db = db;
			Name = name;
		}

		/// <summary>
		/// A parameter's value by name (with or without @); null when NULL or not sent.
		/// Setting it gives an output parameter its value.
		/// </summary>
		public object this[string name]
		{
			get
			{
				var p = Find(name);
				return p == null ? null : p.Value;
			}
			set
			{
				var p = Find(name);
				if (p == null)
					throw new ProcedureException(string.Format("Procedure {0} expects parameter '@{1}', which was not supplied.", Name, name.TrimStart('@')), 201);
				p.Value = value;
			}
		}

		public bool Has(string name)
		{
			return Find(name) != null;
		}

		/// <summary>
		/// A parameter the procedure cannot run without.
		/// </summary>
		public object Required(string name)
		{
			var v = this[name];
			if (v == null)
				throw new ProcedureException(string.Format("Procedure {0} expects parameter '@{1}', which was not supplied.", Name, name.TrimStart('@')), 201);
			return v;
		}

		public void Return(ResultSet rs)
		{
			Results.Add(rs);
		}

		private Param Find(string name)
		{
			name = name.TrimStart('@');
			return Params.FirstOrDefault(p => string.Equals(p.Name.TrimStart('@'), name, StringComparison.OrdinalIgnoreCase));
		}
	}
}
