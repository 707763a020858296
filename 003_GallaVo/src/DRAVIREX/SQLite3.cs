/*
 * Wraps a SQLite connection behind the same IDatabase calls as the Oracle class and also handles
 * database encryption. Open tries the connection. When SQLite reports the file as encrypted, Open
 * sets a key derived from Globals.S1, falls back to one derived from Globals.S1_Old, and then
 * re-keys to the current key. When the file opens with no password in the connection string, Open
 * encrypts it with ChangePassword. Static cnString and encrypted carry the chosen connection
 * string and the encryption state across instances. Commands use the stored transaction only while
 * IsTransactionValid holds.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using GallaVo.ObroRio;
using static GallaVo.ZBRFW;
using System.Text.RegularExpressions;

namespace DRAVIREX
{
    internal class SQLite3 : IDatabase, IDisposable
    {
        internal SQLiteConnection sql;
        /// <summary>
        /// Static and shared by all instances. It is set from the first non-empty constructor
        /// argument and later replaced by update() once a password is in play.
        /// </summary>
        private static string cnString = string.Empty;
        /// <summary>
        /// Set only after Open succeeds through the encrypted-file path. It tells later
        /// constructors that the cached string needs a password.
        /// </summary>
        private static bool encrypted = false;
        private SQLiteTransaction transaction;
        private SQLiteDataAdapter adapter;
        private SQLiteCommandBuilder cmdBuilder;

        #region IDatabase Methods
        public SQLite3(string connectionString)
        {
            try
            {
                if (string.IsNullOrEmpty(cnString))
                {
                    cnString = connectionString;
                }

                // The match is case-insensitive and checks anywhere in the string. When an earlier
                // instance found the file encrypted but the cached string has no password, the
                // string is rebuilt from config with the password added.
                if (encrypted && !Regex.IsMatch(cnString, "password", RegexOptions.IgnoreCase))
                {
                    cnString = update();
                }

                sql = new SQLiteConnection(cnString);
            }
            catch (SQLiteException se)
            {
                Logger.WriteToLog(se.ToString(), Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Does nothing, so this class releases its resources only through Close or Dispose.
        /// </summary>
        ~SQLite3()
        {
        }

        public void Open()
        {
            try
            {
                sql.Open();

                // Opening worked with no password in the string, so the file was not keyed.
                // ChangePassword on the open connection encrypts it with the current key, and
                // cnString is rebuilt so later connections supply that password.
                if (!Regex.IsMatch(cnString, "password", RegexOptions.IgnoreCase))
                {
                    update(false);
                    cnString = update();
                }
            }
            catch (SQLiteException se)
            {
                // An error message that contains "encrypted" is taken to mean the file needs a
                // key. SetPassword must be called before the connection opens again.
                if (Regex.IsMatch(se.Message, "encrypted", RegexOptions.IgnoreCase))
                {
                    update(true);
                    try
                    {
                        sql.Open();
                    }
                    catch (SQLiteException se1)
                    {
                        if (Regex.IsMatch(se1.Message, "encrypted", RegexOptions.IgnoreCase))
                        {
                            // The current key also failed, so the key derived from S1_Old is
                            // tried. If it works, the file is re-keyed to the current key right
                            // away so later opens need only the current key. An error thrown here
                            // leaves Open.
                            update_old(true);
                            sql.Open();
                            update(false);
                        }
                        else
                        {
                            throw;
                        }
                    }
                    // Reached after either key opens the file. The rebuilt connection string and
                    // the static flag let later instances connect directly.
                    cnString = update();
                    encrypted = true;
                }
                else
                {
                    throw;
                }
            }
        }

        public void Close()
        {
            try
            {
                Dispose();
            }
            catch
            {
            }
        }

        public void BeginTransaction(IsolationLevel isoLevel)
        {
            transaction = sql.BeginTransaction(isoLevel);
        }

        public void CommitTransaction()
        {
            if (transaction != null)
            {
                transaction.Commit();
            }
        }

        public void RollbackTransaction()
        {
            if (IsTransactionValid())
            {
                transaction.Rollback();
            }
        }

        public bool IsTransactionValid()
        {
            bool retVal = false;

            if (transaction != null && transaction.Connection != null)
            {
                retVal = true;
            }

            return retVal;
        }

        public DataSet FillDataSet(string sqlCommand, string dataMember)
        {
            DataSet ds = null;
            try
            {
                ds = new DataSet();
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(new SQLiteCommand(sqlCommand)))
                {
                    adapter.SelectCommand.Connection = sql;
                    // Enlists the transaction only while it still has a connection; otherwise the
                    // command runs without one.
                    adapter.SelectCommand.Transaction = IsTransactionValid() ? transaction : null;

                    adapter.Fill(ds, dataMember);
                }
            }
            catch (Exception e)
            {
                if (ds != null)
                {
                    ds.Dispose();
                    ds = null;
                }
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return ds;
        }

        public int ExecuteNonQuery(string sqlCommand)
        {
            int records = 0;
            try
            {
                using (SQLiteCommand command = sql.CreateCommand())
                {
                    command.Connection = sql;
                    command.Transaction = IsTransactionValid() ? transaction : null;
                    command.CommandText = sqlCommand;
                    // Returns the row count that SQLite reports for the statement.
                    records = command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                records = 0;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return records;
        }

        public void CreateDataAdapter(string sqlCommand)
        {
            try
            {
                // Replaces any earlier adapter and builder. The builder derives the write commands
                // from this select text for UpdateDataAdapter.
                adapter = new SQLiteDataAdapter(sqlCommand, sql);
                cmdBuilder = new SQLiteCommandBuilder(adapter);
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
        }

        public int FillDataAdapter(DataSet ds)
        {
            int records = 0;
            try
            {
                if (adapter != null)
                {
                    records = adapter.Fill(ds);
                }
                else
                {
                    // Caught just below, logged and rethrown.
                    throw new NullReferenceException("SQLiteDataAdapter is null.");
                }
            }
            catch (Exception e)
            {
                records = 0;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return records;
        }

        public int UpdateDataAdapter(DataSet ds)
        {
            int records = 0;
            try
            {
                if (adapter != null)
                {
                    // Applies pending DataSet changes through the builder's commands and returns
                    // the rows affected.
                    records = adapter.Update(ds);
                }
                else
                {
                    throw new NullReferenceException("SQLiteDataAdapter is null.");
                }
            }
            catch (Exception e)
            {
                records = 0;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return records;
        }

        public int UpdateDataAdapter(DataTable dt)
        {
            int records = 0;
            try
            {
                if (adapter != null)
                {
                    records = adapter.Update(dt);
                }
                else
                {
                    throw new NullReferenceException("SQLiteDataAdapter is null.");
                }
            }
            catch (Exception e)
            {
                records = 0;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return records;
        }

        public int CompareSchemaVersions(string connectionString)
        {
            // The SQLite tag selects the dialect in Common, which runs on this instance's
            // connection.
            return (Common.CompareSchemaVersions(Common.DATABASE_TYPE.SQLite, this, connectionString));
        }

        public bool UpdateSchema(string connectionString)
        {
            return (Common.UpdateSchema(Common.DATABASE_TYPE.SQLite, this, connectionString));
        }

        #endregion IDatabase Methods

        /// <summary>
        /// Builds the key text from the 20 bytes of Globals.S1() that start at index 2. Each byte
        /// is appended as decimal digits, so bytes 7 and 200 would add "7200". With set true it
        /// calls SetPassword, which supplies the key before Open; with false it calls
        /// ChangePassword, which re-keys an open database.
        /// </summary>
        private void update(bool set)
        {
            StringBuilder s = new StringBuilder();
            byte[] @sbyte = new byte[20];
            Array.Copy(Globals.S1(), 2, @sbyte, 0, 20);

            foreach (byte b in @sbyte)
            {
                s.Append(b);
            }

            if (set)
            {
                sql.SetPassword(s.ToString());
            }
            else
            {
                sql.ChangePassword(s.ToString());
            }
        }

        /// <summary>
        /// Builds key text the same way as update(bool) but from Globals.S1_Old(). It is used only
        /// by the fallback in Open.
        /// </summary>
        private void update_old(bool set)
        {
            StringBuilder s = new StringBuilder();
            byte[] @sbyte = new byte[20];
            Array.Copy(Globals.S1_Old(), 2, @sbyte, 0, 20);

            foreach (byte b in @sbyte)
            {
                s.Append(b);
            }

            if (set)
            {
                sql.SetPassword(s.ToString());
            }
            else
            {
                sql.ChangePassword(s.ToString());
            }
        }

        /// <summary>
        /// Reads the connection string from the BLLXML config instead of cnString and appends a
        /// Password part when none is present. If reading fails, the error is logged and whatever
        /// was built so far is returned, which may be an empty string.
        /// </summary>
        private string update()
        {
            string cnString1 = string.Empty;
            try
            {
                string dbType;
                string deviceName;
                string port;
                string baudRate;
                BLLXML.GetConfig(out dbType, out cnString1, out deviceName, out port, out baudRate);
                if (!Regex.IsMatch(cnString1, "password", RegexOptions.IgnoreCase))
                {
                    cnString1 += string.Format(";Password={0}", getPassword());
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
            }

            return cnString1;
        }

        /// <summary>
        /// Instance access to the same text that dbPassword builds.
        /// </summary>
        internal string getPassword()
        {
            return dbPassword();
        }

        /// <summary>
        /// Static form of getPassword for the create, backup and clean paths, which have no open
        /// SQLite3 instance, and for the schema compare and update of every database type.
        /// </summary>
        internal static string dbPassword()
        {
            // Uses the same derivation as update(bool) from Globals.S1, so the Password part of a
            // connection string matches the key that Open sets on the file.
            StringBuilder s = new StringBuilder();
            byte[] @sbyte = new byte[20];
            Array.Copy(Globals.S1(), 2, @sbyte, 0, 20);

            foreach (byte b in @sbyte)
            {
                s.Append(b);
            }

            string password = s.ToString();
            return password;
        }

        #region IDisposable Methods
        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            // Each resource is released under its own guard, so a failure on one does not stop the
            // rest. The adapter relies on the outer catch.
            try
            {
                if (sql != null)
                {
                    try
                    {
                        sql.Close();
                        sql.Dispose();
                        sql = null;
                    }
                    catch (Exception e)
                    {
                        Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                    }
                }

                if (transaction != null)
                {
                    try
                    {
                        transaction.Dispose();
                        transaction = null;
                    }
                    catch (Exception e)
                    {
                        Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                    }
                }

                if (cmdBuilder != null)
                {
                    try
                    {
                        cmdBuilder.Dispose();
                        cmdBuilder = null;
                    }
                    catch (Exception e)
                    {
                        Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                    }
                }

                if (adapter != null)
                {
                    adapter.Dispose();
                    adapter = null;
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
            }

            // Always reached, because every failure above is caught and logged.
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Methods

        /// <summary>
        /// Explicit interface form that calls the public Dispose and swallows anything it throws.
        /// </summary>
        void IDisposable.Dispose()
        {
            try
            {
                Dispose();
            }
            catch
            {
            }
            GC.SuppressFinalize(this);
        }
    }
}
