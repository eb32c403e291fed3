// Stand-in for the A28 SQL Server database: the TDS 7.4 data types, and reading and writing
// of the values the project's SqlClient callers send and read.
using System;
using System.IO;
using System.Numerics;
using System.Text;

namespace QuariRo.Stubs.SqlServer
{
	/// <summary>
	/// TYPE_INFO of a column or parameter.
	/// </summary>
	public sealed class TypeInfo
	{
		public const byte IntN = 0x26, BitN = 0x68, Guid = 0x24, DateTimeN = 0x6F, DecimalN = 0x6A,
			NumericN = 0x6C, DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A, NVarChar = 0xE7, NChar = 0xEF, VarChar = 0xA7,
			Char = 0xAF, VarBinary = 0xA5, Binary = 0xAD;

		// SQL_Latin1_General_CP1_CI_AS
		public static readonly byte[] DefaultCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

		public byte Type;
		public int Length;
		public byte Precision;
		public byte Scale;
		public byte[] Collation;

		public bool IsPlp { get { return Length == 0xFFFF && (Type == NVarChar || Type == VarChar || Type == VarBinary); } }

		/// <summary>
		/// The type of a declared column: int, bigint, bit, nvarchar, uniqueidentifier, datetime, decimal.
		/// </summary>
		public static TypeInfo Of(string declared)
		{
			switch (declared.ToLowerInvariant())
			{
				case "int": return new TypeInfo { Type = IntN, Length = 4 };
				case "bigint": return new TypeInfo { Type = IntN, Length = 8 };
				case "bit": return new TypeInfo { Type = BitN, Length = 1 };
				// Any declared length is dropped here, so every nvarchar column carries 8000 bytes
				// (4000 characters), unlike SQL Server, which keeps the length the column was
				// declared with.
				case "nvarchar": return new TypeInfo { Type = NVarChar, Length = 8000, Collation = DefaultCollation };
				case "uniqueidentifier": return new TypeInfo { Type = Guid, Length = 16 };
				case "datetime": return new TypeInfo { Type = DateTimeN, Length = 8 };
				// Every decimal column gets precision 38 and scale 4, unlike SQL Server, where a
				// bare decimal means decimal(18,0).
				case "decimal": return new TypeInfo { Type = DecimalN, Length = 17, Precision = 38, Scale = 4 };
				default: throw new FormatException("unknown column type " + declared);
			}
		}
	}

	public sealed class TdsReader
	{
		private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
		private readonly byte[] _b;
		public int Pos;

		public TdsReader(byte[] b, int pos = 0)
		{
			_b = b;
			Pos = pos;
		}

		public bool More { get { return Pos < _b.Length; } }

		public byte Peek() { return _b[Pos]; }

		public byte Byte() { return _b[Pos++]; }

		public ushort UShort() { Pos += 2; return BitConverter.ToUInt16(_b, Pos - 2); }

		public int Int() { Pos += 4; return BitConverter.ToInt32(_b, Pos - 4); }

		public long Long() { Pos += 8; return BitConverter.ToInt64(_b, Pos - 8); }

		public byte[] Bytes(int n)
		{
			var r = new byte[n];
			Buffer.BlockCopy(_b, Pos, r, 0, n);
			Pos += n;
			return r;
		}

		public string Ucs2(int chars) { Pos += chars * 2; return Encoding.Unicode.GetString(_b, Pos - chars * 2, chars * 2); }

		public string BVarChar() { return Ucs2(Byte()); }

