/*
 * Wraps one database connection chosen at run time from XML configuration. The constructor reads
 * connection_string and database_type, and the first query, command, transaction or adapter setup
 * opens an SQLite3, SQLClient or Oracle connection through IDatabase. DataSetFill turns empty
 * results into null, which subclasses use as their no-rows test. GetDateTime supplies the current
 * time as a literal suited to the configured database. Errors are logged, with the SQL text where
 * there is one, and rethrown. Disposing closes the connection and clears the active flag, so a
 * later call opens a fresh one.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Threading;
using GallaVo.ObroRio;

namespace DRAVIREX
{
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	[Browsable(false)]
	internal class DRAVIREX : IDisposable
	{
		private bool _active;
		private string _cnString;
		private string _dbType;

		private static readonly ReaderWriterLockSlim wrLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		private IDatabase _cn;

		#region Constructor / Destructor
		/// <summary>
		/// Throws if the configuration is empty or unreadable, so no instance is created without
		/// its settings having been read.
		/// </summary>
		public DRAVIREX()
		{
			this._active = false;
			this.GetDBConfig();
		}

		~DRAVIREX()
		{
		}
		#endregion

		#region Public Properties
		public string GetDatabaseType
		{
			get { return this._dbType; }
		}

		public string ConnectionString
		{
			get { return this._cnString; }
			set { this._cnString = value; }
		}

		/// <summary>
		/// The flag stops repeated calls from opening a second connection. The type match ignores
		/// case, so "Oracle" and "oracle" both select Oracle.
		/// </summary>
		public void Activate()
		{
			try
			{
				if (!this._active)
				{
					switch (this._dbType.ToLower())
					{
						case "sqlite3":
							this._cn = new SQLite3(this._cnString);
							this._cn.Open();
							break;

						case "sqlclient":
							this._cn = new SQLClient(this._cnString);
							this._cn.Open();
							break;

						case "oracle":
							this._cn = new Oracle(this._cnString);
							this._cn.Open();
							break;
						default:
							break;
					}

					this._active = true;
				}
			}
			catch (Exception ex)
			{
				this._active = false;
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		public void BeginTransaction()
		{
			if (!this._active)
			{
				this.Activate();
			}

			// Later DoCmd and DataSetFill calls on this object run on this same connection and so
			// inside the transaction.
			this._cn.BeginTransaction(IsolationLevel.ReadCommitted);
		}

		public void CommitTransaction()
		{
			// Commit and rollback do nothing when no transaction is open.
			if (this.IsTransactionValid())
			{
				this._cn.CommitTransaction();
			}
		}

		public void RollbackTransaction()
		{
			try
			{
				if (this.IsTransactionValid())
				{
					this._cn.RollbackTransaction();
				}
			}
			catch (Exception ex)
			{
				// A rollback failure is logged only while the transaction still reports valid, and
				// it is never rethrown.
				if (this.IsTransactionValid()) 
				{
					Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				}
			}
		}

		public bool IsTransactionValid()
		{
			bool bRet = false;
			if (this._cn != null && this._cn.IsTransactionValid())
			{
				bRet = true;
			}

			return bRet;
		}

		public DataSet DataSetFill(string sql, string sDataMember)
		{
			DataSet dset = null;

			try
			{
				if (!this._active)
				{
					this.Activate();
				}

				dset = this._cn.FillDataSet(sql, sDataMember);

				// A result with no tables and a first table with no rows are both disposed and
				// returned as null. Callers must therefore test for null before indexing
				// Tables[0].Rows[0].
				if (dset != null)
				{
					if (dset.Tables.Count == 0)
					{
						dset.Dispose();
						dset = null;
					}
					else if (dset.Tables[0].Rows.Count == 0)
					{
						dset.Dispose();
						dset = null;
					}
				}
			}
			catch (Exception ex)
			{
				if (dset != null)
				{
					dset.Dispose();
					dset = null;
				}
				string m = string.Format("DRAVIREX:DataSetFill - sql:{0}, Exception:{1}", sql, ex.ToString());
				Logger.WriteToLog(m, Logger.LogLevel.Error);
				throw;
			}

			return dset;
		} //DataSetFill

		public int DoCmd(string sSql)
		{
			int iRows = 0;
			try
			{
				if (!this._active)
				{
					this.Activate();
				}

				// Returns the provider's affected-row count, which the DAL classes compare with
				// zero to detect a missing row.
				iRows = this._cn.ExecuteNonQuery(sSql);
			}
			catch (Exception ex)
			{
				iRows = 0;
				string m = string.Format("DRAVIREX:DoCmd - sql:{0}, Exception:{1}", sSql, ex.ToString());
				Logger.WriteToLog(m, Logger.LogLevel.Error);
				throw;
			}

			return iRows;
		} //DoCmd

		public int GetCount(string sql)
		{
			int cnt = 0;

			using (DataSet dset = this.DataSetFill(sql, "getcount"))
			{
				if (dset == null)
				{
					return 0;
				}

				try
				{
					// The query must alias its value as cnt. A missing column or an unconvertible
					// value yields 0, as does an empty result.
					cnt = Globals.ConvertDataType<int>(dset.Tables[0].Rows[0]["cnt"]);
				}
				catch (Exception)
				{
					cnt = 0;
				}
			}

			return cnt;
		} //GetCount

		public int GetSum(string sql)
		{
			int iSum = 0;

			using (DataSet dset = this.DataSetFill(sql, "getsum"))
			{
				if (dset == null)
				{
					return 0;
				}

				try
				{
					// Same contract as GetCount, but the value must be aliased as sum.
					iSum = Globals.ConvertDataType<int>(dset.Tables[0].Rows[0]["sum"]);
				}
				catch
				{
					iSum = 0;
				}
			}

			return iSum;
		} //GetSum

		public int RowCount(string tableName)
		{
			int iCount = 0;

			// Loads every row of the table and counts them in memory.
			using (DataSet dset = this.DataSetFill(string.Format("Select * From {0}", tableName), "getrowcount"))
			{
				if (dset == null)
				{
					return 0;
				}

				try
				{
					iCount = dset.Tables[0].Rows.Count;
				}
				catch
				{
					iCount = 0;
				}
			}

			return iCount;
		} //RowCount

        public string GetDateTime()
        {
            string sRet = string.Empty;
            // The value is local time to the millisecond in the form yyyy-MM-dd HH:mm:ss.fff. It
            // is quoted for SQLite3, SQLClient and unknown types, and wrapped in to_timestamp for
            // Oracle.
            switch (this.GetDatabaseType.ToLower())
            {
                case "sqlite3":
                    sRet = string.Format("'{0}'", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                    break;

                case "sqlclient":
                    sRet = string.Format("'{0}'",DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                    break;

                case "oracle":
                    sRet = string.Format("to_timestamp('{0}', 'yyyy-MM-dd HH24:mi:ss:ff3')", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                    break;
                default:
                    sRet = string.Format("'{0}'", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                    break;
            }

            return sRet;
        }

		/// <summary>
		/// Must be called before FillDataAdapter and UpdateDataAdapter, which do not activate the
		/// connection themselves and use the adapter created here.
		/// </summary>
		public void CreateDataAdapter(string sqlCommand)
		{
			if (!this._active)
			{
				this.Activate();
			}

			this._cn.CreateDataAdapter(sqlCommand);
		}

		public int FillDataAdapter(DataSet ds)
		{
			return this._cn.FillDataAdapter(ds);
		}

		public int UpdateDataAdapter(DataSet ds)
		{
			return this._cn.UpdateDataAdapter(ds);
		}

		public int UpdateDataAdapter(DataTable dt)
		{
			return this._cn.UpdateDataAdapter(dt);
		}

		internal int CompareSchemaVersions(string connectionString)
		{
			if (!this._active)
			{
				this.Activate();
			}

			return this._cn.CompareSchemaVersions(connectionString);
		}
		internal bool UpdateSchema(string connectionString)
		{
			if (!this._active)
			{
				this.Activate();
			}

			return this._cn.UpdateSchema(connectionString);
		}
		#endregion

		#region private
		public void GetDBConfig()
		{
			// Both values start empty, so a configuration lacking an element leaves that value as
			// "".
			this._cnString = this._dbType = "";
			string xmlToLoad;
			try
			{
				xmlToLoad = Globals.GetConfigData();
				if (!string.IsNullOrEmpty(xmlToLoad))
				{
					using (StringReader stringReader = new StringReader(xmlToLoad))
					{
						using (XmlReader reader = XmlReader.Create(stringReader))
						{
							bool skipRead = false;
							// ReadElementContentAsString already moves the reader past the
							// element's end tag onto the next node. skipRead makes the loop
							// examine that node rather than call Read again, which would step over
							// a sibling such as database_type placed directly after
							// connection_string.
							while (skipRead || reader.Read())
							{
								skipRead = false;
								switch (reader.NodeType)
								{
									case XmlNodeType.Element:
										switch (reader.Name)
										{
											case "connection_string":
												this._cnString = reader.ReadElementContentAsString();
												skipRead = true;
												break;
											case "database_type":
												this._dbType = reader.ReadElementContentAsString();
												skipRead = true;
												break;
											default:
												break;
										}
										break;

									default:
										break;
								}
							}
						}
					}
				}
				else
				{
					throw new Exception("Error reading configuration file.");
				}
			}
			catch (Exception ex)
			{
				string message = string.Format("DRAVIREX:GetDBConfig - Exception: {0}", ex.ToString());
				Logger.WriteToLog(message, Logger.LogLevel.Error);
				throw;
			}
		} //GetDBConfig
		#endregion

		#region destructors
		public void Dispose()
		{
			try
			{
				// Clearing the flag makes a later call on this object activate a new connection.
				this._active = false;
				//release local objects
				if (this._cn != null) { this._cn.Dispose(); this._cn = null; }
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
			}
			GC.SuppressFinalize(this);
		} //Dispose()

		/// <summary>
		/// A using block calls this explicit implementation, which discards any exception raised by
		/// Dispose.
		/// </summary>
		void IDisposable.Dispose()
		{
			try
			{
				this.Dispose();
			}
			catch
			{
			}
			GC.SuppressFinalize(this);
		} //IDisposable.Dispose
		#endregion
	} //DRAVIREX
}
