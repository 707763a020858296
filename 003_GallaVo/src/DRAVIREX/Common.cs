using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using System.ServiceProcess;
using System.Reflection;
using System.Management;
using GallaVo;
using Logger = GallaVo.ObroRio.Logger;

namespace DRAVIREX
{
    /// <summary>
    /// The Common class contains functions and classes that all database types use.
    /// </summary>
    internal static class Common
    {
        #region "classes"

        /// <summary>
        /// This class describes the schema information of a database.
        /// This structure is meant to be populated with database information from earlier 
        /// version of our database and to be compared to the new version for changes.
        /// </summary>
        internal class TableSchema
        {
            /// <summary>
            /// the numeric position of the column
            /// </summary>
            public int cid;
            /// <summary>
            /// name of the column                                  
            /// </summary>
            public string cName;
            /// <summary>
            /// contains the data type of the column
            /// </summary>
            public string dataType;
            /// <summary>
            /// maximum length of the data in the column
            /// </summary>
            public int maxLen;
            /// <summary>
            /// is the data in the column nullable
            /// </summary>
            public bool nullable;
            /// <summary>
            /// default value for the column
            /// </summary>
            public string defaultValue;
            /// <summary>
            /// is the column the primary key
            /// </summary>
            public bool pKey;
        }

        /// <summary>
        /// This enumeration contains the different database types.
        /// </summary>
        internal enum DATABASE_TYPE
        {
            SQLClient,
            SQLite,
            Oracle
        }

        #endregion

        #region "functions"

