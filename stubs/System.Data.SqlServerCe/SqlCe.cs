// Replacement for SQL Server Compact (System.Data.SqlServerCe), which is not served and runs on
// Windows only. It keeps the members the program calls and hands the work on to SQLite through
// Microsoft.Data.Sqlite; the few T-SQL forms the program's SQL and schema use are turned into
// SQLite's in Translate.
namespace System.Data.SqlServerCe
{
    using System.Collections;
    using System.Data.Common;
    using System.Globalization;
    using System.IO;
    using System.Text.RegularExpressions;
    using Microsoft.Data.Sqlite;

    public sealed class SqlCeConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        public SqlCeConnection(string connectionString)
        {
            Inner = new SqliteConnection("Data Source=" + FileName(connectionString));
        }

        /// <summary>The database file a connection string names, with |DataDirectory| resolved.</summary>
        internal static string FileName(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            string file = Convert.ToString(builder["Data Source"]);
            string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppContext.BaseDirectory;
            file = file.Replace("|DataDirectory|", dataDirectory + Path.DirectorySeparatorChar);
            return file.Replace('\\', Path.DirectorySeparatorChar);
        }

        public void Open()
        {
            try { Inner.Open(); }
            catch (SqliteException ex) { throw new SqlCeException(ex); }
        }