		public TypeInfo TypeInfo()
		{
			var t = new TypeInfo { Type = Byte() };
			switch (t.Type)
			{
				case 0x30: case 0x32: t.Length = 1; break; // tinyint, bit
				case 0x34: t.Length = 2; break;
				case 0x38: case 0x3A: t.Length = 4; break;
				case 0x3D: case 0x7F: t.Length = 8; break;
				case SqlServer.TypeInfo.DateN: t.Length = 3; break;
				case SqlServer.TypeInfo.TimeN: case SqlServer.TypeInfo.DateTime2N: t.Scale = Byte(); break;
				case SqlServer.TypeInfo.DecimalN: case SqlServer.TypeInfo.NumericN:
					t.Length = Byte(); t.Precision = Byte(); t.Scale = Byte(); break;
				case SqlServer.TypeInfo.NVarChar: case SqlServer.TypeInfo.NChar: case SqlServer.TypeInfo.VarChar: case SqlServer.TypeInfo.Char:
					t.Length = UShort(); t.Collation = Bytes(5); break;
				case SqlServer.TypeInfo.VarBinary: case SqlServer.TypeInfo.Binary:
					t.Length = UShort(); break;
				case SqlServer.TypeInfo.IntN: case SqlServer.TypeInfo.BitN: case SqlServer.TypeInfo.Guid: case SqlServer.TypeInfo.DateTimeN:
					t.Length = Byte(); break;
				// Types that SQL Server accepts but that are not listed here, such as float,
				// money, text or xml, end the request with this exception instead of being read.
				default: throw new NotSupportedException(string.Format("TDS type 0x{0:X2} is not handled by the stand-in", t.Type));
			}
			return t;
		}

		/// <summary>
		/// A value of the given type; null for NULL.
		/// </summary>
		public object Value(TypeInfo t)
		{
			int len;
			switch (t.Type)
			{
				case 0x30: return (int)Byte();
				case 0x32: return Byte() != 0;
				case 0x34: return (int)(short)UShort();
				case 0x38: return Int();
				case 0x7F: return Long();
				case 0x3D: return ToDateTime(Int(), (uint)Int());
				case SqlServer.TypeInfo.NVarChar: case SqlServer.TypeInfo.NChar:
					if (t.IsPlp) { var p = Plp(); return p == null ? null : Encoding.Unicode.GetString(p); }
					len = UShort();
					return len == 0xFFFF ? null : Ucs2(len / 2);
				case SqlServer.TypeInfo.VarChar: case SqlServer.TypeInfo.Char:
					// The collation bytes read with the type are ignored: char and varchar values
					// are always decoded with code page 1252, whereas SQL Server decodes them with
					// the code page of their collation.
					if (t.IsPlp) { var p = Plp(); return p == null ? null : Encoding.GetEncoding(1252).GetString(p); }
					len = UShort();
					return len == 0xFFFF ? null : Encoding.GetEncoding(1252).GetString(Bytes(len));
				case SqlServer.TypeInfo.VarBinary: case SqlServer.TypeInfo.Binary:
					if (t.IsPlp) return Plp();
					len = UShort();
					return len == 0xFFFF ? null : Bytes(len);
			}
			len = Byte();
			if (len == 0)
				return null;
			switch (t.Type)
			{
				case SqlServer.TypeInfo.IntN:
					return len == 1 ? (int)Byte() : len == 2 ? (int)(short)UShort() : len == 4 ? (object)Int() : Long();
				case SqlServer.TypeInfo.BitN: return Byte() != 0;
				case SqlServer.TypeInfo.Guid: return new Guid(Bytes(16));
				case SqlServer.TypeInfo.DateTimeN:
					if (len == 4) return Epoch1900.AddDays(UShort()).AddMinutes(UShort());
					return ToDateTime(Int(), (uint)Int());
				case SqlServer.TypeInfo.DateN: return Date();
				case SqlServer.TypeInfo.TimeN: return Time(len, t.Scale);
				case SqlServer.TypeInfo.DateTime2N:
					var time = Time(len - 3, t.Scale);
					return Date().Add(time);
				case SqlServer.TypeInfo.DecimalN: case SqlServer.TypeInfo.NumericN:
					var positive = Byte() == 1;
					var m = new BigInteger(Concat(Bytes(len - 1), new byte[] { 0 }));
					var d = (decimal)m / (decimal)BigInteger.Pow(10, t.Scale);
					return positive ? d : -d;
			}
			throw new NotSupportedException(string.Format("TDS type 0x{0:X2} is not handled by the stand-in", t.Type));
		}