        /// <summary>
        /// This function compares the version of the databse with the new version and 
        /// returns the result of the comparison.
        /// </summary>
        /// <param name="dbType">enumeration of the database type</param>
        /// <param name="dbClass">reference to the database class</param>
        /// <param name="connectionString">database connection string</param>
        /// <returns>0 = versions are the same
        /// 1 = newer version
        /// -1 = older version or error</returns>
        internal static int CompareSchemaVersions(DATABASE_TYPE dbType, object dbClass, string connectionString)
        {
            // Result stays -1 unless both version reads succeed and compareVersions runs, so a
            // thrown exception is reported the same as an older version.
            int returnValue = -1;
            DataSet ds = null;

            try
            {
                //create the string with password to connect to local database
                string passConnStr = String.Format("{0};Password={1}", connectionString, SQLite3.dbPassword());
                // Both versions start empty, so a failed read in getSchemaVersion passes an empty
                // string on to compareVersions.
                string newVersion = string.Empty;
                string currVersion = string.Empty;

                // The local SQLite database is always read with SQLite3's password, whatever
                // dbType is.
                using (System.Data.SQLite.SQLiteConnection sqlitecn = new System.Data.SQLite.SQLiteConnection(passConnStr))
                {
                    //Open the connection and get the schema version from the local db
                    sqlitecn.Open();
                    // The local connection is closed at the end of this block, before the
                    // reference database is queried.
                    currVersion = getSchemaVersion(DATABASE_TYPE.SQLite, sqlitecn);
                }

                //get the schema version from the new database
                switch (dbType)
                {
                    case DATABASE_TYPE.SQLClient:
                        newVersion = getSchemaVersion(Common.DATABASE_TYPE.SQLClient, ((SQLClient)dbClass).sql);
                        break;
                    case DATABASE_TYPE.SQLite:
                        newVersion = getSchemaVersion(Common.DATABASE_TYPE.SQLite, ((SQLite3)dbClass).sql);
                        break;
                    case DATABASE_TYPE.Oracle:
                        newVersion = getSchemaVersion(Common.DATABASE_TYPE.Oracle, ((Oracle)dbClass).sql);
                        break;
                }

                //compare the schema versions
                returnValue = compareVersions(newVersion, currVersion);
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                returnValue = -1;
            }
            finally
            {
                // ds is never assigned here, so this block never runs.
                if (ds != null)
                {
                    ds.Dispose();
                    ds = null;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// This method gets the schema version from a database. 
        /// </summary>
        /// <param name="dbType">is the database type</param>
        /// <param name="cn">is a reference to the database connection</param>
        /// <returns>version information</returns>
        private static string getSchemaVersion(DATABASE_TYPE dbType, object cn)
        {
            // An empty string is returned when the query fails or tblAdmin has no rows, and
            // callers treat that as "no version".
            string returnValue = string.Empty;
            Object da = null;
            DataSet ds = new DataSet();

            try
            {
                // Only the first row of tblAdmin is read, so the table is expected to hold a
                // single admin row.
                string queryString = "Select SchemaVersion From tblAdmin";
                switch (dbType)
                {
                    case DATABASE_TYPE.SQLClient:
                        SqlCommand sqlcmd = new SqlCommand(queryString);
                        da = new SqlDataAdapter(sqlcmd);
                        ((SqlDataAdapter)da).SelectCommand.Connection = (SqlConnection)cn;
                        ((SqlDataAdapter)da).Fill(ds);
                        break;
                    case DATABASE_TYPE.SQLite:
                        System.Data.SQLite.SQLiteCommand sqlitecmd = new System.Data.SQLite.SQLiteCommand(queryString);
                        da = new System.Data.SQLite.SQLiteDataAdapter(sqlitecmd);
                        ((System.Data.SQLite.SQLiteDataAdapter)da).SelectCommand.Connection = (System.Data.SQLite.SQLiteConnection)cn;
                        ((System.Data.SQLite.SQLiteDataAdapter)da).Fill(ds);
                        break;
                    case DATABASE_TYPE.Oracle:
                        global::Oracle.DataAccess.Client.OracleCommand oraclecmd = new global::Oracle.DataAccess.Client.OracleCommand(queryString);
                        da = new global::Oracle.DataAccess.Client.OracleDataAdapter(oraclecmd);
                        ((global::Oracle.DataAccess.Client.OracleDataAdapter)da).SelectCommand.Connection = (global::Oracle.DataAccess.Client.OracleConnection)cn;
                        ((global::Oracle.DataAccess.Client.OracleDataAdapter)da).Fill(ds);
                        break;
                }

                // The ds != null check always passes because ds is created above; Tables[0] exists
                // only after a successful Fill. If Fill threw, there is no table and the code goes
                // straight to the catch.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    returnValue = ds.Tables[0].Rows[0]["SchemaVersion"].ToString();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the caller gets an empty version rather than an
                // exception.
                Logger.WriteToLog(ex.Message, Logger.LogLevel.Error);
            }
            finally
            {
                if (ds != null)
                {
                    ds.Dispose();
                    ds = null;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// This method sets the version information in the database of the database class.
        /// </summary>
        /// <param name="dbType">is the database type</param>
        /// <param name="dbClass">is a reference to the database class</param>
        /// <param name="version">is the schema version to set</param>
        /// <returns>true or false - true if version was updated
        /// false if version was not updated</returns>
        private static bool setSchemaVersion(DATABASE_TYPE dbType, object dbClass, string version)
        {
            bool returnValue = false;
            int rows = 0;

            try
            {
                // Single quotes are doubled so the version stays inside the SQL string literal.
                // For example, 1'2 becomes '1''2'. The update has no WHERE clause, so it changes
                // every row in tblAdmin.
                string queryString = string.Format("Update tblAdmin Set SchemaVersion = '{0}'", version == null ? null : version.Replace("'", "''"));

                switch (dbType)
                {
                    case DATABASE_TYPE.SQLClient:
                        ((SQLClient)dbClass).BeginTransaction(IsolationLevel.ReadCommitted);
                        rows = ((SQLClient)dbClass).ExecuteNonQuery(queryString);
                        break;
                    case DATABASE_TYPE.SQLite:
                        ((SQLite3)dbClass).BeginTransaction(IsolationLevel.ReadCommitted);
                        rows = ((SQLite3)dbClass).ExecuteNonQuery(queryString);
                        break;
                    case DATABASE_TYPE.Oracle:
                        ((Oracle)dbClass).BeginTransaction(IsolationLevel.ReadCommitted);
                        rows = ((Oracle)dbClass).ExecuteNonQuery(queryString);
                        break;
                }

                // When zero rows change, for example because tblAdmin is empty, the transaction is
                // not committed and the method returns false.
                if (rows > 0)
                {
                    switch (dbType)
                    {
                        case DATABASE_TYPE.SQLClient:
                            ((SQLClient)dbClass).CommitTransaction();
                            break;
                        case DATABASE_TYPE.SQLite:
                            ((SQLite3)dbClass).CommitTransaction();
                            break;
                        case DATABASE_TYPE.Oracle:
                            ((Oracle)dbClass).CommitTransaction();
                            break;
                    }
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                // The transaction begun above is not closed on this path, and the failure shows up
                // only as a false result.
                Logger.WriteToLog(ex.Message, Logger.LogLevel.Error);
            }

            return returnValue;
        }

        /// <summary>
        /// This function compares to version variables and returns a 
        /// value based on the comparison.
        /// </summary>
        /// <param name="currVer">is the current database version</param>
        /// <param name="newVer">is a the new database version</param>
        /// <returns>
        /// 0 versions are the same
        /// 1 newer version
        /// -1 older version
        /// </returns>
        private static int compareVersions(string currVer, string newVer)
        {
            // -1 is also the result when both strings are null or empty, so two missing versions
            // count as older, not as equal.
            int returnValue = -1;

            // A version that is present is treated as newer than a missing one.
            if (!string.IsNullOrEmpty(currVer) && string.IsNullOrEmpty(newVer))
            {
                //current version exists and new version does not exist
                returnValue = 1;
            }
            else if (string.IsNullOrEmpty(currVer) && !string.IsNullOrEmpty(newVer))
            {
                //current version does not exist while new version exists
                returnValue = -1;
            }
            else if (!string.IsNullOrEmpty(currVer) && !string.IsNullOrEmpty(newVer))
            {
                //both values exist so the comparison can be done
                //split the versions at the periods
                string[] currVersion = currVer.Split('.');
                string[] newVersion = newVer.Split('.');

                //break down the version to compare precedence of digit by digit
                //the version is using the major.minor.release format ex: 1.2.3
                Int16 currMajor = Convert.ToInt16(currVersion[0]);
                Int16 currMinor = Convert.ToInt16(currVersion[1]);
                Int16 currRelease = Convert.ToInt16(currVersion[2]);

                Int16 newMajor = Convert.ToInt16(newVersion[0]);
                Int16 newMinor = Convert.ToInt16(newVersion[1]);
                Int16 newRelease = Convert.ToInt16(newVersion[2]);

                //check the first digit in the version
                if (currMajor > newMajor)
                {
                    // Parts are compared numerically, so "1.10.0" is newer than "1.9.0", which a
                    // string comparison would get wrong.
                    returnValue = 1;
                }
                else if (currMajor < newMajor)
                {
                    returnValue = -1;
                }
                else
                {
                    //check the second digit in the version
                    if (currMinor > newMinor)
                    {
                        returnValue = 1;
                    }
                    else if (currMinor < newMinor)
                    {
                        returnValue = -1;
                    }
                    else
                    {
                        //check the third digit in the version
                        if (currRelease > newRelease)
                        {
                            returnValue = 1;
                        }
                        else if (currRelease < newRelease)
                        {
                            returnValue = -1;
                        }
                        else
                        {
                            returnValue = 0;
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// This function checks the new database against the local database(old version)
        /// and checks for changes
        /// </summary>
        /// <param name="dbType">is the database type</param>
        /// <param name="dbClass">is a reference to the database class</param>
        /// <param name="connectionString">database connection string</param>
        /// <returns>true false - true if database is updated</returns>
        internal static bool UpdateSchema(DATABASE_TYPE dbType, object dbClass, string connectionString)
        {
            // The result stays false if any step throws. It becomes true only after every table is
            // handled and the version is written.
            bool returnValue = false;

            //create the string with password to connect to local database
            string passConnStr = String.Format("{0};Password={1}", connectionString, SQLite3.dbPassword());

            // The local SQLite database is opened with SQLite3's password, whatever dbType is, as
            // in CompareSchemaVersions.
            using (System.Data.SQLite.SQLiteConnection sqlitecn = new System.Data.SQLite.SQLiteConnection(passConnStr))
            {
                try
                {
                    //open connection
                    sqlitecn.Open();

                    //tableNames contains the names of the tables in the prototype database
                    string[] tableNames = null;

                    // tableNames holds the tables of the reference database behind dbClass.sql. It
                    // is used below to decide whether a table must be created or only extended.
                    switch (dbType)
                    {
                        case DATABASE_TYPE.SQLClient:
                            //get the table names from the prototype db
                            getTableNames(DATABASE_TYPE.SQLClient, ((SQLClient)dbClass).sql, ref tableNames);
                            break;
                        case DATABASE_TYPE.SQLite:
                            //get the table names from the prototype db
                            getTableNames(DATABASE_TYPE.SQLite, ((SQLite3)dbClass).sql, ref tableNames);
                            break;
                        case DATABASE_TYPE.Oracle:
                            //get the table names from the prototype db
                            getTableNames(DATABASE_TYPE.Oracle, ((Oracle)dbClass).sql, ref tableNames);
                            break;
                    }

                    //goes through the tables in the old database to compare for 
                    //column differences
                    string[] oldTables = null;
                    // The loop walks the tables of the local SQLite database, which is the source
                    // of the schema to copy.
                    getTableNames(DATABASE_TYPE.SQLite, sqlitecn, ref oldTables);

                    // oldTables is never null here, because getTableNames either fills it or
                    // throws.
                    foreach (string tblName in oldTables)
                    {
                        // oldColNames gets the columns of the reference table. It stays null when
                        // GetSchema returns no table, and the null check further down handles that
                        // case.
                        Dictionary<string, TableSchema> oldColNames = null;

                        switch (dbType)
                        {
                            case DATABASE_TYPE.SQLClient:
                                // newTable is false here, so every dictionary value is null and
                                // only the column names are used.
                                getColumnNames(DATABASE_TYPE.SQLClient, ((SQLClient)dbClass).sql, tblName, ref oldColNames, false);
                                ((SQLClient)dbClass).BeginTransaction(IsolationLevel.ReadCommitted);
                                break;
                            case DATABASE_TYPE.SQLite:
                                getColumnNames(DATABASE_TYPE.SQLite, ((SQLite3)dbClass).sql, tblName, ref oldColNames, false);
                                ((SQLite3)dbClass).BeginTransaction(IsolationLevel.ReadCommitted);
                                break;
                            case DATABASE_TYPE.Oracle:
                                getColumnNames(DATABASE_TYPE.Oracle, ((Oracle)dbClass).sql, tblName, ref oldColNames, false);
                                ((Oracle)dbClass).BeginTransaction(IsolationLevel.ReadCommitted);
                                break;
                        }

                        //get the column names and schema of the table from the local database
                        Dictionary<string, TableSchema> newColNames = null;
                        // newTable is true here, so the full column schema is kept;
                        // buildCreateCommand and buildAlterCommand need it.
                        getColumnNames(DATABASE_TYPE.SQLite, sqlitecn, tblName, ref newColNames, true);

                        //build a create query if a table does not exist in the prototype database
                        //this way when the application starts, it will add a table that is missing which 
                        //is how a new table is created in the schema
                        StringBuilder queryString = null;
                        // Table names are matched with ordinal, case-insensitive equality, so a
                        // difference only in case still finds the existing table.
                        if (!Array.Exists(tableNames, delegate(string s) { return s.Equals(tblName, StringComparison.OrdinalIgnoreCase); }))
                        {
                            //old table not found in new table list
                            Logger.WriteToLog(string.Format("Table {0} does not exist in old database", tblName), Logger.LogLevel.Debug);
                            //build the create query                           
                            queryString = buildCreateCommand(tblName, newColNames);
                            try
                            {
                                if (queryString != null)
                                {
                                    switch (dbType)
                                    {
                                        case DATABASE_TYPE.SQLClient:
                                            ((SQLClient)dbClass).ExecuteNonQuery(queryString.ToString());
                                            break;
                                        case DATABASE_TYPE.SQLite:
                                            ((SQLite3)dbClass).ExecuteNonQuery(queryString.ToString());
                                            break;
                                        case DATABASE_TYPE.Oracle:
                                            ((Oracle)dbClass).ExecuteNonQuery(queryString.ToString());
                                            break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                                // The exception is rethrown so the outer catch sets the result to
                                // false and the version is not written.
                                throw;
                            }
                        }
                        else
                        {
                            //go through the new column names 
                            foreach (KeyValuePair<string, TableSchema> kp in newColNames)
                            {
                                //check to see if the column name exists in the old database
                                //if not, then we need to add the column
                                if (oldColNames == null || !oldColNames.ContainsKey(kp.Key))
                                {
                                    //the column does not exist so create the alter command
                                    Logger.WriteToLog(string.Format("Missing Column Name:{0}", kp.Key), Logger.LogLevel.Debug);
                                    // ALTER statements run one column at a time, inside this
                                    // table's transaction.
                                    queryString = buildAlterCommand(tblName, kp);
                                    try
                                    {
                                        //execute the query
                                        if (queryString != null)
                                        {
                                            switch (dbType)
                                            {
                                                case DATABASE_TYPE.SQLClient:
                                                    ((SQLClient)dbClass).ExecuteNonQuery(queryString.ToString());
                                                    break;
                                                case DATABASE_TYPE.SQLite:
                                                    ((SQLite3)dbClass).ExecuteNonQuery(queryString.ToString());
                                                    break;
                                                case DATABASE_TYPE.Oracle:
                                                    ((Oracle)dbClass).ExecuteNonQuery(queryString.ToString());
                                                    break;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                                        // The exception is rethrown so the outer catch stops the
                                        // whole update before the version is saved.
                                        throw;
                                    }
                                }
                            }
                        }

                        switch (dbType)
                        {
                            case DATABASE_TYPE.SQLClient:
                                ((SQLClient)dbClass).CommitTransaction();
                                break;
                            case DATABASE_TYPE.SQLite:
                                ((SQLite3)dbClass).CommitTransaction();
                                break;
                            case DATABASE_TYPE.Oracle:
                                ((Oracle)dbClass).CommitTransaction();
                                break;
                        }
                    }

                    // This point is reached only when every table was created or extended without
                    // an exception.
                    returnValue = true;

                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    returnValue = false;
                }

                // The version is written only after the full schema pass succeeded, so a failed
                // pass leaves the old version and the same update can run again.
                if (returnValue)
                {
                    //save the schema version of the local database after the conversion is finished
                    string newVersion = getSchemaVersion(DATABASE_TYPE.SQLite, sqlitecn);
                    // The overall result follows the version update, so an empty tblAdmin makes it
                    // false even though the schema changes were committed.
                    returnValue = setSchemaVersion(dbType, dbClass, newVersion);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// This function gets the table names of the database based on the 
        /// database type that is being used.
        /// </summary>
        /// <param name="dbType">is the database type</param>
        /// <param name="conn">is a reference the the database connection object</param>
        /// <param name="tableNames">array of strings that will hold the table names</param>
        private static void getTableNames(DATABASE_TYPE dbType, object conn, ref string[] tableNames)
        {
            // The caller's array is replaced only once GetSchema returns. There is no catch here,
            // so errors go to the caller.
            DataTable dt = null;

            try
            {
                switch (dbType)
                {
                    case DATABASE_TYPE.SQLClient:
                        dt = ((SqlConnection)conn).GetSchema("Tables");
                        break;
                    case DATABASE_TYPE.SQLite:
                        dt = ((System.Data.SQLite.SQLiteConnection)conn).GetSchema("Tables");
                        break;
                    case DATABASE_TYPE.Oracle:
                        dt = ((global::Oracle.DataAccess.Client.OracleConnection)conn).GetSchema("Tables");
                        break;
                }

                //the GetSchema command lists the catalog, scheme, and table name
                //we only want to store the table name
                tableNames = new string[dt.Rows.Count];
                int cnt = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    tableNames[cnt++] = dr["table_name"].ToString();
                }
            }
            finally
            {
                if (dt != null)
                {
                    dt.Dispose();
                    dt = null;
                }
            }
        }

        /// <summary>
        /// This function gets the column names for a specified table in the database
        /// based on the database type that is being used.
        /// </summary>
        /// <param name="dbType">is the database type</param>
        /// <param name="conn">is a reference to the database connection object</param>
        /// <param name="tableName">is the table name to get the column names of</param>
        /// <param name="columnNames">Dictionary contains the list of columns in the table</param>
        /// <param name="newTable">is the table a new table</param>
        private static void getColumnNames(DATABASE_TYPE dbType, object conn, string tableName, ref Dictionary<string, TableSchema> columnNames, bool newTable)
        {
            DataTable dt = null;

            try
            {
                switch (dbType)
                {
                    case DATABASE_TYPE.SQLClient:
                        // The restriction array puts the table name in the third slot; the first
                        // two, catalog and schema, are left null.
                        dt = ((SqlConnection)conn).GetSchema("Columns", new string[] { null, null, tableName });
                        break;
                    case DATABASE_TYPE.SQLite:
                        dt = ((System.Data.SQLite.SQLiteConnection)conn).GetSchema("Columns", new string[] { null, null, tableName });
                        break;
                    case DATABASE_TYPE.Oracle:
                        dt = ((global::Oracle.DataAccess.Client.OracleConnection)conn).GetSchema("Columns", new string[] { null, tableName });
                        break;
                }

                // The dictionary is created only when GetSchema returned a table, so columnNames
                // is left unchanged otherwise.
                if (dt != null)
                {
                    //add the column names in this table to the dictionary
                    columnNames = new Dictionary<string, TableSchema>();

                    //create a new schema instance to hold the local database info
                    TableSchema schema = null;

                    //the GetSchema method for the columns of a table produces a list of
                    //the columns in the table
                    foreach (DataRow dr in dt.Rows)
                    {
                        //if the table is being added to the prototype sql db and must be recreated locally, the schema must be obtained
                        if (newTable)
                        {
                            schema = new TableSchema();
                            // The fields are read by column position in the row returned by the
                            // SQLite provider's Columns collection, so these positions hold only
                            // for that provider. This is why callers pass true only for the local
                            // SQLite connection.
                            schema.cid = Convert.ToInt32(dr.ItemArray[6]);
                            schema.cName = Convert.ToString(dr.ItemArray[3]);
                            schema.dataType = Convert.ToString(dr.ItemArray[11]);
                            schema.maxLen = Convert.ToInt32(dr.ItemArray[13]);
                            schema.nullable = Convert.ToBoolean(dr.ItemArray[10]);
                            schema.defaultValue = Convert.ToString(dr.ItemArray[8]);
                            schema.pKey = Convert.ToBoolean(dr.ItemArray[27]);

                            Logger.WriteToLog(string.Format("cid:{0}, name:{1}, type:{2}, max length:{3}, nullable:{4}, default value:{5}, primary key:{6}", dr.ItemArray[6], dr.ItemArray[3], dr.ItemArray[11], dr.ItemArray[13], dr.ItemArray[10], dr.ItemArray[8], dr.ItemArray[27]), Logger.LogLevel.Debug);
                        }

                        // Dictionary.Add throws on a duplicate column name, for example when the
                        // same table name appears in two schemas.
                        columnNames.Add(dr["column_name"].ToString(), schema);
                    }
                }
            }
            finally
            {
                if (dt != null)
                {
                    dt.Dispose();
                    dt = null;
                }
            }
        }

        /// <summary>
        /// This function builds the create command string when a table does not exist in the
        /// old database and must be recreated. 
        /// </summary>
        /// <param name="tableName">table name to recreate</param>
        /// <param name="schema">dictionary containing the database schema</param>
        /// <returns>StringBuilder containing the create table string</returns>
        private static StringBuilder buildCreateCommand(string tableName, Dictionary<string, TableSchema> schema)
        {
            StringBuilder createStr = new StringBuilder();
            try
            {
                // pkKeyAtEnd is set when there is any key column and cleared again when a single
                // key column is marked inline below.
                bool pkKeyAtEnd = false;
                List<string> pkKeys = new List<string>();

                foreach (KeyValuePair<string, TableSchema> kp in schema)
                {
                    if (kp.Value.pKey)
                    {
                        pkKeys.Add(kp.Value.cName);
                    }
                }

                if (pkKeys.Count > 0)
                {
                    pkKeyAtEnd = true;
                }

                createStr.Append(String.Format("CREATE TABLE {0}", tableName));
                createStr.Append(" (");

                // cnt counts down so that a comma is written after every column except the last.
                // For three columns the values after the decrement are 2, 1 and 0.
                int cnt = schema.Count;
                foreach (KeyValuePair<string, TableSchema> kp in schema)
                {
                    --cnt;
                    string nullable = "Not Null";
                    if (kp.Value.nullable)
                    {
                        nullable = "Null";
                    }

                    string dataType = string.Empty;
                    // The length is added for any type name containing "var", such as varchar or
                    // nvarchar, so varchar with maxLen 50 becomes varchar(50).
                    if (Regex.IsMatch(kp.Value.dataType, @"(var|nvar)", RegexOptions.IgnoreCase))
                    {
                        dataType = string.Format("{0}({1})", kp.Value.dataType, kp.Value.maxLen);
                    }
                    else
                    {
                        dataType = kp.Value.dataType;
                    }

                    createStr.Append(String.Format("{0} {1}", kp.Value.cName, dataType));

                    if (!string.IsNullOrEmpty(kp.Value.defaultValue))
                    {
                        // The default value is inserted as raw SQL text, so it must already be a
                        // valid literal or expression for the target database.
                        createStr.Append(String.Format(" Default {0}", kp.Value.defaultValue));
                    }

                    createStr.Append(String.Format(" {0}", nullable));

                    // With exactly one key column, the key is declared inline on that column.
                    if (kp.Value.pKey && (pkKeys.Count == 1))
                    {
                        createStr.Append(" PRIMARY KEY");
                        pkKeyAtEnd = false;
                    }

                    if (cnt > 0)
                    {
                        createStr.Append(", ");
                    }
                }

                if (pkKeyAtEnd && (pkKeys.Count > 1))
                {
                    // A composite key is written as a table constraint named pk_ID that uses all
                    // key columns. With three key columns A, B and C, the result is
                    // PRIMARY KEY (A,B,C).
                    createStr.Append(String.Format(", CONSTRAINT pk_ID PRIMARY KEY ({0})", string.Join(",", pkKeys.ToArray())));
                }

                createStr.Append(")");
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return createStr;
        }

        /// <summary>
        /// This function builds the Alter table command for adding new columns to the old database table
        /// based on the schema of the new database
        /// </summary>
        /// <param name="tableName">is the table name</param>
        /// <param name="kp">is the schema that will be added to the old table</param>
        /// <returns>StringBuilder containing the Alter command</returns>
        private static StringBuilder buildAlterCommand(string tableName, KeyValuePair<string, TableSchema> kp)
        {
            StringBuilder alterStr = new StringBuilder();

            try
            {
                string nullable = "NOT NULL";
                if (kp.Value.nullable)
                {
                    nullable = "NULL";
                }

                string dataType = string.Empty;
                // As in buildCreateCommand, any type containing "var" gets a length here, so a
                // plain varchar column is added with its length.
                if (Regex.IsMatch(kp.Value.dataType, @"(var|nvar)", RegexOptions.IgnoreCase))
                {
                    dataType = string.Format("{0}({1})", kp.Value.dataType, kp.Value.maxLen);
                }
                else
                {
                    dataType = kp.Value.dataType;
                }

                // Only column definitions are added. Primary key flags are ignored when a column
                // is altered into an existing table.
                alterStr.Append(String.Format("Alter Table {0} Add {1} {2}", tableName, kp.Value.cName, dataType));

                if (!string.IsNullOrEmpty(kp.Value.defaultValue))
                {
                    alterStr.Append(String.Format(" Default {0}", kp.Value.defaultValue));
                }

                // A NOT NULL column added without a default may be rejected by the database when
                // the table already holds rows.
                alterStr.Append(String.Format(" {0}", nullable));

            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return alterStr;
        }

        #endregion
    }
}
