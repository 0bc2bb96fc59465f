/*
 * Computes the next integer id for a table as its current maximum plus one, using the
 * SqlQueries.GetMaxId template filled with the field and table names. The connection string is
 * read once, from the LocalDbConnection entry.
 */
using System;
using System.Configuration;
using System.Data;
using VelneTra.Dao;
using VelneTra.Server;

namespace VelneTra.Helpers
{
    public static class DataAccessHelper
    {
        private static string CONNECTION_STRING = ConfigurationManager.ConnectionStrings["LocalDbConnection"].ConnectionString;

        public static int GetNextId(string table, string identityField)
        {
            int id;
            var sql = string.Format(SqlQueries.GetMaxId, identityField, table);
            var obj = SqlCeHelper.ExecuteScalar(CONNECTION_STRING, CommandType.Text, sql);
            // An empty table gives a null or blank scalar, so numbering starts at 1.
            if (obj == null || string.IsNullOrWhiteSpace(obj.ToString()))
            {
                id = 1;
            }
            else
            {
                if (!int.TryParse(obj.ToString(), out id))
                {
                    throw new InvalidOperationException(string.Format("Invalid id value ({0}) in the table {1}!", identityField, table));
                }
                // For example, a stored maximum of 41 gives 42.
                id++;
            }
            return id;
        }
    }
}
