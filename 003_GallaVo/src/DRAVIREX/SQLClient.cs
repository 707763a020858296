/*
 * Wraps one SqlConnection and runs text queries and commands against it. Once BeginTransaction has
 * been called, those commands are enlisted in the stored transaction. A separate adapter path
 * pairs a SqlDataAdapter with a SqlCommandBuilder. CreateDataAdapter must run before
 * FillDataAdapter or UpdateDataAdapter, which throw if no adapter exists. Dispose, which Close and
 * the finalizer both call, releases and nulls the connection, transaction, builder and adapter, so
 * a closed instance cannot be reopened. Schema checks are passed to Common along with this
 * instance.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using GallaVo.ObroRio;

namespace DRAVIREX
{
	/// <summary>
	/// Summary description for SQLClient.
	/// </summary>
	internal class SQLClient : IDatabase, IDisposable
	{
		internal SqlConnection sql;
		private SqlTransaction transaction;
		private SqlDataAdapter adapter;
		private SqlCommandBuilder cmdBuilder;
		/// <summary>
		/// Static, so it is shared by every instance. The first non-empty connection string given
		/// to any constructor is kept, and later ones do not replace it.
		/// </summary>
		private static string cnString = string.Empty;

		public SQLClient(string connectionString)
		{
			if (string.IsNullOrEmpty(cnString))
			{
				cnString = connectionString;
			}

			// Each instance still connects with its own argument. The connection starts closed, so
			// Open must be called before BeginTransaction or ExecuteNonQuery.
			this.sql = new SqlConnection(connectionString);
		}

		~SQLClient()
		{
			// Runs only if Dispose was never called, since Dispose suppresses finalization. Any
			// exception is swallowed.
			try
			{
				this.Dispose();
			}
			catch {}
		}

		//==================================================================================================
		/// <summary>
		/// Open the SQLClient connection
		/// </summary>
		public void Open()
		{
			this.sql.Open();
		}

		//==================================================================================================
		/// <summary>
		/// Close the SQLClient connection
		/// </summary>
		public void Close()
		{
			try
			{
				// Close disposes everything and sets the connection to null, so calling Open
				// afterwards fails; use a new SQLClient instead.
				this.Dispose();
			}
			catch {}
		}

		//==================================================================================================
		/// <summary>
		/// Start a SQL transaction
		/// </summary>
		/// <param name="isoLevel">IsolationLevel</param>
		public void BeginTransaction(IsolationLevel isoLevel)
		{
			// Needs an open connection. The transaction is kept in a field so FillDataSet and
			// ExecuteNonQuery attach it to every later command.
			this.transaction = this.sql.BeginTransaction(isoLevel);
		}

		//==================================================================================================
		/// <summary>
		/// Commit a SQL transaction
		/// </summary>
		public void CommitTransaction()
		{
			// The field is not cleared after a commit or rollback; IsTransactionValid is how
			// callers tell whether it is still usable.
			if (this.transaction != null)
			{
				this.transaction.Commit();
			}
		}

		//==================================================================================================
		/// <summary>
		/// Rolls back a SQL transaction
		/// </summary>
		public void RollbackTransaction()
		{
			if (this.transaction != null)
			{
				this.transaction.Rollback();
			}
		}

		//==================================================================================================
		/// <summary>
		/// Is this transaction valid
		/// </summary>
		public bool IsTransactionValid()
		{
			bool test = false;

			if (this.transaction != null)
			{
				// SqlTransaction.Connection becomes null once the transaction is committed or
				// rolled back, so a non-null value marks it as still open.
				if (this.transaction.Connection != null)
				{
					// this transaction still active
					test = true;
				}
			}

			return test;
		}

		//==================================================================================================
		/// <summary>
		/// Fill a data set from a sql command
		/// </summary>
		/// <param name="sqlCommand">Command to execute</param>
		/// <returns>Dataset of query</returns>
		public DataSet FillDataSet(string sqlCommand, string dataMember)
		{
			DataSet ds = null;

			try
			{
				ds = new DataSet(); 

				// The adapter opens and closes a closed connection by itself, so this query works
				// without Open.
				using (SqlDataAdapter ad = new SqlDataAdapter(new SqlCommand(sqlCommand)))
				{
					ad.SelectCommand.Connection = this.sql;
					// Attaching the transaction matters: while a transaction is pending on the
					// connection, SqlClient rejects commands that do not carry it.
					ad.SelectCommand.Transaction = transaction;
					ad.Fill(ds, dataMember);
				}
			}
			catch(System.Exception e)
			{
				// On failure the half-filled DataSet is disposed before the exception is rethrown.
				if (ds != null)
				{
					ds.Dispose();
					ds = null;
				}
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return ds;
		}

		//==================================================================================================
		/// <summary>
		/// Execute a non query sql command
		/// </summary>
		/// <param name="sqlCommand">Command to execute</param>
		/// <returns>Number of records affected</returns>
		public int ExecuteNonQuery(string sqlCommand)
		{
			int test = 0;

			try
			{
				using (SqlCommand sqlCmd = this.sql.CreateCommand())
				{
					sqlCmd.Connection = this.sql;
					// Attached for the same reason as in FillDataSet. A null transaction simply
					// runs the command outside any transaction.
					sqlCmd.Transaction = this.transaction;
					sqlCmd.CommandText = sqlCommand;

					// Returns the rows affected. For statements other than Insert, Update and
					// Delete, ExecuteNonQuery returns -1.
					test = sqlCmd.ExecuteNonQuery();
				}
			}
			catch(System.Exception e)
			{
				test = 0;
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return test;
		}

		//==================================================================================================
		/// <summary>
		/// Create the data adapter and command builder
		/// </summary>
		/// <param name="sqlCommand">Command to execute</param>
		public void CreateDataAdapter(string sqlCommand)
		{
			try
			{
				this.adapter = new SqlDataAdapter(sqlCommand, this.sql);
				// The builder derives Insert, Update and Delete commands from the select text for
				// later adapter.Update calls. For that, the select must return a primary or unique
				// key column.
				this.cmdBuilder = new SqlCommandBuilder(this.adapter);
			}
			catch(System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}

		//==================================================================================================
		/// <summary>
		/// Fills the data adapter
		/// </summary>
		/// <param name="ds">Dataset to fill</param>
		/// <returns>Number of records filled</returns>
		public int FillDataAdapter(DataSet ds)
		{
			int test = 0;

			try
			{
				if (this.adapter!=null)
				{
					// Fill returns the number of rows added to or refreshed in the DataSet.
					test = this.adapter.Fill(ds);
				}
				else
				{
					throw new System.NullReferenceException("SqlDataAdapter is null.");
				}
			}
			catch(System.Exception e)
			{
				test = 0;
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return test;
		}

		//==================================================================================================
		/// <summary>
		/// Updates from the data adapter
		/// </summary>
		/// <param name="ds">Dataset to update</param>
		/// <returns>Number of records updated</returns>
		public int UpdateDataAdapter(DataSet ds)
		{
			int test = 0;

			try
			{
				if (this.adapter!=null)
				{
					// Update sends each changed row through the builder's generated insert, update
					// or delete command and returns the number of rows affected.
					test = this.adapter.Update(ds);
				}
				else
				{
					throw new System.NullReferenceException("SqlDataAdapter is null.");
				}
			}
			catch(System.Exception e)
			{
				test = 0;
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return test;
		}

		//==================================================================================================
		/// <summary>
		/// Updates from the data adapter
		/// </summary>
		/// <param name="dt">Data table to update</param>
		/// <returns>Number of records updated</returns>
		public int UpdateDataAdapter(DataTable dt)
		{
			int test = 0;

			try
			{
				if (this.adapter!=null)
				{
					// Works like the DataSet overload but only on the rows of this one table.
					test = this.adapter.Update(dt);
				}
				else
				{
					throw new System.NullReferenceException("SqlDataAdapter is null.");
				}
			}
			catch(System.Exception e)
			{
				test = 0;
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return test;
		}


		public int CompareSchemaVersions(string connectionString)
		{
			// Passes this instance and the SQLClient database type to Common, which does the
			// comparison.
			return Common.CompareSchemaVersions(Common.DATABASE_TYPE.SQLClient, this, connectionString);
		}

		public bool UpdateSchema(string connectionString)
		{
			return Common.UpdateSchema(Common.DATABASE_TYPE.SQLClient, this, connectionString);
		}

		//==================================================================================================
		/// <summary>
		/// Dispose of the database connection
		/// </summary>
		public void Dispose()
		{
			try
			{
				// Each resource is released in its own try, so a failure with one does not stop
				// the others. The fields are nulled, so a second call to Dispose does nothing.
				if (this.sql != null)
				{
					try
					{
						this.sql.Close();
						this.sql.Dispose();

						this.sql = null;
					}
					catch(System.Exception e)
					{
						GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
					}
				}
				if (this.transaction != null)
				{
					try
					{
						this.transaction.Dispose();
						this.transaction = null;
					}
					catch(System.Exception e)
					{
						GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
					}
				}
				if (this.cmdBuilder != null)
				{
					try
					{
						this.cmdBuilder.Dispose();
						this.cmdBuilder = null;
					}
					catch(System.Exception e)
					{
						GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
					}
				}
				if (this.adapter != null)
				{
					this.adapter.Dispose();
					this.adapter = null;
				}
			}
			catch(System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
			}
            // Called after cleanup so the finalizer does not run Dispose again.
            GC.SuppressFinalize(this);
        }

		/// <summary>
		/// Calls made through IDisposable, such as a using block, land here and forward to the
		/// public Dispose, with any exception dropped.
		/// </summary>
		void IDisposable.Dispose()
		{
			try
			{
				this.Dispose();
			}
			catch {}

            GC.SuppressFinalize(this);
		}
	}
}