		private byte[] Plp()
		{
			var total = (ulong)Long();
			if (total == ulong.MaxValue)
				return null;
			var ms = new MemoryStream();
			int chunk;
			while ((chunk = Int()) != 0)
				ms.Write(Bytes(chunk), 0, chunk);
			return ms.ToArray();
		}

		private DateTime Date()
		{
			var days = Byte() | (Byte() << 8) | (Byte() << 16);
			return new DateTime(1, 1, 1).AddDays(days);
		}

		private TimeSpan Time(int len, byte scale)
		{
			long v = 0;
			for (var i = 0; i < len; i++)
				v |= (long)Byte() << (8 * i);
			for (var i = scale; i < 7; i++)
				v *= 10;
			return new TimeSpan(v);
		}

		private static DateTime ToDateTime(int days, uint ticks300)
		{
			return Epoch1900.AddDays(days).AddTicks((long)Math.Round(ticks300 * 100000.0 / 3));
		}

		private static byte[] Concat(byte[] a, byte[] b)
		{
			var r = new byte[a.Length + b.Length];
			a.CopyTo(r, 0);
			b.CopyTo(r, a.Length);
			return r;
		}
	}

	public sealed class TdsWriter
	{
		private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
		public readonly MemoryStream Stream = new MemoryStream();

		public TdsWriter Byte(int v) { Stream.WriteByte((byte)v); return this; }

		public TdsWriter UShort(int v) { return Raw(BitConverter.GetBytes((ushort)v)); }

		public TdsWriter Int(int v) { return Raw(BitConverter.GetBytes(v)); }

		public TdsWriter Long(long v) { return Raw(BitConverter.GetBytes(v)); }

		public TdsWriter Raw(byte[] b) { Stream.Write(b, 0, b.Length); return this; }

		public TdsWriter Ucs2(string s) { return Raw(Encoding.Unicode.GetBytes(s)); }

		public TdsWriter BVarChar(string s) { return Byte(s.Length).Ucs2(s); }

		public TdsWriter UsVarChar(string s) { return UShort(s.Length).Ucs2(s); }

		public long Length { get { return Stream.Length; } }

		public byte[] ToArray() { return Stream.ToArray(); }

		public TdsWriter TypeInfo(TypeInfo t)
		{
			Byte(t.Type);
			switch (t.Type)
			{
				case SqlServer.TypeInfo.DateN: break;
				case SqlServer.TypeInfo.TimeN: case SqlServer.TypeInfo.DateTime2N: Byte(t.Scale); break;
				case SqlServer.TypeInfo.DecimalN: case SqlServer.TypeInfo.NumericN: Byte(t.Length).Byte(t.Precision).Byte(t.Scale); break;
				case SqlServer.TypeInfo.NVarChar: case SqlServer.TypeInfo.NChar: case SqlServer.TypeInfo.VarChar: case SqlServer.TypeInfo.Char:
					UShort(t.Length).Raw(t.Collation ?? SqlServer.TypeInfo.DefaultCollation); break;
				case SqlServer.TypeInfo.VarBinary: case SqlServer.TypeInfo.Binary: UShort(t.Length); break;
				case SqlServer.TypeInfo.IntN: case SqlServer.TypeInfo.BitN: case SqlServer.TypeInfo.Guid: case SqlServer.TypeInfo.DateTimeN:
					Byte(t.Length); break;
				default: throw new NotSupportedException(string.Format("TDS type 0x{0:X2} is not written by the stand-in", t.Type));
			}
			return this;
		}

