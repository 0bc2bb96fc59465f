using System;
using System.Configuration;
using System.IO;
using VelneTra.Dao;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelneTra.Tests
{
    /// <summary>
    /// The local database, created from the shipped schema in a temp folder as the start does.
    /// </summary>
    internal static class Database
    {
        internal static readonly string Folder = Path.Combine(Path.GetTempPath(), "velnetra-tests-" + Guid.NewGuid().ToString("N"));

        internal static string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["LocalDbConnection"].ConnectionString; }
        }

        static Database()
        {
            Directory.CreateDirectory(Folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", Folder);
            SqlCeHelper.CreateDatabaseIfMissing(ConnectionString, Path.Combine(AppContext.BaseDirectory, "Database", "VelneTra.sql"));
        }

        /// <summary>Touching this makes sure the database exists.</summary>
        internal static void Ensure()
        {
        }
    }
}
