using System;
using System.Data.SQLite;
using System.IO;
using GallaVo;
using Xunit;

namespace Tests.Support
{
    /// <summary>
    /// Installs the shipped configuration.xml and Schema.xml where GallaVo reads them
    /// (CommonApplicationData, /usr/share under Mono) and creates a fresh database from the schema
    /// through BLLDBMgr.CreateDB. The code's paths use backslashes: run with MONO_IOMAP=all.
    /// </summary>
    public class DataFixture
    {
        public static readonly string Root = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Fabrikam Labs", "Enterprise", "ZXP");

        /// <summary>The database connection string of the installed configuration.</summary>
        public string ConnectionString { get; }

        public DataFixture()
        {
            string shipped = Path.Combine(Path.GetDirectoryName(new Uri(typeof(DataFixture).Assembly.CodeBase).LocalPath), "data");
            Directory.CreateDirectory(Path.Combine(Root, "Common"));
            Directory.CreateDirectory(Path.Combine(Root, "Database"));
            // The first read turns configuration.xml into configuration.bin; start from the plain file.
            File.Delete(Path.Combine(Root, "Common", "configuration.bin"));
            File.Copy(Path.Combine(shipped, "configuration.xml"), Path.Combine(Root, "Common", "configuration.xml"), true);
            File.Copy(Path.Combine(shipped, "Schema.xml"), Path.Combine(Root, "Database", "Schema.xml"), true);
            ZBRFW.BLLXML.GetConfig(out _, out string cs, out _, out _, out _);
            ConnectionString = cs;
            CreateDatabase(cs);
        }

        /// <summary>Creates an empty database from Schema.xml, replacing any file there.</summary>
        public static void CreateDatabase(string connectionString)
        {
            File.Delete(DataSource(connectionString));
            using (var mgr = new ZBRFW.BLLDBMgr())
                mgr.CreateDB(connectionString);
        }

        /// <summary>A connection string for another database file beside the main one.</summary>
        public static string Beside(string fileName)
        {
            return "Data Source=" + Path.Combine(Root, "Database", fileName);
        }

        public static string DataSource(string connectionString)
        {
            return new SQLiteConnectionStringBuilder(connectionString).DataSource;
        }

        /// <summary>Opens a database with the password the code derives for it.</summary>
        public static SQLiteConnection Open(string connectionString)
        {
            var cn = new SQLiteConnection(connectionString + ";Password=" + DRAVIREX.SQLite3.dbPassword());
            cn.Open();
            return cn;
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DataFixture>
    {
    }
}
