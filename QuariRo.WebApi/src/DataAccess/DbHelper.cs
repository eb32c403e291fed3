/*
 * Static helpers shared by the data-access classes. They read the connection string from
 * configuration and open connections. They build typed SqlParameter objects that turn null or
 * empty input into DBNull and reject malformed GUID or integer text. They also read nullable
 * column values from a SqlDataReader, interpret a stored procedure's return code and error
 * message, and log commands at debug level. AddReturnValueParameter and
 * AddReturnErrMessageParameter create the two parameters that CheckReturnValue reads after
 * execution.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using QuariRo.WebApi.Exceptions;
using NLog;
using System.Threading.Tasks;

namespace QuariRo.WebApi.DataAccess
{
    public static class DbHelper
    {
        /// <summary>
        /// Name of the connection-string entry in configuration. GetConnectionString also uses it
        /// as the user id when the entry gives none.
        /// </summary>
        private const string ConnStringParamName = "a28";

        public static void DebugLogTo(this SqlCommand cmd, Logger log)
        {
            if (!log.IsDebugEnabled)
                return;

            StringBuilder sb = new StringBuilder().Append(string.Format("SQL {0}", cmd.CommandText));
            var prms = new System.Collections.Generic.List<string>();
            foreach (SqlParameter p in cmd.Parameters)
                prms.Add(string.Format("{0}: '{1}'", p.ParameterName.Replace("@", ""), p.Value));

            sb.Append(string.Format("({0})", string.Join(", ", prms.ToArray())));

            log.Debug(sb);
        }

        public static string GetConnectionString()
        {
            string connString = ConfigurationManager.ConnectionStrings[ConnStringParamName].ConnectionString;

            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(connString);
            // This applies only under SQL authentication: an empty UserID or Password is filled
            // in, and the string is rebuilt through the builder. With integrated security the
            // configured string is returned unchanged.
            if (!csb.IntegratedSecurity)
            {
                if (csb.UserID == string.Empty) csb.UserID = ConnStringParamName;
                if (csb.Password == string.Empty) csb.Password = "DB_PASSWORD_PLACEHOLDER";

                connString = csb.ConnectionString;
            }

            return connString;
        }

        /// <summary>
        /// The default empty connStr means the configured connection string. The connection comes
        /// back already open, and the caller owns it and must dispose it, as GetParam does with
        /// using.
        /// </summary>
        public static SqlConnection OpenConnection(string connStr = "")
        {
            if (connStr == "")
                connStr = GetConnectionString();

            var cn = new SqlConnection(connStr);

            // Return the open connection
            cn.Open();
            return cn;
        }

        /// <summary>
        /// Добавляет параметр для хранения возвращаемого хранимой процедурой Return Values значения.
        /// </summary>
        /// <param name="cmd">Объект SqlCommand, для которого создается параметр</param>
        /// <param name="name">Имя параметра</param>
        /// <returns>Созданный параметр SQL Server</returns>
        public static SqlParameter AddReturnValueParameter(this SqlCommand cmd, string name = "@SpReturnValue")
        {
            // The ReturnValue direction receives the integer from the procedure's RETURN
            // statement, which CheckReturnValue reads after execution.
            var prm = new SqlParameter(name, SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            return cmd.Parameters.Add(prm);
        }

        /// <summary>
        /// Добавляет параметр для хранения создаваемого хранимой процедурой сообщения об ошибке.
        /// </summary>
        /// <param name="cmd">Объект SqlCommand, для которого создается параметр</param>
        /// <param name="name">Имя параметра</param>
        /// <returns>Созданный параметр SQL Server</returns>
        public static SqlParameter AddReturnErrMessageParameter(this SqlCommand cmd, string name = "@ErrorMessage")
        {
            // InputOutput with an initial DBNull, so the procedure starts with no message and can
            // write up to 255 characters. CheckReturnValue uses its value as the exception text.
            var prm = new SqlParameter(name, SqlDbType.NVarChar, 255) { Direction = ParameterDirection.InputOutput, Value = DBNull.Value };
            return cmd.Parameters.Add(prm);
        }

        public static SqlParameter CreateUserNameParameter(string userName)
        {
            return new SqlParameter("@UserName", ConvertNull(userName));
        }

        /// <summary>
        /// null or "" gives DBNull. Text that Guid.TryParse rejects, such as "abc", throws
        /// IdFormatException carrying the parameter name and value. Otherwise the parsed Guid is
        /// used, so any layout Guid.TryParse accepts is allowed.
        /// </summary>
        public static SqlParameter CreateIdParameterWithValue(string prmName, string value, ParameterDirection direction = ParameterDirection.Input)
        {
            var prm = new SqlParameter(prmName, SqlDbType.UniqueIdentifier) { Direction = direction };

            if (!string.IsNullOrEmpty(value))
            {
                Guid guid;
                if (!Guid.TryParse(value, out guid))
                    throw new IdFormatException(prmName, value);

                prm.Value = guid;
            }
            else
                prm.Value = DBNull.Value;

            return prm;
        }

        /// <summary>
        /// Создает параметр с целочисленным значением, обозначающим номер объекта
        /// </summary>
        /// <param name="prmName">Имя параметра</param>
        /// <param name="value">Значение. Не число - null/Nothing, число >= 0.</param>
        /// <param name="direction">Направление параметра</param>
        /// <returns>Готовый к использованию объект SqlParameter с заполненным значением</returns>
        public static SqlParameter CreateObjectNumberParameterWithValue(string prmName, int? value, ParameterDirection direction = ParameterDirection.Input)
        {
            var prm = new SqlParameter(prmName, SqlDbType.Int) { Direction = direction };

            if (value.HasValue)
                prm.Value = value.Value;
            else
                prm.Value = DBNull.Value;

            return prm;
        }

        /// <summary>
        /// This is the integer counterpart of CreateIdParameterWithValue. null or "" gives DBNull,
        /// and "12" gives 12. " -5" gives -5, because int.TryParse accepts surrounding whitespace
        /// and a sign. "12a" or a number beyond the Int32 range throws IdFormatException.
        /// </summary>
        public static SqlParameter CreateObjectNumberParameterWithStringValue(string prmName, string value, ParameterDirection direction = ParameterDirection.Input)
        {
            var prm = new SqlParameter(prmName, SqlDbType.Int) { Direction = direction };

            if (!string.IsNullOrEmpty(value))
            {
                int number;
                if (!int.TryParse(value, out number))
                    throw new IdFormatException(prmName, value);

                prm.Value = number;
            }
            else
                prm.Value = DBNull.Value;

            return prm;
        }

        /// <summary>
        /// Добавляет в коллекцию SqlCommand.Parameters параметр типа UniqueIdentifier
        /// </summary>
        /// <param name="cmd">Объект SqlCommand, для которого добавляется параметр</param>
        /// <param name="prmName">Имя параметра</param>
        /// <param name="value">Значение. Гуид в текстовом формате или null/Nothing/""</param>
        /// <param name="direction">Направление параметра</param>
        /// <returns>Готовый к использованию объект SqlParameter с заполненным значением</returns>
        public static SqlParameter AddIdParameterWithValue(this SqlCommand cmd, string prmName, string value, ParameterDirection direction = ParameterDirection.Input)
        {
            return cmd.Parameters.Add(CreateIdParameterWithValue(prmName, value, direction));
        }

        /// <summary>
        /// Returns DBNull for both null and DBNull and passes every other value through unchanged.
        /// An empty nullable value type arrives boxed as null, so it also becomes DBNull. A
        /// parameter whose Value is null is not sent as SQL NULL, which is why the builders below
        /// route values through this method.
        /// </summary>
        public static object ConvertNull(object value)
        {
            if (value == null || value == DBNull.Value)
                return DBNull.Value;

            return value;
        }

        public static SqlParameter CreateParameterWithValue(string name, SqlDbType type, object value, int? size = null)
        {
            var prm = new SqlParameter(name, type);
            // Size is set only when given; otherwise SqlClient works it out from the type and
            // value.
            if (size.HasValue) prm.Size = size.Value;

            prm.Value = ConvertNull(value);
            
            return prm;
        }

        public static SqlParameter CreateOutputParameter(string name, SqlDbType type)
        {
            return new SqlParameter(name, type) { Direction = ParameterDirection.Output };
        }

        public static SqlParameter AddParameterWithValue(this SqlCommand cmd, string name, SqlDbType type, object value, int? size = null)
        {
            return cmd.Parameters.Add(CreateParameterWithValue(name, type, value, size));
        }

        /// <summary>
        /// Выполняет анализ кода, возвращаемого хранимой процедурой, и возвращается соответствующий код сбоя или исключения БД.
        /// </summary>
        /// <param name="returnValueParameter">Parameter с кодом</param>
        /// <param name="errorMessageParameter">Parameter с сообщением об ошибке</param>
        public static bool CheckReturnValue(SqlParameter returnValueParameter, SqlParameter errorMessageParameter)
        {
            // A null value throws ScApiException. DBNull is not null, so it reaches
            // Convert.ToInt32, which throws; that error is then wrapped as a parse failure, with
            // the original kept as the inner exception.
            object value = returnValueParameter.Value;
            if (value == null)
                throw new ScApiException("Хранимая процедура не вернула код результата");

            int returnCode;
            try { returnCode = Convert.ToInt32(value); }
            catch (Exception ex)
            {
                throw new ScApiException(string.Format("Не удалось разобрать код ответа хранимой процедуры: {0}", value), ex);
            }

            // 0 returns true and 1000 returns false, so the caller must handle 1000 itself. Any
            // other code throws ScApiValidationException with the procedure's message and the
            // code. For example, code 50 with no message produces the fallback text naming code
            // 50.
            switch (returnCode)
            {
                case 1000:
                    return false;

                case 0:
                    return true;

                default:
                    // A null or DBNull value both give an empty string here, which selects the
                    // fallback message.
                    string msg = (errorMessageParameter.Value ?? String.Empty).ToString();
                    if (string.IsNullOrEmpty(msg))
                        msg = string.Format("Был возвращен код ошибки {0} без поясняющего сообщения", returnCode);

                    throw new ScApiValidationException(msg, returnCode);
            }
        }

        /// <summary>
        /// Maps each column name to its ordinal in one pass over FieldCount, so readers such as
        /// CustomerDao can look columns up by name.
        /// </summary>
        public static ColumnsDictionary FindColumnIndexes(IDataReader r)
        {
            var result = new ColumnsDictionary();
            for (var i = 0; i < r.FieldCount; i++)
            {
                result.Add(r.GetName(i), i);
            }

            return result;
        }

        public static int? GetNullableInt32(this SqlDataReader r, int index)
        {
            var fld = r.GetValue(index);
            // NULL, DBNull and blank or whitespace-only text all count as no value. Anything else
            // goes through Convert.ToInt32: "42" gives 42, a decimal 2.5 becomes 2 by
            // round-to-even, and non-numeric text throws FormatException.
            if (fld == null || fld == DBNull.Value || (fld is string s && s.Trim() == ""))
                return null;

            return Convert.ToInt32(fld);
        }

        public static decimal? GetNullableDecimal(this SqlDataReader r, int index)
        {
            var fld = r.GetValue(index);
            if (fld == null || fld == DBNull.Value)
                return null;

            return Convert.ToDecimal(fld);
        }

        public static DateTime? GetNullableDateTime(this SqlDataReader r, int index)
        {
            var fld = r.GetValue(index);
            if (fld == null || fld == DBNull.Value)
                return null;

            // After the null check it calls GetDateTime, so the column must really be a date/time
            // type. Unlike the Convert-based readers, text is not converted.
            return r.GetDateTime(index);
        }

        public static bool? GetNullableBool(this SqlDataReader r, int index)
        {
            var fld = r.GetValue(index);
            if (fld == null || fld == DBNull.Value)
                return null;

            // Convert.ToBoolean returns a bit column as a bool and maps any non-zero number to
            // true. It parses the text "True" or "False" and throws for other text.
            return Convert.ToBoolean(fld);
        }

        public static string GetNullableString(this SqlDataReader r, int index)
        {
            var fld = r.GetValue(index);
            if (fld == null || fld == DBNull.Value)
                return null;

            // GetString requires a character column. A non-string column throws
            // InvalidCastException instead of being converted.
            return r.GetString(index);
        }

        /// <summary>
        /// Calls the scalar SQL function dbo.GetStringParameter with the name (null is sent as "")
        /// on a connection opened and disposed here. The result is turned into text; when isDecode
        /// is true, that text is passed through Utils.Codecs.XXDecode. A SQL NULL result arrives as
        /// DBNull, whose ToString gives "".
        /// </summary>
        public static async Task<string> GetParam(string paramName, bool isDecode = false)
        {
            using (var cnn = OpenConnection())
            {
                using (var cmd = cnn.CreateCommand())
                {
                    cmd.CommandText = "SELECT dbo.GetStringParameter(@ParamName)";
                    cmd.Parameters.AddWithValue("@ParamName", paramName ?? "");
                    try
                    {
                        var paramValue = await cmd.ExecuteScalarAsync();
                        
                        return isDecode ? Utils.Codecs.XXDecode(paramValue.ToString()) : paramValue.ToString();
                    }
                    catch (Exception ex)
                    {
                        // Failures from execution, conversion or decoding are rethrown as
                        // BadRequestException with only the original message, and the original
                        // exception is not kept. Connection failures happen before the try block
                        // and propagate unwrapped.
                        throw new BadRequestException(ex.Message);
                    }
                }
            }
        }
    }
}