        internal SqlCeTransaction Transaction;

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(this);
        }

        public SqlCeTransaction BeginTransaction()
        {
            Transaction = new SqlCeTransaction(Inner.BeginTransaction());
            return Transaction;
        }

        public void Dispose() { Inner.Dispose(); }
    }

    public sealed class SqlCeTransaction : IDisposable
    {
        internal readonly SqliteTransaction Inner;

        internal SqlCeTransaction(SqliteTransaction inner)
        {
            Inner = inner;
        }

        public void Commit() { Inner.Commit(); }

        public void Dispose() { Inner.Dispose(); }
    }

    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>Creates the empty database file.</summary>
        public void CreateDatabase()
        {
            string file = SqlCeConnection.FileName(connectionString);
            if (File.Exists(file))
                throw new SqlCeException("The database file already exists: " + file, 25114);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            using (var connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                // Like SQL Server Compact, let a connection write while another one reads.
                using (var command = connection.Inner.CreateCommand())
                {
                    command.CommandText = "PRAGMA journal_mode=WAL";
                    command.ExecuteNonQuery();
                }
            }
        }

        public void Dispose() { }
    }

    public sealed class SqlCeParameter
    {
        public SqlCeParameter(string parameterName, SqlDbType dbType)
        {
            // SQLite takes the value's own type, so the declared type is not kept.
            ParameterName = parameterName;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }

    public sealed class SqlCeParameterCollection
    {
        private readonly SqliteCommand command;

        internal SqlCeParameterCollection(SqliteCommand command)
        {
            this.command = command;
        }

        /// <summary>
        /// The value is copied into the SQLite command when Add is called, so a Value set after Add
        /// is not used. SQL Server Compact instead keeps the parameter object and reads its Value
        /// when the command runs.
        /// </summary>
        public SqlCeParameter Add(SqlCeParameter parameter)
        {
            object value = parameter.Value;
            if (value == null)
                value = DBNull.Value;
            else if (value is Enum)
                value = Convert.ToInt32(value);
            command.Parameters.AddWithValue(parameter.ParameterName, value);
            return parameter;
        }
    }

    public sealed class SqlCeCommand : IDisposable
    {
        private readonly SqliteCommand inner;

        internal SqlCeCommand(SqlCeConnection connection)
        {
            inner = connection.Inner.CreateCommand();
            Parameters = new SqlCeParameterCollection(inner);
            if (connection.Transaction != null)
                inner.Transaction = connection.Transaction.Inner;
        }

        /// <summary>
        /// CommandType is stored but never read, so CommandText always runs as SQL. SQL Server
        /// Compact's TableDirect reads CommandText as a table name.
        /// </summary>
        public CommandType CommandType { get; set; }

        public string CommandText { get; set; }

        public SqlCeParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            Prepare();
            try { return inner.ExecuteNonQuery(); }
            catch (SqliteException ex) { throw new SqlCeException(ex); }
        }

        public object ExecuteScalar()
        {
            using (var reader = ExecuteReader(CommandBehavior.Default))
                return reader.Read() ? reader.GetValue(0) : null;
        }

        public SqlCeDataReader ExecuteReader(CommandBehavior behavior)
        {
            Prepare();
            try { return new SqlCeDataReader(inner.ExecuteReader(behavior)); }
            catch (SqliteException ex) { throw new SqlCeException(ex); }
        }

        public void Dispose() { inner.Dispose(); }

        private void Prepare()
        {
            inner.CommandText = Translate(CommandText);
            // SQL Server Compact matches parameter names whatever their case; SQLite does not.
            foreach (SqliteParameter parameter in inner.Parameters)
            {
                var used = Regex.Match(inner.CommandText, Regex.Escape(parameter.ParameterName) + @"\b", RegexOptions.IgnoreCase);
                if (used.Success)
                    parameter.ParameterName = used.Value;
            }
        }

        /// <summary>Turns the T-SQL forms of the program's SQL and schema into SQLite's.</summary>
        internal static string Translate(string sql)
        {
            // Only these four forms are rewritten. Any other T-SQL reaches SQLite as written and
            // is read by SQLite's rules, whereas SQL Server Compact parses its own dialect.
            sql = Regex.Replace(sql, @"\bGETDATE\(\)", "strftime('%Y-%m-%d %H:%M:%f','now','localtime')", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bDATEPART\(\s*year\s*,\s*([^)]+)\)", "CAST(strftime('%Y',$1) AS INTEGER)", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bint\s+IDENTITY\s*(\(\s*\d+\s*,\s*\d+\s*\))?\s+(NOT\s+NULL\s+)?PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
            return sql;
        }
    }

    /// <summary>A reader whose values come back as their columns' declared types.</summary>
    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteDataReader inner;

        internal SqlCeDataReader(SqliteDataReader inner)
        {
            this.inner = inner;
        }

        public override object GetValue(int ordinal)
        {
            object value = inner.GetValue(ordinal);
            Type type = GetFieldType(ordinal);
            if (value is DBNull || type.IsInstanceOfType(value))
                return value;
            if (type == typeof(object))
                // An expression such as MAX(id) has no declared type; SQL Server Compact gives an int.
                return value is long l && l >= int.MinValue && l <= int.MaxValue ? (int)l : value;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private string DeclaredType(int ordinal)
        {
            string type = inner.GetDataTypeName(ordinal).ToUpperInvariant();
            int size = type.IndexOf('(');
            return size < 0 ? type : type.Substring(0, size).Trim();
        }

        public override Type GetFieldType(int ordinal)
        {
            switch (DeclaredType(ordinal))
            {
                case "INT": case "INTEGER": case "SMALLINT": case "TINYINT": return typeof(int);
                case "BIGINT": return typeof(long);
                case "BIT": return typeof(bool);
                case "DATETIME": return typeof(DateTime);
                case "MONEY": case "NUMERIC": case "DECIMAL": return typeof(decimal);
                case "FLOAT": return typeof(double);
                case "REAL": return typeof(float);
                case "IMAGE": case "VARBINARY": case "BINARY": return typeof(byte[]);
                case "": return typeof(object);
                default: return typeof(string);
            }
        }

        public override DataTable GetSchemaTable()
        {
            var table = inner.GetSchemaTable();
            foreach (DataRow row in table.Rows)
                row["DataType"] = GetFieldType((int)row["ColumnOrdinal"]);
            return table;
        }

        public override bool Read() { return inner.Read(); }
        public override bool NextResult() { return inner.NextResult(); }
        public override void Close() { inner.Close(); }
        public override int FieldCount { get { return inner.FieldCount; } }
        public override bool HasRows { get { return inner.HasRows; } }
        public override bool IsClosed { get { return inner.IsClosed; } }
        public override int RecordsAffected { get { return inner.RecordsAffected; } }
        public override int Depth { get { return 0; } }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override string GetName(int ordinal) { return inner.GetName(ordinal); }
        public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
        public override string GetDataTypeName(int ordinal) { return inner.GetDataTypeName(ordinal); }
        public override bool IsDBNull(int ordinal) { return inner.IsDBNull(ordinal); }
        public override bool GetBoolean(int ordinal) { return (bool)Convert.ChangeType(GetValue(ordinal), typeof(bool)); }
        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
        public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
        public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override Guid GetGuid(int ordinal) { return inner.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override string GetString(int ordinal) { return (string)GetValue(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
                values[i] = GetValue(i);
            return count;
        }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SqlCeException : Exception
    {
        /// <summary>SQL Server Compact's number for a duplicate value in a unique index.</summary>
        private const int DuplicateKey = 25016;

        public SqlCeException(string message, int nativeError) : base(message)
        {
            NativeError = nativeError;
        }

        /// <summary>
        /// Apart from the two constraint failures, NativeError holds SQLite's primary error code,
        /// not a SQL Server Compact error number.
        /// </summary>
        internal SqlCeException(SqliteException inner) : base(inner.Message, inner)
        {
            // 1555 and 2067 are SQLite's primary key and unique constraint failures.
            NativeError = inner.SqliteExtendedErrorCode == 1555 || inner.SqliteExtendedErrorCode == 2067 ? DuplicateKey : inner.SqliteErrorCode;
        }

        public int NativeError { get; private set; }
    }
}
