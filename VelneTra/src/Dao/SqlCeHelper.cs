/*
 * Static helpers over SQL Server Compact. Each execute method opens its own connection from the
 * given string, builds its command through CreateCommand, and disposes the connection when done.
 * ExecuteReader is the exception: its reader closes the connection. ExecuteInsertWithIdentity and
 * ExecuteNonQueryBatch run several commands on one connection, which the identity read and the
 * transaction need. CreateDatabaseIfMissing creates the file and runs a GO-separated script only
 * when the file was just made. The Get methods turn null and DBNull column values into fixed
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace VelneTra.Dao
{
    /// <summary>
    /// Runs SQL on the local SQL Server Compact database, one connection a call, and reads column
    /// values that may be DBNull.
    /// </summary>
    public static class SqlCeHelper
    {
        /// <summary>
        /// The reader owns its connection: disposing the reader closes it.
        /// </summary>
        public static SqlCeDataReader ExecuteReader(string connectionString, CommandType commandType, string sql, params SqlCeParameter[] parameters)
        {
            // Not in a using block, because the returned reader must keep this connection open.
            var connection = new SqlCeConnection(connectionString);
            try
            {
                connection.Open();
                return CreateCommand(connection, commandType, sql, parameters).ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                // A failed open or command creates no reader to close the connection, so it is
                // disposed here before the exception continues.
                connection.Dispose();
                throw;
            }
        }

        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string sql, params SqlCeParameter[] parameters)
        {
            using (var connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                return CreateCommand(connection, commandType, sql, parameters).ExecuteNonQuery();
            }
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string sql, params SqlCeParameter[] parameters)
        {
            using (var connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                return CreateCommand(connection, commandType, sql, parameters).ExecuteScalar();
            }
        }

        /// <summary>
        /// Inserts one row and returns the identity the database gave it.
        /// </summary>
        public static int ExecuteInsertWithIdentity(string connectionString, CommandType commandType, string sql, params SqlCeParameter[] parameters)
        {
            using (var connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                CreateCommand(connection, commandType, sql, parameters).ExecuteNonQuery();
                // @@IDENTITY is read on the same open connection straight after the insert, as it
                // reports the last identity generated in that session. Convert.ToInt32 throws if
                // the result is DBNull, for example when no identity value was generated. The null
                // parameter array is accepted because CreateCommand skips it.
                return Convert.ToInt32(CreateCommand(connection, CommandType.Text, "SELECT @@IDENTITY", null).ExecuteScalar());
            }
        }

        /// <summary>
        /// Inserts each row, a list of (column, value) pairs, into the table, all in one
        /// transaction. Rows may name different columns.
        /// </summary>
        public static void ExecuteNonQueryBatch(string connectionString, string table, IList<IList<Tuple<string, object>>> rows)
        {
            using (var connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var row in rows)
                    {
                        // Column names come from the row's tuples, and each value gets a parameter
                        // named after its column. For example, the row (Name, "A"), (Age, 5) for
                        // table T gives INSERT INTO [T] ([Name], [Age]) VALUES (@Name, @Age).
                        string sql = string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", table,
                            string.Join(", ", row.Select(c => "[" + c.Item1 + "]")),
                            string.Join(", ", row.Select(c => "@" + c.Item1)));
                        // Variant lets one parameter type carry whatever value type each column
                        // holds.
                        var parameters = row.Select(c => new SqlCeParameter("@" + c.Item1, SqlDbType.Variant) { Value = c.Item2 }).ToArray();
                        CreateCommand(connection, CommandType.Text, sql, parameters).ExecuteNonQuery();
                    }
                    // If any insert throws, Commit is not reached, and disposing the uncommitted
                    // transaction rolls back the rows inserted so far.
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Creates the database from its schema script, whose statements are separated by GO
        /// lines, unless the database file is already there.
        /// </summary>
        public static void CreateDatabaseIfMissing(string connectionString, string schemaFile)
        {
            try
            {
                // CreateDatabase throws a SqlCeException when the file exists, which is how an
                // existing database is detected.
                using (var engine = new SqlCeEngine(connectionString))
                    engine.CreateDatabase();
            }
            catch (SqlCeException ex)
            {
                // 25114: the database file already exists.
                if (ex.NativeError == 25114)
                    return;
                // Any other creation error is rethrown, and the schema script is then not run.
                throw;
            }
            // Multiline makes ^ and $ match at every line, so only a line holding uppercase GO
            // alone, with optional whitespace, splits the script. For example, "CREATE TABLE A
            // (...)", then a GO line, then "CREATE TABLE B (...)" yields two statements.
            foreach (string statement in Regex.Split(File.ReadAllText(schemaFile), @"^\s*GO\s*$", RegexOptions.Multiline))
            {
                // Whitespace-only pieces, such as the one after a final GO line, are skipped.
                if (statement.Trim().Length > 0)
                    ExecuteNonQuery(connectionString, CommandType.Text, statement);
            }
        }

        /// <summary>
        /// Null and DBNull both read as 0, so a missing number looks the same as a stored 0.
        /// </summary>
        public static int GetInt32(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        public static string GetString(object value)
        {
            return value == null || value == DBNull.Value ? null : value.ToString();
        }

        /// <summary>
        /// Gives null rather than a default date when the column holds no value.
        /// </summary>
        public static DateTime? GetDateTimeOrNull(object value)
        {
            return value == null || value == DBNull.Value ? null : Convert.ToDateTime(value);
        }

        public static decimal GetDecimal(object value)
        {
            return value == null || value == DBNull.Value ? decimal.Zero : Convert.ToDecimal(value);
        }

        /// <summary>
        /// Null and DBNull read as false; anything else goes through Convert.ToBoolean.
        /// </summary>
        public static bool getBoolean(object value)
        {
            return value != null && value != DBNull.Value && Convert.ToBoolean(value);
        }

        /// <summary>
        /// Parameters are added in array order. A null array adds none, as the identity query
        /// passes.
        /// </summary>
        private static SqlCeCommand CreateCommand(SqlCeConnection connection, CommandType commandType, string sql, SqlCeParameter[] parameters)
        {
            SqlCeCommand command = connection.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = sql;
            if (parameters != null)
                foreach (SqlCeParameter parameter in parameters)
                    command.Parameters.Add(parameter);
            return command;
        }
    }
}
