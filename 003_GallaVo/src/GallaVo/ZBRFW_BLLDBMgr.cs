/*
 * Creates a new SQLite database from an XML schema description and runs whole-database
 * maintenance: backup, restore and cleaning of record groups, schema version checks and updates,
 * and compaction. CreateDB builds every Create Table statement itself from the table and column
 * elements, then sends each one through a short-lived DALDBMgr. The other operations open one
 * DALDBMgr in a using block, forward their arguments and let it dispose at the end of the block,
 * so the DAL does the actual SQL work. Backup and Restore take a BACKUP_TYPE flag set and make one
 * DAL call per selected group, in a fixed order that differs between the two. Each operation logs
 * an exception with its full text at Error level and rethrows it with its original stack, so
 * callers still see the first failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.IO;
using System.Xml.Linq;
using DRAVIREX;
using GallaVo.ObroRio;

//---------------------------------------------------------------//
// Contains all ZBRFW VELNOVO Framework BLL routines.
//---------------------------------------------------------------//
namespace GallaVo
{
    //-----------------------------------------------------------//
    // Framework Interface
    //-----------------------------------------------------------//
    public partial class ZBRFW
    {
        //-------------------------------------------------------//
        // Database Manager Methods
        //-------------------------------------------------------//
        public class BLLDBMgr : IDisposable
        {
            //---------------------------------------------------//
            // Class Constructor(s)
            //---------------------------------------------------//
            public BLLDBMgr()
            {
                //-----------------------------------------------//
                // Initialize the embedded log4net Logger:
                //   The Logger is configured via info stored
                //   in the App.Config file of the Host process
                //-----------------------------------------------//
                InitLogger.Init();
            }
            //---------------------------------------------------//
            // Class Destructor
            //---------------------------------------------------//
            ~BLLDBMgr()
            {
                // The finalizer only calls Dispose, whose sole effect is GC.SuppressFinalize, so
                // finalization does no cleanup work.
                this.Dispose();
            }
            //---------------------------------------------------//
            public void CreateDB(string cnDest)
            {
                //--------------------------------------------------
                // If a DB password is needed, it can be selected
                // by using a concatenated string as noted below.
                // For i.e., to use the default ZXP DB password; 
                // ... in other words: Password ...
                //     <value>DataSource=C:\Customer\Source (SQLite)\SData.db;Password=<DB_PASSWORD></value>
                //--------------------------------------------------
                cnDest += ";Password=" + SQLite3.dbPassword();

                // From here on, cnDest carries the database password, and this extended string is
                // used both to open the connection and for every Create Table statement sent
                // through DoCmd.
                try
                {
                    //-----------------------------------------------
                    // Load the schema definition Xml file
                    //-----------------------------------------------
                    string schemaPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Fabrikam Labs\Enterprise\ZXP\Database\Schema.xml";
                    // The schema file is read from a fixed path under the machine-wide common
                    // application data folder. A missing or unreadable file throws here, before
                    // any connection is opened, and the outer handler logs and rethrows it.
                    string schemaXml = System.IO.File.ReadAllText(@schemaPath);

                    //-----------------------------------------------
                    // Parse the data
                    //-----------------------------------------------
                    XDocument xdoc = XDocument.Parse(schemaXml);

                    //-----------------------------------------------
                    // Get database type
                    //-----------------------------------------------
                    var databaseTypes = from db in xdoc.Elements().Elements("database_type") select db;
                    // Only database_type elements that are direct children of the root are read,
                    // and only the first one counts. Any value other than "SQLite3" throws
                    // NotImplementedException before a single table is built. If the element is
                    // absent, databaseType stays empty and creation goes ahead as SQLite with no
                    // check.
                    string databaseType = string.Empty;

                    if (databaseTypes.Count() > 0)
                    {
                        databaseType = databaseTypes.ElementAt(0).Value;

                        switch (databaseType)
                        {
                            case "SQLite3":
                                break;

                            default:
                                throw new NotImplementedException(string.Format("Support for {0} databases is not currently implemented", databaseType));
                        }
                    }

                    //-----------------------------------------------
                    // Get list of tables to create
                    //-----------------------------------------------
                    var tableList = from table in xdoc.Descendants("table") select table;
                    // Table elements are taken from anywhere in the document, in document order,
                    // and each one yields exactly one Create Table statement. The connection is
                    // opened with the password-extended string before the loop and stays open
                    // until every table has been processed.
                    using (SQLiteConnection connection = new SQLiteConnection(cnDest))
                    {
                        connection.Open();
                        StringBuilder tableSql;

                        foreach (var tbl in tableList)
                        {
                            // Every table element must have a name child. Without one, the Value
                            // access throws NullReferenceException outside the per-table try,
                            // which stops all the remaining tables and reaches the outer handler.
                            tableSql = new StringBuilder(string.Format("Create Table {0} (", tbl.Element("name").Value));

                            //-----------------------------------------------
                            // Add each columns to packet table Create 
                            //-----------------------------------------------
                            var columns = from column in tbl.Descendants("column") select column;
                            // colCount starts at the number of columns and is decremented before
                            // each column is written, so it reaches zero exactly on the last
                            // column. That decides between a trailing comma and the closing part
                            // of the statement: with three columns it goes 2, 1, 0.
                            int colCount = columns.Count();
                            // primaryKeys collects the names of columns marked as keys, but only
                            // when the table has more than one primary_key attribute. hasPk
                            // records that a "yes" was seen, and it is cleared again only in the
                            // single-key case.
                            string[] primaryKeys = null;
                            bool hasPk = false;

                            foreach (XElement col in columns)
                            {
                                colCount--;

                                //-----------------------------------------------
                                // Append the column name
                                //-----------------------------------------------
                                tableSql.Append(string.Format(" {0}", col.Value));

                                //-----------------------------------------------
                                // Append required column attribute(s)
                                //-----------------------------------------------
                                var primaryKeyAttribute = from pKey in tbl.Descendants("column").Attributes() where pKey.Name == "primary_key" select pKey;

                                // primaryKeyAttribute, declared just above, is a deferred query
                                // over every primary_key attribute on any column of this table,
                                // whatever its value, so primary_key="no" still raises the count.
                                // Count() re-runs the query at each use. The column element's text
                                // is its name, and its attributes are appended in XML order, so
                                // type, Not Null and Default appear in the sequence they are
                                // written.
                                if (col.HasAttributes)
                                {
                                    var attrs = col.Attributes();

                                    foreach (var attr in attrs)
                                    {
                                        switch (attr.Name.ToString())
                                        {
                                            case ("primary_key"):
                                                // Only the exact value "yes" marks a key. If the
                                                // table has two or more primary_key attributes, the
                                                // column name is added to primaryKeys, which grows
                                                // by one element each time, to build a composite key
                                                // at the end. If there is just one, an inline
                                                // PRIMARY KEY is added after the column's other
                                                // attributes.
                                                if (attr.Value.Equals("yes"))
                                                {
                                                    if (primaryKeyAttribute.Count() > 1)
                                                    {
                                                        if (primaryKeys == null) { primaryKeys = new string[1]; }
                                                        else { Array.Resize(ref primaryKeys, primaryKeys.Length + 1); }

                                                        primaryKeys[primaryKeys.GetUpperBound(0)] = col.Value.ToString();
                                                    }

                                                    hasPk = true;
                                                }
                                                break;

                                            case ("type"):
                                                // The type text is copied verbatim, so
                                                // type="INTEGER" appends " INTEGER".
                                                tableSql.Append(string.Format(" {0}", attr.Value));
                                                break;

                                            case ("allow_null"):
                                                // Only "no" adds Not Null. Any other value, or no
                                                // allow_null attribute at all, leaves the column
                                                // nullable.
                                                if (attr.Value.Equals("no")) { tableSql.Append(" Not Null"); }
                                                break;

                                            case ("default_value"):
                                                // The value "now" becomes an expression default, so
                                                // inserted rows get the current date and time. Any
                                                // other value is quoted as a literal, so
                                                // default_value="0" gives " Default '0'".
                                                if (attr.Value.Equals("now")) { tableSql.Append(" Default (DATETIME('now'))"); }
                                                else { tableSql.Append(string.Format(" Default '{0}'", attr.Value)); }
                                                break;
                                        }
                                    }
                                }

                                //-----------------------------------------------
                                // Add column delimiter
                                //-----------------------------------------------
                                if (colCount > 0)
                                {
                                    //-----------------------------------------------
                                    // Add single column primary key
                                    //-----------------------------------------------
                                    if (hasPk && primaryKeyAttribute.Count() == 1)
                                    {
                                        // In the single-key case, PRIMARY KEY follows all of the
                                        // column's attributes. For example, CardID with
                                        // primary_key="yes" and type="INTEGER" gives " CardID
                                        // INTEGER PRIMARY KEY,". Clearing hasPk keeps the phrase
                                        // off the columns that follow.
                                        tableSql.Append(" PRIMARY KEY");
                                        hasPk = false;
                                    }

                                    tableSql.Append(",");
                                }
                                else
                                {
                                    //-----------------------------------------------
                                    // Add multiple column primary key
                                    //-----------------------------------------------
                                    if (hasPk && primaryKeyAttribute.Count() > 1 && primaryKeys != null)
                                    {
                                        // In the composite case, on the last column, the
                                        // constraint is named after the second column's name and
                                        // lists the collected key columns in document order. With
                                        // QueueID and CardID marked "yes" followed by Status TEXT,
                                        // the tail reads " Status TEXT, CONSTRAINT pk_CardID
                                        // PRIMARY KEY (QueueID,CardID))". At least two columns
                                        // exist here because an element can carry only one
                                        // primary_key attribute.
                                        tableSql.Append(string.Format(", CONSTRAINT pk_{0} PRIMARY KEY (", columns.ElementAt(1).Value));

                                        for (int i = 0; i < primaryKeys.Length; i++)
                                        {
                                            if (i > 0) { tableSql.Append(","); }
                                            tableSql.Append(primaryKeys[i]);
                                        }

                                        tableSql.Append(")");
                                    }

                                    // This closes the column list, and it runs only on the last
                                    // column. A table with no column elements therefore sends an
                                    // unclosed "Create Table name (", which fails inside the
                                    // per-table try below.
                                    tableSql.Append(")");
                                }
                            }

                            //-----------------------------------------------
                            // Create the table
                            //-----------------------------------------------
                            try
                            {
                                // Each statement runs through its own DALDBMgr with the
                                // password-extended string. Any exception is discarded, so a table
                                // that cannot be created, for instance one that already exists, is
                                // skipped and the loop continues. Nothing reports which tables
                                // were actually made.
                                using (DALDBMgr dalDBMgr = new DALDBMgr())
                                {
                                    dalDBMgr.DoCmd(cnDest, tableSql.ToString());
                                }
                            }
                            catch (Exception)
                            { }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This handler sees only failures outside the per-table block, such as a
                    // missing schema file, bad XML, an unsupported database type or a failed
                    // connection open.
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            //---------------------------------------------------//
            public void Backup(BACKUP_TYPE type, string cnStrBkup)
            {
                try
                {
                    // The dateless overload passes empty start and end dates to the full overload.
                    // An exception from there is logged by that overload and again here before it
                    // reaches the caller.
                    Backup(type, cnStrBkup, "", "");
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            //---------------------------------------------------//
            public void Backup(BACKUP_TYPE type, string cnStrBkup, string startDate, string endDate)
            {
                try
                {
                    // One DALDBMgr serves every selected group. Each flag in type is tested on its
                    // own, so one call can back up several groups: Card | Job runs BackupCard and
                    // then BackupJob. Groups run in the order written here, and an exception in
                    // one skips all later ones. Admin takes no date range; the other groups
                    // receive startDate and endDate unchanged.
                    using (DALDBMgr dalDBMgr = new DALDBMgr())
                    {
                        //-------------------------------------------------------//
                        // Card
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.Admin) == BACKUP_TYPE.Admin)
                            dalDBMgr.BackupAdmin(cnStrBkup);

                        if ((type & BACKUP_TYPE.Alert) == BACKUP_TYPE.Alert)
                            dalDBMgr.BackupAlert(cnStrBkup, startDate, endDate);

                        if ((type & BACKUP_TYPE.AlertContact) == BACKUP_TYPE.AlertContact)
                            dalDBMgr.BackupAlertContact(cnStrBkup, startDate, endDate);

                        if ((type & BACKUP_TYPE.Card) == BACKUP_TYPE.Card)
                            dalDBMgr.BackupCard(cnStrBkup, startDate, endDate);
                        //-------------------------------------------------------//
                        // Job
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.Job) == BACKUP_TYPE.Job)
                            dalDBMgr.BackupJob(cnStrBkup, startDate, endDate);
                        //-------------------------------------------------------//
                        // Log
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.Log) == BACKUP_TYPE.Log)
                        {
                            // The Log flag covers three backups, run in the order event, printer
                            // and user.
                            dalDBMgr.BackupLogEvent(cnStrBkup, startDate, endDate);
                            dalDBMgr.BackupLogPrinter(cnStrBkup, startDate, endDate);
                            dalDBMgr.BackupLogUser(cnStrBkup, startDate, endDate);
                        }
                        //-------------------------------------------------------//
                        // Media
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.Media) == BACKUP_TYPE.Media)
                            dalDBMgr.BackupMedia(cnStrBkup, startDate, endDate);
                        //-------------------------------------------------------//
                        // Printer
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.Printer) == BACKUP_TYPE.Printer)
                            dalDBMgr.BackupPrinter(cnStrBkup, startDate, endDate);
                        //-------------------------------------------------------//
                        // Printer
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.PrinterGroup) == BACKUP_TYPE.PrinterGroup)
                            dalDBMgr.BackupPrinterGroup(cnStrBkup, startDate, endDate);
                        //-------------------------------------------------------//
                        // Queue
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.Queue) == BACKUP_TYPE.Queue)
                            dalDBMgr.BackupQueue(cnStrBkup, startDate, endDate);
                        //-------------------------------------------------------//
                        // User
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.User) == BACKUP_TYPE.User)
                            dalDBMgr.BackupUser(cnStrBkup, startDate, endDate);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            //---------------------------------------------------//
            public void Clean()
            {
                try
                {
                    // Empty start and end dates are passed to the full overload, which logs any
                    // failure before this handler logs it again.
                    Clean("", "");
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            //---------------------------------------------------//
            public void Clean(string startDate, string endDate)
            {
                try
                {
                    // Clean always covers alerts, jobs and logs, in that order, with the same
                    // range passed to each call. It takes no BACKUP_TYPE, and a failure on one
                    // kind leaves the later kinds uncleaned.
                    using (DALDBMgr dalDBMgr = new DALDBMgr())
                    {
                        //-------------------------------------------------------//
                        // Alert
                        //-------------------------------------------------------//
                        dalDBMgr.Clean(CLEAN_TYPE.Alert, startDate, endDate);
                        //-------------------------------------------------------//
                        // Job
                        //-------------------------------------------------------//
                        dalDBMgr.Clean(CLEAN_TYPE.Job, startDate, endDate);
                        //-------------------------------------------------------//
                        // Log
                        //-------------------------------------------------------//
                        dalDBMgr.Clean(CLEAN_TYPE.Log, startDate, endDate);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            //---------------------------------------------------//
            public void Restore(BACKUP_TYPE type, string cnStrBkup, bool overwrite)
            {
                try
                {
                    // overwrite is forwarded unchanged, together with empty start and end dates.
                    Restore(type, cnStrBkup, "", "", overwrite);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            //---------------------------------------------------//
            public void Restore(BACKUP_TYPE type, 
                string cnStrBkup, 
                string startDate, 
                string endDate, 
                bool overwrite)
            {
                try
                {
                    // Admin is tested with equality rather than as a flag, so it is restored only
                    // when type is exactly Admin; Admin | User restores users only. The other
                    // groups are flags and run in this fixed order, which differs from Backup:
                    // users first, then alerts and their contacts, cards, media, logs, printer
                    // groups before printers, queues, and jobs last. Each call receives the
                    // overwrite flag as given.
                    using (DALDBMgr dalDBMgr = new DALDBMgr())
                    {
                        //-------------------------------------------------------//
                        // Admin
                        //-------------------------------------------------------//
                        if (type == BACKUP_TYPE.Admin)
                            dalDBMgr.RestoreAdmin(cnStrBkup, overwrite);
                        //-------------------------------------------------------//
                        // User
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.User) == BACKUP_TYPE.User)
                            dalDBMgr.RestoreUser(cnStrBkup, startDate, endDate, overwrite);
                        //-------------------------------------------------------//
                        // Alert
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.Alert) == BACKUP_TYPE.Alert)
                            dalDBMgr.RestoreAlert(cnStrBkup, startDate, endDate, overwrite);

                        if ((type & BACKUP_TYPE.AlertContact) == BACKUP_TYPE.AlertContact)
                            dalDBMgr.RestoreAlertContact(cnStrBkup, startDate, endDate, overwrite);
                        //-------------------------------------------------------//
                        // Card
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.Card) == BACKUP_TYPE.Card)
                            dalDBMgr.RestoreCard(cnStrBkup, startDate, endDate, overwrite);
                        //-------------------------------------------------------//
                        // Media
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.Media) == BACKUP_TYPE.Media)
                            dalDBMgr.RestoreMedia(cnStrBkup, startDate, endDate, overwrite);
                        //-------------------------------------------------------//
                        // Log
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.Log) == BACKUP_TYPE.Log)
                        {
                            // The Log flag restores three logs in the order event, printer and
                            // user, all with the same range.
                            dalDBMgr.RestoreLogEvent(cnStrBkup, startDate, endDate, overwrite);
                            dalDBMgr.RestoreLogPrinter(cnStrBkup, startDate, endDate, overwrite);
                            dalDBMgr.RestoreLogUser(cnStrBkup, startDate, endDate, overwrite);
                        }

                        //-------------------------------------------------------//
                        // Printer
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.PrinterGroup) == BACKUP_TYPE.PrinterGroup)
                            dalDBMgr.RestorePrinterGroup(cnStrBkup, startDate, endDate, overwrite);

                        if ((type & BACKUP_TYPE.Printer) == BACKUP_TYPE.Printer)
                            dalDBMgr.RestorePrinter(cnStrBkup, startDate, endDate, overwrite);
                        //-------------------------------------------------------//
                        // Queue
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.Queue) == BACKUP_TYPE.Queue)
                        {
                            // A Queue restore also calls RestoreQueueCard, which receives only the
                            // overwrite flag and no date range.
                            dalDBMgr.RestoreQueue(cnStrBkup, startDate, endDate, overwrite);
                            dalDBMgr.RestoreQueueCard(cnStrBkup, overwrite);
                        }
                        //-------------------------------------------------------//
                        // Job
                        //-------------------------------------------------------//
                        if ((type & BACKUP_TYPE.Job) == BACKUP_TYPE.Job)
                            dalDBMgr.RestoreJob(cnStrBkup, startDate, endDate, overwrite);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            //---------------------------------------------------//
            public int CompareSchemaVersions(string connectionString)
            {
                int resCode = 0;

                try
                {
                    using (DALDBMgr dalMgr = new DALDBMgr())
                    {
                        // The value is returned exactly as the DAL reports it, and this layer
                        // gives it no meaning of its own.
                        resCode = dalMgr.CompareSchemaVersions(connectionString);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return resCode;
            }
            //---------------------------------------------------//
            public bool UpdateSchema(string connectionString)
            {
                bool resCode = false;

                try
                {
                    using (DALDBMgr dalMgr = new DALDBMgr())
                    {
                        // The DAL's result is passed through. A failure is logged and rethrown
                        // rather than turned into false.
                        resCode = dalMgr.UpdateSchema(connectionString);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;

                }

                return resCode;
            }
            //---------------------------------------------------//
            //---------------------------------------------------//
            public void Vacuum()
            {
                try
                {
                    using (DALDBMgr dalDBMgr = new DALDBMgr())
                    {
                        // No connection string is passed, so the DAL alone decides which database
                        // is compacted.
                        dalDBMgr.Vacuum();
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            //---------------------------------------------------//
            // IDisposable Implementation
            //---------------------------------------------------//
            public void Dispose()
            {
                // The class has no fields, so there is nothing to release, and each DALDBMgr is
                // disposed inside the method that created it. This call only keeps the finalizer
                // from running.
                GC.SuppressFinalize(this);
            }
            //---------------------------------------------------//
            void IDisposable.Dispose()
            {
                // Calls through IDisposable, including using blocks, land here. The public Dispose
                // runs and finalization is suppressed again, which has no further effect.
                Dispose();
                GC.SuppressFinalize(this);
            }
        }
    }
}