		/// <summary>
		/// Writes a value (null for NULL) in the given type, converting it as SQL Server would.
		/// </summary>
		public TdsWriter Value(TypeInfo t, object v)
		{
			if (v is DBNull)
				v = null;
			switch (t.Type)
			{
				case SqlServer.TypeInfo.NVarChar: case SqlServer.TypeInfo.NChar: case SqlServer.TypeInfo.VarChar: case SqlServer.TypeInfo.Char:
				case SqlServer.TypeInfo.VarBinary: case SqlServer.TypeInfo.Binary:
					var bytes = v == null ? null : v is byte[] ? (byte[])v
						: (t.Type == SqlServer.TypeInfo.VarChar || t.Type == SqlServer.TypeInfo.Char ? Encoding.GetEncoding(1252) : Encoding.Unicode)
							.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
					if (t.IsPlp)
					{
						if (bytes == null)
							return Long(-1);
						Long(bytes.Length);
						if (bytes.Length > 0)
							Int(bytes.Length).Raw(bytes);
						return Int(0);
					}
					if (bytes == null)
						return UShort(0xFFFF);
					// Values that are too long raise error number 50000 here, the default for
					// ProcedureException, not the number SQL Server reports for truncation.
					if (bytes.Length > t.Length)
						throw new ProcedureException(string.Format("String or binary data would be truncated ({0} bytes, column holds {1}).", bytes.Length, t.Length));
					return UShort(bytes.Length).Raw(bytes);
			}
			if (v == null)
				return Byte(0);
			switch (t.Type)
			{
				case SqlServer.TypeInfo.IntN:
					var n = Convert.ToInt64(v);
					Byte(t.Length);
					return t.Length == 1 ? Byte((int)n) : t.Length == 2 ? UShort((int)n) : t.Length == 4 ? Int(checked((int)n)) : Long(n);
				case SqlServer.TypeInfo.BitN: return Byte(1).Byte(Convert.ToBoolean(v) ? 1 : 0);
				case SqlServer.TypeInfo.Guid: return Byte(16).Raw((v is Guid ? (Guid)v : new Guid(v.ToString())).ToByteArray());
				case SqlServer.TypeInfo.DateTimeN:
					var dt = Convert.ToDateTime(v);
					var days = (int)(dt.Date - Epoch1900).TotalDays;
					var ticks = (long)Math.Round(dt.TimeOfDay.Ticks * 3 / 100000.0);
					if (t.Length == 4) return Byte(4).UShort(days).UShort((int)dt.TimeOfDay.TotalMinutes);
					return Byte(8).Int(days).Int((int)ticks);
				case SqlServer.TypeInfo.DateN: Byte(3); return Date(Convert.ToDateTime(v));
				case SqlServer.TypeInfo.DateTime2N:
				case SqlServer.TypeInfo.TimeN:
					var tlen = t.Scale <= 2 ? 3 : t.Scale <= 4 ? 4 : 5;
					var time = v is TimeSpan ? (TimeSpan)v : Convert.ToDateTime(v).TimeOfDay;
					var tv = time.Ticks;
					for (var i = t.Scale; i < 7; i++)
						tv /= 10;
					Byte(t.Type == SqlServer.TypeInfo.TimeN ? tlen : tlen + 3);
					for (var i = 0; i < tlen; i++)
						Byte((int)(tv >> (8 * i)));
					return t.Type == SqlServer.TypeInfo.TimeN ? this : Date(Convert.ToDateTime(v));
				case SqlServer.TypeInfo.DecimalN: case SqlServer.TypeInfo.NumericN:
					var d = decimal.Round(Convert.ToDecimal(v), t.Scale, MidpointRounding.AwayFromZero);
					var bits = decimal.GetBits(d);
					var scale = (bits[3] >> 16) & 0xFF;
					var m = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
					m *= BigInteger.Pow(10, t.Scale - scale);
					var mb = new byte[t.Length - 1];
					var raw = m.ToByteArray();
					Buffer.BlockCopy(raw, 0, mb, 0, Math.Min(raw.Length, mb.Length));
					return Byte(t.Length).Byte(d < 0 ? 0 : 1).Raw(mb);
			}
			throw new NotSupportedException(string.Format("TDS type 0x{0:X2} is not written by the stand-in", t.Type));
		}

		private TdsWriter Date(DateTime dt)
		{
			var days = (int)(dt.Date - new DateTime(1, 1, 1)).TotalDays;
			return Byte(days).Byte(days >> 8).Byte(days >> 16);
		}
	}

	/// <summary>
	/// An error a procedure or statement reports to the client (an ERROR token, class 16).
	/// </summary>
	public sealed class ProcedureException : Exception
	{
		public ProcedureException(string message, int number = 50000) : base(message)
		{
			Number = number;
		}

		public int Number { get; private set; }
	}
}
