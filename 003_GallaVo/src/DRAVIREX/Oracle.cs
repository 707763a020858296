/*
 * Wraps an Oracle connection behind IDatabase. The constructor builds the connection from a
 * connection string cached in a static field, and Open opens it. FillDataSet and ExecuteNonQuery
 * run command text on that connection and enlist whatever transaction BeginTransaction stored. A
 * second path keeps one adapter and command builder made by CreateDataAdapter, which
 * FillDataAdapter and both UpdateDataAdapter overloads reuse, so CreateDataAdapter must run first.
 * Schema comparison and update are handed to Common together with this instance. Close, Dispose
 * and the finalizer all release the connection, transaction, builder and adapter.
 */
using System;
using System.Data;
using System.Data.Common;
using Oracle.DataAccess.Client;
using GallaVo.ObroRio;

namespace DRAVIREX
{
    internal class Oracle : IDatabase, IDisposable
    {
        internal OracleConnection sql;
        /// <summary>
        /// Static, so it is shared by every instance and set only from the first non-empty
        /// connection string. For example, new Oracle("A") followed by new Oracle("B") makes both
        /// connect with "A".
        /// </summary>
        private static string cnString = string.Empty;
        /// <summary>
        /// Set by BeginTransaction and attached to the commands in FillDataSet and ExecuteNonQuery;
        /// while it is null those commands run without a transaction.
        /// </summary>
        private OracleTransaction transaction;
        /// <summary>
        /// Built by CreateDataAdapter together with cmdBuilder, which generates the insert, update
        /// and delete commands that Update uses from the adapter's select text.
        /// </summary>
        private OracleDataAdapter adapter;
        private OracleCommandBuilder cmdBuilder;

        #region IDatabase Methods
        /// <summary>
        /// Does not open the connection. An OracleException here is only logged, so sql can stay
        /// null and a later Open would then fail.
        /// </summary>
        public Oracle(string connectionString)
        {
            try
            {
                if (string.IsNullOrEmpty(cnString))
                {
                    cnString = connectionString;
                }

                sql = new OracleConnection(cnString);
            }
            catch (OracleException oe)
            {
                Logger.WriteToLog(oe.ToString(), Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Runs Dispose if the object was never disposed and swallows any exception it raises.
        /// </summary>
        ~Oracle()
        {
            try
            {
                Dispose();
            }
            catch
            {
            }
        }

        public void Open()
        {
            try
            {
                sql.Open();
            }
            catch (OracleException oe)
            {
                Logger.WriteToLog(oe.ToString(), Logger.LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Close is a full Dispose that sets sql to null, so the same instance cannot be opened
        /// again afterwards.
        /// </summary>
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
            // Needs an open connection. It replaces the reference to any earlier transaction.
            transaction = (OracleTransaction)sql.BeginTransaction(isoLevel);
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

            // A transaction counts as valid only while it still reports a connection.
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
                // Uses a short-lived adapter that is separate from the adapter field and is
                // disposed when the block ends.
                using (OracleDataAdapter adapter = new OracleDataAdapter(new OracleCommand(sqlCommand)))
                {
                    adapter.SelectCommand.Connection = sql;
                    adapter.SelectCommand.Transaction = transaction;

                    // The rows are loaded into a table named dataMember inside the new DataSet.
                    adapter.Fill(ds, dataMember);
                }
            }
            catch (Exception e)
            {
                // On failure the partly filled DataSet is disposed before the rethrow, so the
                // caller never receives partial data.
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
                using (OracleCommand command = sql.CreateCommand())
                {
                    command.Connection = sql;
                    command.Transaction = transaction;
                    command.CommandText = sqlCommand;
                    // Returns the row count that the provider reports for the statement.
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
                // Replaces any earlier adapter and builder. The select text is bound to the
                // current connection.
                adapter = new OracleDataAdapter(sqlCommand, sql);
                cmdBuilder = new OracleCommandBuilder(adapter);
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
                    // Fill returns the number of rows loaded into ds.
                    records = adapter.Fill(ds);
                }
                else
                {
                    // This explicit throw is caught just below, logged and rethrown like any other
                    // failure.
                    throw new NullReferenceException("OracleDataAdapter is null.");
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
                    // Writes the DataSet's pending row changes through the builder's generated
                    // commands and returns the count of rows affected.
                    records = adapter.Update(ds);
                }
                else
                {
                    throw new NullReferenceException("OracleDataAdapter is null.");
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
                    throw new NullReferenceException("OracleDataAdapter is null.");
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
            // The Oracle type tag tells Common which dialect to use, and passing this lets Common
            // run its statements on this connection.
            return (Common.CompareSchemaVersions(Common.DATABASE_TYPE.Oracle, this, connectionString));
        }

        public bool UpdateSchema(string connectionString)
        {
            return (Common.UpdateSchema(Common.DATABASE_TYPE.Oracle, this, connectionString));
        }

        #endregion IDatabase Methods

        #region IDisposable Methods
        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            // Each resource is released in its own try block, so a failure on one still lets the
            // next be released. The adapter has no inner guard, so its failure falls to the outer
            // catch.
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

            // Runs even after a logged failure, so the finalizer never repeats the cleanup.
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Methods

        /// <summary>
        /// Explicit interface form that calls the public Dispose and swallows any exception.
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
