// Stand-in for the A28 SQL Server database: the tables in memory, seeded from the data file,
// and the SELECT statements that arrive as SQL text (LINQ to SQL on dbo.EventSource).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace QuariRo.Stubs.SqlServer
{
	public sealed class Column
	{
		public string Name;
		public string Type;
		public bool Identity;
		public TypeInfo Info;

		public Column(string name, string type, bool identity = false)
		{
			Name = name;
			Type = type;
			Identity = identity;
			Info = TypeInfo.Of(type);
		}

		/// <summary>
		/// The value converted to the column's type, as SQL Server converts on insert and update.
		/// </summary>
		public object Convert(object v)
		{
			if (v == null || v is DBNull)
				return null;
			var inv = CultureInfo.InvariantCulture;
			switch (Type.ToLowerInvariant())
			{
				case "int": return System.Convert.ToInt32(v, inv);
				case "bigint": return System.Convert.ToInt64(v, inv);
				// A string is true only when it is "1" or "true" in any case, so "2" gives false
				// in this stub, while SQL Server turns any nonzero number string into 1 and raises
				// a conversion error for other text than "true" or "false".
				case "bit": return v is string ? (string)v == "1" || string.Equals((string)v, "true", StringComparison.OrdinalIgnoreCase) : System.Convert.ToBoolean(v, inv);
				// Strings are kept at any length here, whereas SQL Server rejects an nvarchar
				// value longer than its column.
				case "nvarchar": return System.Convert.ToString(v, inv);
				case "uniqueidentifier": return v is Guid ? v : new Guid(v.ToString());
				// The value keeps every tick in this stub, unlike SQL Server's datetime, which
				// rounds times to steps of about 3 ms.
				case "datetime": return System.Convert.ToDateTime(v, inv);
				case "decimal": return System.Convert.ToDecimal(v, inv);
			}
			return v;
		}
	}

	public sealed class ResultSet
	{
		public readonly List<Column> Columns = new List<Column>();
		public readonly List<object[]> Rows = new List<object[]>();
	}

	/// <summary>
	/// One table row; setting a column goes through the table so a transaction can undo it.
	/// </summary>
	public sealed class Row
	{
		public readonly Table Table;
		public readonly object[] Values;

		public Row(Table table, object[] values)
		{
			Table = table;
			Values = values;
		}

		public object this[string column]
		{
			get { return Values[Table.Index(column)]; }
			set
			{
				var i = Table.Index(column);
				Table.Touch();
				Values[i] = Table.Columns[i].Convert(value);
			}
		}
	}

	public sealed class Table
	{
		public readonly string Name;
		public readonly List<Column> Columns;
		public List<object[]> Rows = new List<object[]>();
		private readonly Database _db;
		private long _nextIdentity = 1;

		public Table(Database db, string name, List<Column> columns)
		{
			_db = db;
			Name = name;
			Columns = columns;
		}

		public int Index(string column)
		{
			var i = Columns.FindIndex(c => string.Equals(c.Name, column, StringComparison.OrdinalIgnoreCase));
			if (i < 0)
				throw new ProcedureException(string.Format("Invalid column name '{0}'.", column), 207);
			return i;
		}

		public IEnumerable<Row> All()
		{
			return Rows.Select(r => new Row(this, r)).ToList();
		}

		/// <summary>
		/// Rows whose column equals the value (no row for a NULL value, as in SQL).
		/// </summary>
		public IEnumerable<Row> Where(string column, object value)
		{
			var i = Index(column);
			return All().Where(r => Database.Compare(r.Values[i], value) == 0).ToList();
		}

		/// <summary>
		/// Inserts a row from column/value pairs; the identity column gets the next number.
		/// </summary>
		public Row Insert(IDictionary<string, object> values)
		{
			var row = new object[Columns.Count];
			foreach (var kv in values)
				row[Index(kv.Key)] = Columns[Index(kv.Key)].Convert(kv.Value);
			// The identity column always gets the next number here, even when values names it,
			// where SQL Server refuses an explicit identity value unless IDENTITY_INSERT is on.
			var id = Columns.FindIndex(c => c.Identity);
			if (id >= 0)
				row[id] = Columns[id].Convert(_nextIdentity++);
			Add(row);
			return new Row(this, row);
		}

		public void Delete(Row row)
		{
			Touch();
			Rows.Remove(row.Values);
		}

		internal void Add(object[] row)
		{
			Touch();
			Rows.Add(row);
			var id = Columns.FindIndex(c => c.Identity);
			if (id >= 0 && row[id] != null)
				_nextIdentity = Math.Max(_nextIdentity, System.Convert.ToInt64(row[id]) + 1);
		}

		internal void Touch()
		{
			_db.Touch(this);
		}

		public ResultSet Select(IEnumerable<Row> rows, params string[] columns)
		{
			var rs = new ResultSet();
			var idx = columns.Select(Index).ToArray();
			rs.Columns.AddRange(idx.Select(i => Columns[i]));
			foreach (var r in rows)
				rs.Rows.Add(idx.Select(i => r.Values[i]).ToArray());
			return rs;
		}
	}

	/// <summary>
	/// Rows as they were before a transaction first changed each table; a rollback puts them back.
	/// </summary>
	public sealed class Transaction
	{
		public readonly Dictionary<Table, List<object[]>> Before = new Dictionary<Table, List<object[]>>();

		public void Rollback()
		{
			foreach (var kv in Before)
				kv.Key.Rows = kv.Value;
		}
	}

	public sealed class Database
	{
		private readonly Dictionary<string, Table> _tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The transaction of the session whose request runs on this thread, if any.
		/// </summary>
		[ThreadStatic]
		public static Transaction Current;

		public Table this[string name]
		{
			get
			{
				Table t;
				// Only the last dotted part is looked up, so schema and database prefixes are
				// ignored, unlike SQL Server, which resolves them.
				if (!_tables.TryGetValue(name.Split('.').Last().Trim('[', ']'), out t))
					throw new ProcedureException(string.Format("Invalid object name '{0}'.", name), 208);
				return t;
			}
		}

		internal void Touch(Table t)
		{
			if (Current != null && !Current.Before.ContainsKey(t))
				Current.Before[t] = t.Rows.Select(r => (object[])r.Clone()).ToList();
		}

		/// <summary>
		/// Reads the data file: "table Name", then a line of columns "Name:type" (":identity" marks the
		/// identity column) split by |, then one row a line split by |, NULL for null. # starts a comment.
		/// </summary>
		public static Database Load(string path)
		{
			var db = new Database();
			Table table = null;
			var lineNo = 0;
			foreach (var raw in File.ReadAllLines(path, Encoding.UTF8))
			{
				lineNo++;
				var line = raw.TrimEnd('\r');
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
					continue;
				try
				{
					if (line.StartsWith("table "))
					{
						table = new Table(db, line.Substring(6).Trim(), null);
						db._tables[table.Name] = table;
					}
					else if (table.Columns == null)
					{
						var cols = line.Split('|').Select(c => c.Trim().Split(':'))
							.Select(p => new Column(p[0], p[1], p.Length > 2 && p[2] == "identity")).ToList();
						var t = new Table(db, table.Name, cols);
						db._tables[table.Name] = table = t;
					}
					else
					{
						var f = line.Split('|');
						if (f.Length != table.Columns.Count)
							throw new FormatException(string.Format("{0} fields, table has {1} columns", f.Length, table.Columns.Count));
						table.Add(f.Select((v, i) => v.Trim() == "NULL" ? null : table.Columns[i].Convert(v.Trim())).ToArray());
					}
				}
				catch (Exception ex)
				{
					throw new FormatException(string.Format("{0}:{1}: {2}", path, lineNo, ex.Message), ex);
				}
			}
			return db;
		}

		/// <summary>
		/// SQL comparison: numbers by value, strings case-insensitively, GUIDs by value; null when either is NULL.
		/// </summary>
		public static int? Compare(object a, object b)
		{
			if (a == null || b == null || a is DBNull || b is DBNull)
				return null;
			if (a is bool) a = (bool)a ? 1 : 0;
			if (b is bool) b = (bool)b ? 1 : 0;
			if (a is Guid || b is Guid)
				return (a is Guid ? (Guid)a : new Guid(a.ToString())).CompareTo(b is Guid ? (Guid)b : new Guid(b.ToString()));
			if (a is string || b is string)
				return string.Compare(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
			if (a is DateTime || b is DateTime)
				return Convert.ToDateTime(a).CompareTo(Convert.ToDateTime(b));
			return Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
		}

		/// <summary>
		/// Runs one statement given as SQL text. Only the SELECT form LINQ to SQL sends is known:
		/// SELECT [TOP (n)] columns|* FROM table [AS alias] [WHERE conditions] [ORDER BY columns].
		/// </summary>
		public ResultSet Execute(string sql, Func<string, object> parameter)
		{
			return new SqlParser(this, sql, parameter).Select();
		}
	}

	internal sealed class SqlParser
	{
		private readonly Database _db;
		private readonly Func<string, object> _param;
		private readonly List<string> _tokens = new List<string>();
		private int _pos;
		private Table _table;

		public SqlParser(Database db, string sql, Func<string, object> param)
		{
			_db = db;
			_param = param;
			for (var i = 0; i < sql.Length;)
			{
				var c = sql[i];
				int start = i;
				if (char.IsWhiteSpace(c)) { i++; continue; }
				if (c == '[') { i = sql.IndexOf(']', i) + 1; }
				else if (c == '\'' || (c == 'N' && i + 1 < sql.Length && sql[i + 1] == '\''))
				{
					i = sql.IndexOf('\'', i) + 1;
					while (true)
					{
						i = sql.IndexOf('\'', i) + 1;
						if (i >= sql.Length || sql[i] != '\'') break;
						i++;
					}
				}
				else if (char.IsLetterOrDigit(c) || c == '@' || c == '_' || c == '#')
					while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '@' || sql[i] == '_' || sql[i] == '#' || sql[i] == '.' && char.IsDigit(c))) i++;
				else if ((c == '<' || c == '>' || c == '!') && i + 1 < sql.Length && (sql[i + 1] == '=' || sql[i + 1] == '>')) i += 2;
				else i++;
				if (i <= start)
					throw Error("unclosed quote or bracket");
				_tokens.Add(sql.Substring(start, i - start));
			}
		}

		private ProcedureException Error(string what)
		{
			// Raised also for valid SQL this parser lacks, such as LIKE, IN or joins, which SQL
			// Server would run.
			return new ProcedureException(string.Format("The A28 stand-in does not handle this SQL ({0}).", what), 102);
		}

		private string Peek { get { return _pos < _tokens.Count ? _tokens[_pos] : ""; } }

		private bool Is(string word) { return string.Equals(Peek, word, StringComparison.OrdinalIgnoreCase); }

		private bool Accept(string word)
		{
			if (!Is(word)) return false;
			_pos++;
			return true;
		}

		private string Next()
		{
			if (_pos >= _tokens.Count) throw Error("unexpected end");
			return _tokens[_pos++];
		}

		private void Expect(string word)
		{
			if (!Accept(word)) throw Error("expected " + word + " at '" + Peek + "'");
		}

		private static string Unquote(string ident) { return ident.Trim('[', ']'); }

		/// <summary>
		/// A (multi-part) name; the last part is the one that counts.
		/// </summary>
		private string Name()
		{
			var name = Unquote(Next());
			while (Accept("."))
				name = Unquote(Next());
			return name;
		}

		public ResultSet Select()
		{
			Expect("SELECT");
			int? top = null;
			if (Accept("TOP"))
			{
				var paren = Accept("(");
				top = Convert.ToInt32(Operand()(null));
				if (paren) Expect(")");
			}
			var start = _pos;
			while (!Is("FROM")) Next();
			var itemsEnd = _pos;
			Expect("FROM");
			_table = _db[Name()];
			if (Accept("AS") || (_pos < _tokens.Count && !Is("WHERE") && !Is("ORDER") && !Is(";")))
				Next();
			Func<object[], bool> where = r => true;
			if (Accept("WHERE"))
				where = Or();
			var order = new List<KeyValuePair<int, bool>>();
			if (Accept("ORDER"))
			{
				Expect("BY");
				do
				{
					var i = _table.Index(Name());
					var desc = Accept("DESC");
					if (!desc) Accept("ASC");
					order.Add(new KeyValuePair<int, bool>(i, desc));
				}
				while (Accept(","));
			}
			Accept(";");
			if (_pos < _tokens.Count)
				throw Error("unexpected '" + Peek + "'");

			// select list: * or column names with optional aliases
			var end = _pos;
			_pos = start;
			var columns = new List<Column>();
			var indexes = new List<int>();
			while (_pos < itemsEnd)
			{
				if (Accept("*"))
					for (var i = 0; i < _table.Columns.Count; i++) { indexes.Add(i); columns.Add(_table.Columns[i]); }
				else
				{
					var i = _table.Index(Name());
					var col = _table.Columns[i];
					if (Accept("AS"))
						col = new Column(Unquote(Next()), col.Type);
					indexes.Add(i);
					columns.Add(col);
				}
				if (_pos < itemsEnd) Expect(",");
			}
			_pos = end;

			IEnumerable<object[]> rows = _table.Rows.Where(where);
			if (order.Count > 0)
				rows = rows.OrderBy(r => r, Comparer<object[]>.Create((a, b) =>
				{
					foreach (var o in order)
					{
						var c = Database.Compare(a[o.Key], b[o.Key]) ?? (a[o.Key] == null ? (b[o.Key] == null ? 0 : -1) : 1);
						if (c != 0) return o.Value ? -c : c;
					}
					return 0;
				}));
			if (top.HasValue)
				rows = rows.Take(top.Value);
			var rs = new ResultSet();
			rs.Columns.AddRange(columns);
			rs.Rows.AddRange(rows.Select(r => indexes.Select(i => r[i]).ToArray()).ToList());
			return rs;
		}

		private Func<object[], bool> Or()
		{
			var left = And();
			while (Accept("OR"))
			{
				var l = left; var r = And();
				left = row => l(row) || r(row);
			}
			return left;
		}

		private Func<object[], bool> And()
		{
			var left = Not();
			while (Accept("AND"))
			{
				var l = left; var r = Not();
				left = row => l(row) && r(row);
			}
			return left;
		}

		private Func<object[], bool> Not()
		{
			if (Accept("NOT"))
			{
				var inner = Not();
				return row => !inner(row);
			}
			if (Accept("("))
			{
				var inner = Or();
				Expect(")");
				return inner;
			}
			var a = Operand();
			if (Accept("IS"))
			{
				var not = Accept("NOT");
				Expect("NULL");
				return row => (a(row) == null) != not;
			}
			var op = Next();
			var b = Operand();
			switch (op)
			{
				case "=": return row => Database.Compare(a(row), b(row)) == 0;
				case "<>": case "!=": return row => Database.Compare(a(row), b(row)) != 0 && Database.Compare(a(row), b(row)) != null;
				case "<": return row => Database.Compare(a(row), b(row)) < 0;
				case ">": return row => Database.Compare(a(row), b(row)) > 0;
				case "<=": return row => Database.Compare(a(row), b(row)) <= 0;
				case ">=": return row => Database.Compare(a(row), b(row)) >= 0;
			}
			throw Error("operator " + op);
		}

		private Func<object[], object> Operand()
		{
			var t = Peek;
			if (t.StartsWith("@"))
			{
				_pos++;
				var v = _param(t.Substring(1));
				return row => v;
			}
			if (t.StartsWith("'") || t.StartsWith("N'"))
			{
				_pos++;
				var s = t.Substring(t.IndexOf('\'') + 1, t.Length - t.IndexOf('\'') - 2).Replace("''", "'");
				return row => s;
			}
			if (t.Length > 0 && (char.IsDigit(t[0]) || t == "-"))
			{
				_pos++;
				var neg = t == "-";
				if (neg) t = Next();
				var d = decimal.Parse(t, CultureInfo.InvariantCulture);
				object v = d == decimal.Truncate(d) && !t.Contains(".") ? (object)(long)(neg ? -d : d) : (neg ? -d : d);
				return row => v;
			}
			if (Accept("NULL"))
				return row => null;
			var i = _table != null ? _table.Index(Name()) : -1;
			if (i < 0) throw Error("column outside a FROM");
			return row => row[i];
		}
	}
}
