/*
 * Copies rows of a fixed set of tables between this instance's database and a separate SQLite
 * backup file, and deletes rows from this instance's database. Backup methods read source rows
 * through the inherited DataSetFill. For each row they look up its key in the backup file with
 * copyBkupData and either insert the row or overwrite the match. Restore methods read the backup
 * file through dsGet and write each row back with copyRestoreData inside a transaction, committed
 * at the end and rolled back on any error. Clean deletes child rows by parent ID before the
 * parent. The backup connection string, and the one Clean uses, get AppendPassword's suffix; an
 * optional date range becomes a Where clause from whereDates.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlTypes;

using Common = GallaVo.ObroRio;
using Logger = GallaVo.ObroRio.Logger;

namespace DRAVIREX
{
	/// <summary>
	/// Builds on the inherited data access of DRAVIREX (DataSetFill, the data adapter and
	/// transaction calls, ConnectionString) and adds SQLite connections of its own for the backup
	/// file and for delete commands.
	/// </summary>
	internal class DALDBMgr : DRAVIREX
	{
		//#############################################################################################################
		//##	BACK UP TABLES TO DATABASE <BEGIN>
		//#############################################################################################################
		#region Back Up Tables to Database

		/// <summary>
		/// Check whether a datetime falls within a range.
		/// </summary>
		/// <param name="startDate">Starting Date</param>
		/// <param name="endDate">Ending Date</param>
		/// <param name="dtField">Datetime Field to Check</param>
		/// <returns>
		/// Where string clause of the dates.
		/// Format is "Where (dtField>=startDate And dtField<=endDate)
		/// </returns>
		#region whereDates

		/// <summary>
		/// Construct where condition clause for SQL statement based on
		/// supplied date parameters.
		/// </summary>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		/// <param name="dtField">Datetime Field</param>
		/// <returns>String Where Clause</returns>
		private string whereDates(string startDate, string endDate, string dtField)
		{
			// Convert.ToDateTime parses with the current culture, so the accepted text format
			// depends on the machine settings. Any time-of-day part is dropped two lines down. A
			// null string is not treated as empty by the callers' != "" tests; it reaches this
			// call and becomes DateTime.MinValue.
			DateTime sDate = Convert.ToDateTime(startDate);
			DateTime eDate = Convert.ToDateTime(endDate);

			// The range spans whole days: the start is pinned to midnight and the end to 23:59:59
			// of its day, so a start and end parsed to the same day D select everything stamped 'D
			// 00:00:00' through 'D 23:59:59'. Both bounds are written as quoted yyyy-MM-dd text.
			string sDate1 = "'" + sDate.ToString("yyyy-MM-dd") + " 00:00:00'";
			string eDate1 = "'" + eDate.ToString("yyyy-MM-dd") + " 23:59:59'";

			// The field name is spliced in as given, so callers pass plain column names. The
			// clause starts with a space and the word Where, so callers append it straight after
			// the table name.
			string whereDateStr =
				" Where (" + dtField + " >= " + sDate1 + " And " + dtField + " <= " + eDate1 + ")";
			return whereDateStr;
		}

		/// <summary>
		/// Construct where condition clause for SQL statement based on
		/// supplied date parameters.
		/// </summary>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		/// <param name="dtField1">Datetime Field 1</param>
		/// <param name="dtField2">Datetime Field 2</param>
		/// <param name="dtField3">Datetime Field 3</param>
		/// <returns>String Where Clause</returns>
		private string whereDates(string startDate, string endDate, string dtField1, string dtField2, string dtField3)
		{
			DateTime sDate = Convert.ToDateTime(startDate);
			DateTime eDate = Convert.ToDateTime(endDate);

			string sDate1 = "'" + sDate.ToString("yyyy-MM-dd") + " 00:00:00'";
			string eDate1 = "'" + eDate.ToString("yyyy-MM-dd") + " 23:59:59'";

			// The three ranges are joined with Or, so a row matches when any one of the three
			// fields falls inside the range. A row created earlier but updated or deleted inside
			// it is still picked up. Null fields simply fail their own comparison.
			string whereDateStr =
				" Where (" + dtField1 + " >= " + sDate1 + " And " + dtField1 + " <= " + eDate1 + ") " +
				" Or (" + dtField2 + " >= " + sDate1 + " And " + dtField2 + " <= " + eDate1 + ") " +
				" Or (" + dtField3 + " >= " + sDate1 + " And " + dtField3 + " <= " + eDate1 + ")";
			return whereDateStr;
		}

		/// <summary>
		/// Construct where condition clause for SQL statement based on
		/// supplied date parameters.
		/// </summary>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		/// <param name="dtField1">Datetime Field 1</param>
		/// <param name="dtField2">Datetime Field 2</param>
		/// <param name="dtField3">Datetime Field 3</param>
		/// <param name="dtField4">Datetime Field 4</param>
		/// <returns>String Where Clause</returns>
		private string whereDates(string startDate, string endDate, string dtField1, string dtField2, string dtField3, string dtField4)
		{
			DateTime sDate = Convert.ToDateTime(startDate);
			DateTime eDate = Convert.ToDateTime(endDate);

			string sDate1 = "'" + sDate.ToString("yyyy-MM-dd") + " 00:00:00'";
			string eDate1 = "'" + eDate.ToString("yyyy-MM-dd") + " 23:59:59'";

			// The four-field form is used only for tblJob, whose received, complete, update and
			// delete dates each count toward selecting a job.
			string whereDateStr =
				" Where (" + dtField1 + " >= " + sDate1 + " And " + dtField1 + " <= " + eDate1 + ") " +
				" Or (" + dtField2 + " >= " + sDate1 + " And " + dtField2 + " <= " + eDate1 + ") " +
				" Or (" + dtField3 + " >= " + sDate1 + " And " + dtField3 + " <= " + eDate1 + ") " +
				" Or (" + dtField4 + " >= " + sDate1 + " And " + dtField4 + " <= " + eDate1 + ")";
			return whereDateStr;
		}
		#endregion

		/// <summary>
		/// Back Up tblAdmin to specified target database
		/// </summary>
		/// <param name="cnStrBkup">Target Database Connection string</param>
		public void BackupAdmin(string cnStrBkup)
		{
			// Unlike the other tables, tblAdmin has no date filter, and only its first row is
			// copied.
			string sql = string.Empty;
			try
			{
				sql = "Select * From tblAdmin";
				using (DataSet ds = DataSetFill(sql, "bkupadmin"))
				{
					if (ds != null)
					{
						// The password is appended only after the source read returned a DataSet.
						// The changed string lives only in this call's copy of the parameter.
						cnStrBkup = cnStrBkup + AppendPassword();

						// An empty tblAdmin copies nothing. Otherwise row 0 alone is sent to the
						// backup, keyed by its AdminID.
						if (ds.Tables[0].Rows.Count != 0)
						{
							sql = "Select * From tblAdmin Where AdminID = " + ds.Tables[0].Rows[0]["AdminID"].ToString();
							// copyBkupData runs this key select against the backup file. It
							// inserts the row when the select returns nothing and overwrites the
							// existing row otherwise.
							copyBkupData(cnStrBkup, ds.Tables[0], 0, sql);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The error is logged here and rethrown unchanged, so the caller still sees the
				// original exception type.
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		#region tblAlertContact

		/// <summary>
		/// Back Up Alert Contact Table to specified target database
		/// </summary>
		/// <param name="cnStrBkup">Target Database Connection string</param>
		public void BackupAlertContact(string cnStrBkup)
		{
			try
			{
				// Passing two empty strings selects the whole table with no date filter.
				BackupAlertContact(cnStrBkup, "", "");
			}
			catch (Exception ex)
			{
				// throw ex rethrows the same exception object, but its stack trace restarts at
				// this method instead of inside the inner overload.
				throw ex;
			}
		}

		/// <summary>
		/// Back Up Alert Contact Table to Target Database
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string.</param>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		public void BackupAlertContact(string cnStrBkup, string startDate, string endDate)
		{
			string sql = string.Empty;
			try
			{
				// Dates must be given as a pair. Both non-empty filters on the three date fields,
				// both empty copies everything, and exactly one empty throws the ArgumentException
				// below. That exception is then logged and rethrown by the catch.
				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblAlertContact" +
						whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblAlertContact";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				// Source rows come from the inherited DataSetFill, that is, from this instance's
				// own database, not from cnStrBkup.
				using (DataSet ds = DataSetFill(sql, "bkupalertcontact"))
				{
					if (ds != null)
					{
						cnStrBkup = cnStrBkup + AppendPassword();

						// Each row costs one copyBkupData call, and each call opens its own
						// connection to the backup file. A table of N rows therefore makes N
						// separate round trips and commits.
						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// The ID is spliced in with ToString and no quotes, unlike the restore
							// side, which goes through sqlLiteral. The select must return at most
							// the one row with that ID, because copyBkupData only ever touches row
							// 0 of its result.
							sql = "Select * From tblAlertContact Where AlertContactID = " +
								ds.Tables[0].Rows[i]["AlertContactID"].ToString();
							copyBkupData(cnStrBkup, ds.Tables[0], i, sql);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion

		#region tblAlert

		/// <summary>
		/// Back Up tblAlert Table to Target Database
		/// </summary>
		/// <param name="cnStrBkup">Target Database Connection string.</param>
		public void BackupAlert(string cnStrBkup)
		{
			try
			{
				BackupAlert(cnStrBkup, "", "");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Back Up tblAlert Table to Target Database
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string.</param>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		public void BackupAlert(string cnStrBkup, string startDate, string endDate)
		{
			string sql = string.Empty;
			try
			{
				if (startDate != "" && endDate != "")
				{
					// Alerts carry a single date, so the one-field whereDates is used and a row is
					// in range only by its AlertDate.
					sql = "Select * From tblAlert" +
						whereDates(startDate, endDate, "AlertDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblAlert";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = DataSetFill(sql, "bkupAlert"))
				{
					if (ds != null)
					{
						cnStrBkup = cnStrBkup + AppendPassword();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							sql = "Select * From tblAlert Where AlertID = " +
								ds.Tables[0].Rows[i]["AlertID"].ToString();
							copyBkupData(cnStrBkup, ds.Tables[0], i, sql);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion

		#region tblCard

		/// <summary>
		/// Back Up Card Table to Target Database
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string.</param>
		public void BackupCard(string cnStrBkup)
		{
			try
			{
				BackupCard(cnStrBkup, "", "");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Back Up Card Table to Target Database
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string.</param>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		public void BackupCard(string cnStrBkup, string startDate, string endDate)
		{
			string sql = string.Empty;
			try
			{
				if (startDate != "" && endDate != "")
				{
					// Cards use the same CreateDate, UpdtDate or DeleteDate filter as alert
					// contacts.
					sql = "Select * From tblCard" +
						whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblCard";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = DataSetFill(sql, "bkupCard"))
				{
					if (ds != null)
					{
						cnStrBkup = cnStrBkup + AppendPassword();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// Rows are matched in the backup by CardID alone; a card already in
							// the backup is overwritten with the current values.
							sql = "Select * From tblCard Where CardID = " +
								ds.Tables[0].Rows[i]["CardID"].ToString();
							copyBkupData(cnStrBkup, ds.Tables[0], i, sql);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion

		#region tblLogEvent

		/// <summary>
		/// Back Up Log Event Table to specified target database
		/// </summary>
		/// <param name="cnStrBkup">Target Database Connection string</param>
		public void BackupLogEvent(string cnStrBkup)
		{
			try
			{
				BackupLogEvent(cnStrBkup, "", "");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Back up tblLogEvent Table to Target Database
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string.</param>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		public void BackupLogEvent(string cnStrBkup, string startDate, string endDate)
		{
			string sql = string.Empty;
			try
			{
				if (startDate != "" && endDate != "")
				{
					// All three log tables (event, printer, user) filter on a single LogDate
					// field.
					sql = "Select * From tblLogEvent" +
						whereDates(startDate, endDate, "LogDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblLogEvent";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = DataSetFill(sql, "bkuplogevent"))
				{
					if (ds != null)
					{
						cnStrBkup = cnStrBkup + AppendPassword();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// Each log row is keyed by its own LogEventID, so re-running a backup
							// over an overlapping range overwrites rather than duplicates.
							sql = "Select * From tblLogEvent Where LogEventID = " +
								ds.Tables[0].Rows[i]["LogEventID"].ToString();
							copyBkupData(cnStrBkup, ds.Tables[0], i, sql);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion

		#region tblLogPrinter

		/// <summary>
		/// Back Up Log Printer Table to specified target database
		/// </summary>
		/// <param name="cnStrBkup">Target Database Connection string</param>
		public void BackupLogPrinter(string cnStrBkup)
		{
			try
			{
				BackupLogPrinter(cnStrBkup, "", "");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Back up tblLogPrinter Table to Target Database
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string.</param>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		public void BackupLogPrinter(string cnStrBkup, string startDate, string endDate)
		{
			string sql = string.Empty;
			try
			{
				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblLogPrinter" +
						whereDates(startDate, endDate, "LogDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblLogPrinter";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = DataSetFill(sql, "bkuplogprinter"))
				{
					if (ds != null)
					{
						cnStrBkup = cnStrBkup + AppendPassword();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// Printer log rows are keyed by LogPrinterID.
							sql = "Select * From tblLogPrinter Where LogPrinterID = " +
								ds.Tables[0].Rows[i]["LogPrinterID"].ToString();
							copyBkupData(cnStrBkup, ds.Tables[0], i, sql);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion

		#region tblLogUser

		/// <summary>
		/// Back Up tblLogUser Table to specified target database
		/// </summary>
		/// <param name="cnStrBkup">Target Log User Table Connection string</param>
		public void BackupLogUser(string cnStrBkup)
		{
			try
			{
				BackupLogUser(cnStrBkup, "", "");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Back Up tblLogUser Table to Target Database
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string.</param>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		public void BackupLogUser(string cnStrBkup, string startDate, string endDate)
		{
			string sql = string.Empty;
			try
			{
				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblLogUser" +
						whereDates(startDate, endDate, "LogDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblLogUser";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = DataSetFill(sql, "bkuploguser"))
				{
					if (ds != null)
					{
						cnStrBkup = cnStrBkup + AppendPassword();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// User log rows are keyed by LogUserID.
							sql = "Select * From tblLogUser Where LogUserID = " +
								ds.Tables[0].Rows[i]["LogUserID"].ToString();
							copyBkupData(cnStrBkup, ds.Tables[0], i, sql);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion

		#region tblMedia

		/// <summary>
		/// Back Up Media Table to specified target database
		/// </summary>
		/// <param name="cnStrBkup">Target Database Connection string</param>
		public void BackupMedia(string cnStrBkup)
		{
			try
			{
				BackupMedia(cnStrBkup, "", "");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Back Up tblMedia Table to Target Database
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string.</param>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		public void BackupMedia(string cnStrBkup, string startDate, string endDate)
		{
			string sql = string.Empty;
			try
			{
				if (startDate != "" && endDate != "")
				{
					// Media rows use the three-field date filter like the other configuration
					// tables.
					sql = "Select * From tblMedia" +
						whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblMedia";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = DataSetFill(sql, "bkupmedia"))
				{
					if (ds != null)
					{
						cnStrBkup = cnStrBkup + AppendPassword();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							sql = "Select * From tblMedia Where MediaID = " +
								ds.Tables[0].Rows[i]["MediaID"].ToString();
							copyBkupData(cnStrBkup, ds.Tables[0], i, sql);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion

		#region tblPrinterGroup

		/// <summary>
		/// Back Up tblPrinterGroup Table to specified target database
		/// </summary>
		/// <param name="cnStrBkup">Target Database Connection string</param>
		public void BackupPrinterGroup(string cnStrBkup)
		{
			try
			{
				BackupPrinterGroup(cnStrBkup, "", "");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Back up tblPrinterGroup to Target Database
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string.</param>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		public void BackupPrinterGroup(string cnStrBkup, string startDate, string endDate)
		{
			string sql = string.Empty;
			try
			{
				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblPrinterGroup" +
						whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblPrinterGroup";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = DataSetFill(sql, "bkupprngrp"))
				{
					if (ds != null)
					{
						cnStrBkup = cnStrBkup + AppendPassword();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// Printer groups are keyed by GroupID rather than a column named after
							// the table.
							sql = "Select * From tblPrinterGroup Where GroupID = " +
								ds.Tables[0].Rows[i]["GroupID"].ToString();
							copyBkupData(cnStrBkup, ds.Tables[0], i, sql);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion

		#region tblUser

		/// <summary>
		/// Back Up User Table to specified target database
		/// </summary>
		/// <param name="cnStrBkup">Target Database Connection string</param>
		public void BackupUser(string cnStrBkup)
		{
			try
			{
				BackupUser(cnStrBkup, "", "");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Back Up tblUser to Target Database
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string.</param>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		public void BackupUser(string cnStrBkup, string startDate, string endDate)
		{
			string sql = string.Empty;
			try
			{
				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblUser" +
						whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblUser";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = DataSetFill(sql, "bkupuser"))
				{
					if (ds != null)
					{
						cnStrBkup = cnStrBkup + AppendPassword();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// Users are keyed by UserID.
							sql = "Select * From tblUser Where UserID = " +
								ds.Tables[0].Rows[i]["UserID"].ToString();
							copyBkupData(cnStrBkup, ds.Tables[0], i, sql);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion

		#region tblJob

		/// <summary>
		/// Back up Jobs to specified databsase.
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string.</param>
		public void BackupJob(string cnStrBkup)
		{
			try
			{
				BackupJob(cnStrBkup, "", "");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Back up Jobs to specified databsase.
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string.</param>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		public void BackupJob(string cnStrBkup, string startDate, string endDate)
		{
			// Collects the ZPSActionID of every job copied, so the job's child tables can be
			// copied after the parent loop has finished and its DataSet is disposed.
			ArrayList jobs = new ArrayList();
			string sql = string.Empty;
			try
			{
				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblJob" +
						whereDates(startDate, endDate, "ReceivedDate", "CompleteDate",
						"UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblJob";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}
				// Appended before the read here, and reused unchanged by every parent and child
				// copy below.
				cnStrBkup = cnStrBkup + AppendPassword();

				using (DataSet ds1 = DataSetFill(sql, "bkupjob"))
				{
					if (ds1 != null)
					{
						for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
						{
							// The ID goes into the list in the same pass that copies the job row
							// itself, so the list holds exactly the jobs that passed the date
							// filter.
							jobs.Add(ds1.Tables[0].Rows[i]["ZPSActionID"].ToString());
							sql = "Select * From tblJob Where ZPSActionID = " + ds1.Tables[0].Rows[i]["ZPSActionID"].ToString();
							copyBkupData(cnStrBkup, ds1.Tables[0], i, sql);
						}
					}
				}
				// Child rows are not date-filtered. They follow their parent job: every
				// tblJobData, tblJobMag, tblJobSide and tblPrintJob row of a selected job is
				// copied, whatever its own dates.
				for (int j = 0; j < jobs.Count; j++)
				{
					sql = "Select * From tblJobData Where ZPSActionID = " + jobs[j].ToString();
					using (DataSet ds2 = DataSetFill(sql, "bkupjobdata"))
					{
						if (ds2 != null)
						{
							for (int i = 0; i < ds2.Tables[0].Rows.Count; i++)
							{
								// tblJobData rows have their own JobDataID, so each is matched in
								// the backup on that key alone.
								sql = "Select * From tblJobData Where JobDataID = " + ds2.Tables[0].Rows[i]["JobDataID"].ToString();
								copyBkupData(cnStrBkup, ds2.Tables[0], i, sql);
							}
						}
					}

					sql = "Select * From tblJobMag Where ZPSActionID = " + jobs[j].ToString();
					using (DataSet ds3 = DataSetFill(sql, "bkupjobmag"))
					{
						if (ds3 != null)
						{
							for (int i = 0; i < ds3.Tables[0].Rows.Count; i++)
							{
								// tblJobMag rows are identified by the pair Track and ZPSActionID.
								// For a job with tracks 1, 2 and 3 this makes three key selects,
								// one per track, each limited to this job.
								sql = "Select * From tblJobMag Where Track = " + ds3.Tables[0].Rows[i]["Track"].ToString() +
									" And ZPSActionID = " + jobs[j].ToString();
								copyBkupData(cnStrBkup, ds3.Tables[0], i, sql);
							}
						}
					}

					sql = "Select * From tblJobSide Where ZPSActionID = " + jobs[j].ToString();
					using (DataSet ds4 = DataSetFill(sql, "bkupjobside"))
					{
						if (ds4 != null)
						{
							for (int i = 0; i < ds4.Tables[0].Rows.Count; i++)
							{
								// tblJobSide rows are identified by the pair Side and ZPSActionID.
								sql = "Select * From tblJobSide Where Side = " + ds4.Tables[0].Rows[i]["Side"].ToString() +
									" And ZPSActionID = " + jobs[j].ToString();
								copyBkupData(cnStrBkup, ds4.Tables[0], i, sql);
							}
						}
					}

					sql = "Select * From tblPrintJob Where ZPSActionID = " + jobs[j].ToString();
					using (DataSet ds5 = DataSetFill(sql, "bkupprintjob"))
					{
						if (ds5 != null)
						{
							// Only row 0 of tblPrintJob is copied per job. The key select reuses
							// the ZPSActionID-only query, so the backup side is matched on the job
							// ID alone.
							if (ds5.Tables[0].Rows.Count != 0)
							{
								sql = "Select * From tblPrintJob Where ZPSActionID = " + jobs[j].ToString();
								copyBkupData(cnStrBkup, ds5.Tables[0], 0, sql);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion

		#region tblPrinter

		/// <summary>
		/// Back up printers to specified database
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string</param>
		public void BackupPrinter(string cnStrBkup)
		{
			try
			{
				BackupPrinter(cnStrBkup, "", "");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Back up printers to specified database
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string</param>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		public void BackupPrinter(string cnStrBkup, string startDate, string endDate)
		{
			// Holds the PrinterID of every printer copied, for the three child-table passes below.
			ArrayList printers = new ArrayList();
			string sql = string.Empty;
			try
			{
				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblPrinter" +
						whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblPrinter";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}
				cnStrBkup = cnStrBkup + AppendPassword();

				using (DataSet ds1 = DataSetFill(sql, "bkupprn"))
				{
					if (ds1 != null)
					{
						for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
						{
							printers.Add(ds1.Tables[0].Rows[i]["PrinterID"].ToString());
							sql = "Select * From tblPrinter Where PrinterID = " + ds1.Tables[0].Rows[i]["PrinterID"].ToString();
							copyBkupData(cnStrBkup, ds1.Tables[0], i, sql);
						}
					}
				}
				// Each child table gets its own full pass over the printer list: all image
				// parameters first, then all media rows, then all network rows.
				for (int i = 0; i < printers.Count; i++)
				{
					sql = "Select * From tblPrinterImgParams Where PrinterID = " + printers[i].ToString();
					using (DataSet ds2 = DataSetFill(sql, "prnparms"))
					{
						if (ds2 != null)
						{
							// Only row 0 of each child table is copied per printer. The fill query
							// itself serves as the key select, so the backup row is matched on
							// PrinterID alone.
							if (ds2.Tables[0].Rows.Count != 0)
							{
								copyBkupData(cnStrBkup, ds2.Tables[0], 0, sql);
							}
						}
					}
				}
				for (int i = 0; i < printers.Count; i++)
				{
					sql = "Select * From tblPrinterMedia Where PrinterID = " + printers[i].ToString();
					using (DataSet ds3 = DataSetFill(sql, "prnmedia"))
					{
						if (ds3 != null)
						{
							if (ds3.Tables[0].Rows.Count != 0)
							{
								copyBkupData(cnStrBkup, ds3.Tables[0], 0, sql);
							}
						}
					}
				}
				for (int i = 0; i < printers.Count; i++)
				{
					sql = "Select * From tblPrinterNet Where PrinterID = " + printers[i].ToString();
					using (DataSet ds3 = DataSetFill(sql, "prnnet"))
					{
						if (ds3 != null)
						{
							if (ds3.Tables[0].Rows.Count != 0)
							{
								copyBkupData(cnStrBkup, ds3.Tables[0], 0, sql);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion

		#region tblQueue

		/// <summary>
		/// Back up queues to specified database
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string</param>
		public void BackupQueue(string cnStrBkup)
		{
			try
			{
				BackupQueue(cnStrBkup, "", "");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Back up queues to specified database
		/// </summary>
		/// <param name="cnStrBkup">Target Database connection string</param>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		public void BackupQueue(string cnStrBkup, string startDate, string endDate)
		{
			ArrayList queues = new ArrayList();
			string sql = string.Empty;
			try
			{
				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblQueue" +
						whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblQueue";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}
				cnStrBkup = cnStrBkup + AppendPassword();

				using (DataSet ds1 = DataSetFill(sql, "bkupqueue"))
				{
					if (ds1 != null)
					{
						for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
						{
							// Queue IDs are gathered while the queue rows are copied, then used to
							// pull each queue's tblQueueCard rows.
							queues.Add(ds1.Tables[0].Rows[i]["QueueID"].ToString());
							sql = "Select * From tblQueue Where QueueID = " + ds1.Tables[0].Rows[i]["QueueID"].ToString();
							copyBkupData(cnStrBkup, ds1.Tables[0], i, sql);
						}
					}
				}
				for (int i = 0; i < queues.Count; i++)
				{
					sql = "Select * From tblQueueCard Where QueueID = " + queues[i].ToString();
					using (DataSet ds2 = DataSetFill(sql, "prnparms"))
					{
						if (ds2 != null)
						{
							for (int j = 0; j < ds2.Tables[0].Rows.Count; j++)
							{
								// Queue-card rows have no single key; each one is matched in the
								// backup by the QueueID and CardID pair.
								sql = "Select * From tblQueueCard Where QueueID = " + queues[i].ToString() +
									" And CardID = " + ds2.Tables[0].Rows[j]["CardID"].ToString();
								copyBkupData(cnStrBkup, ds2.Tables[0], j, sql);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion
		#endregion

		//#############################################################################################################
		//##			RESTORE TABLES FROM BACKUP <BEGIN>
		//#############################################################################################################
		#region Restore Tables from Backup

		#region tblAdmin

		/// <summary>
		/// Restore From Backup To Admin Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreAdmin(string cnStrBkup, bool overwrite)
		{
			string sql = string.Empty;
			try
			{
				// Here cnStrBkup is the source: rows are read from the backup file and written
				// into this instance's database.
				cnStrBkup = cnStrBkup + AppendPassword();

				sql = "Select * From tblAdmin";
				// dsGet returns null when the query finds no rows, so an empty backup table skips
				// the whole block, including the transaction. The third argument becomes the
				// DataTable name, which buildUpdateCommand later uses as the table to update, so
				// it must be the real table name.
				using (DataSet ds = dsGet(cnStrBkup, sql, "tblAdmin"))
				{
					if (ds != null)
					{
						// BeginTransaction runs only when IsTransactionValid reports no usable
						// transaction. Otherwise the rows are written inside the one already open,
						// and CommitTransaction below still ends it.
						if (!IsTransactionValid()) BeginTransaction();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// Every row of tblAdmin is restored, although backup copies only the
							// first. sqlLiteral quotes the ID and doubles any embedded single
							// quote.
							sql = "Select * From tblAdmin Where AdminID = " + sqlLiteral(ds.Tables[0].Rows[i]["AdminID"]);
							// copyRestoreData inserts the row when the key select finds nothing.
							// When the row exists, it rewrites it only if overwrite is true;
							// otherwise that row is left as it is.
							copyRestoreData(ds.Tables[0], i, sql, overwrite);
						}
						CommitTransaction();
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure in the reads or writes above ends here, so writes made so far in
				// this transaction are undone before the error is logged and rethrown.
				RollbackTransaction();
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		#endregion

		#region tblAlertContact

		/// <summary>
		/// Restore From Backup To Alert Contact Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreAlertContact(string cnStrBkup, bool overwrite)
		{
			try
			{
				// Empty strings restore the whole table; overwrite is passed through unchanged.
				RestoreAlertContact(cnStrBkup, "", "", overwrite);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restore From Backup To tblAlertContact Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreAlertContact(string cnStrBkup, string startDate, string endDate, bool overwrite)
		{
			string sql = string.Empty;
			try
			{
				// The password is appended before validating the dates, so a bad date pair still
				// throws and reaches the rollback in the catch, with no transaction begun by this
				// method.
				cnStrBkup = cnStrBkup + AppendPassword();

				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblAlertContact" +
						whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblAlertContact";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = dsGet(cnStrBkup, sql, "tblAlertContact"))
				{
					if (ds != null)
					{
						if (!IsTransactionValid()) BeginTransaction();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// Keyed by AlertContactID; with overwrite false, contacts already in
							// this database keep their current values.
							sql = "Select * From tblAlertContact Where AlertContactID = " + sqlLiteral(ds.Tables[0].Rows[i]["AlertContactID"]);
							copyRestoreData(ds.Tables[0], i, sql, overwrite);
						}
						CommitTransaction();
					}
				}
			}
			catch (Exception ex)
			{
				RollbackTransaction();
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		#endregion

		#region tblAlert

		/// <summary>
		/// Restore From Backup To Alert Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreAlert(string cnStrBkup, bool overwrite)
		{
			try
			{
				RestoreAlert(cnStrBkup, "", "", overwrite);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restore From Backup To tblAlert Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreAlert(string cnStrBkup, string startDate, string endDate, bool overwrite)
		{
			string sql = string.Empty;
			try
			{
				cnStrBkup = cnStrBkup + AppendPassword();

				if (startDate != "" && endDate != "")
				{
					// Restore uses the same date fields as backup, so a date range picks the same
					// rows in both directions.
					sql = "Select * From tblAlert" +
						whereDates(startDate, endDate, "AlertDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblAlert";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = dsGet(cnStrBkup, sql, "tblAlert"))
				{
					if (ds != null)
					{
						if (!IsTransactionValid()) BeginTransaction();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							sql = "Select * From tblAlert Where AlertID = " + sqlLiteral(ds.Tables[0].Rows[i]["AlertID"]);
							copyRestoreData(ds.Tables[0], i, sql, overwrite);
						}
						CommitTransaction();
					}
				}
			}
			catch (Exception ex)
			{
				RollbackTransaction();
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		#endregion

		#region tblCard

		/// <summary>
		/// Restore From Backup To Card Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreCard(string cnStrBkup, bool overwrite)
		{
			try
			{
				RestoreCard(cnStrBkup, "", "", overwrite);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restore From Backup To tblCard Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreCard(string cnStrBkup, string startDate, string endDate, bool overwrite)
		{
			string sql = string.Empty;
			try
			{
				cnStrBkup = cnStrBkup + AppendPassword();

				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblCard" +
						whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblCard";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = dsGet(cnStrBkup, sql, "tblCard"))
				{
					if (ds != null)
					{
						if (!IsTransactionValid()) BeginTransaction();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// Cards are matched by CardID in this instance's database.
							sql = "Select * From tblCard Where CardID = " + sqlLiteral(ds.Tables[0].Rows[i]["CardID"]);
							copyRestoreData(ds.Tables[0], i, sql, overwrite);
						}
						CommitTransaction();
					}
				}
			}
			catch (Exception ex)
			{
				RollbackTransaction();
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		#endregion

		#region tblLogEvent

		/// <summary>
		/// Restore From Backup To Log Event Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreLogEvent(string cnStrBkup, bool overwrite)
		{
			try
			{
				RestoreLogEvent(cnStrBkup, "", "", overwrite);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restore From Backup To tblLogEvent Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreLogEvent(string cnStrBkup, string startDate, string endDate, bool overwrite)
		{
			string sql = string.Empty;
			try
			{
				cnStrBkup = cnStrBkup + AppendPassword();

				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblLogEvent" +
						whereDates(startDate, endDate, "LogDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblLogEvent";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = dsGet(cnStrBkup, sql, "tblLogEvent"))
				{
					if (ds != null)
					{
						if (!IsTransactionValid()) BeginTransaction();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// Log events are matched by LogEventID.
							sql = "Select * From tblLogEvent Where LogEventID = " + sqlLiteral(ds.Tables[0].Rows[i]["LogEventID"]);
							copyRestoreData(ds.Tables[0], i, sql, overwrite);
						}
						CommitTransaction();
					}
				}
			}
			catch (Exception ex)
			{
				RollbackTransaction();
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		#endregion

		#region tblLogPrinter

		/// <summary>
		/// Restore From Backup To Log Printer Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreLogPrinter(string cnStrBkup, bool overwrite)
		{
			try
			{
				RestoreLogPrinter(cnStrBkup, "", "", overwrite);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restore From Backup To tblLogPrinter Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreLogPrinter(string cnStrBkup, string startDate, string endDate, bool overwrite)
		{
			string sql = string.Empty;
			try
			{
				cnStrBkup = cnStrBkup + AppendPassword();

				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblLogPrinter" +
						whereDates(startDate, endDate, "LogDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblLogPrinter";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = dsGet(cnStrBkup, sql, "tblLogPrinter"))
				{
					if (ds != null)
					{
						if (!IsTransactionValid()) BeginTransaction();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// Printer log rows are matched by LogPrinterID.
							sql = "Select * From tblLogPrinter Where LogPrinterID = " + sqlLiteral(ds.Tables[0].Rows[i]["LogPrinterID"]);
							copyRestoreData(ds.Tables[0], i, sql, overwrite);
						}
						CommitTransaction();
					}
				}
			}
			catch (Exception ex)
			{
				RollbackTransaction();
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		#endregion

		#region tblLogUser

		/// <summary>
		/// Restore From Backup To Log User Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreLogUser(string cnStrBkup, bool overwrite)
		{
			try
			{
				RestoreLogUser(cnStrBkup, "", "", overwrite);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restore From Backup To tblLogUser Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreLogUser(string cnStrBkup, string startDate, string endDate, bool overwrite)
		{
			string sql = string.Empty;
			try
			{
				cnStrBkup = cnStrBkup + AppendPassword();

				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblLogUser" +
						whereDates(startDate, endDate, "LogDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblLogUser";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = dsGet(cnStrBkup, sql, "tblLogUser"))
				{
					if (ds != null)
					{
						if (!IsTransactionValid()) BeginTransaction();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// User log rows are matched by LogUserID.
							sql = "Select * From tblLogUser Where LogUserID = " + sqlLiteral(ds.Tables[0].Rows[i]["LogUserID"]);
							copyRestoreData(ds.Tables[0], i, sql, overwrite);
						}
						CommitTransaction();
					}
				}
			}
			catch (Exception ex)
			{
				RollbackTransaction();
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		#endregion

		#region tblMedia

		/// <summary>
		/// Restore From Backup To Media Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreMedia(string cnStrBkup, bool overwrite)
		{
			try
			{
				RestoreMedia(cnStrBkup, "", "", overwrite);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restore From Backup To tblMedia Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreMedia(string cnStrBkup, string startDate, string endDate, bool overwrite)
		{
			string sql = string.Empty;
			try
			{
				cnStrBkup = cnStrBkup + AppendPassword();

				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblMedia" +
						whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblMedia";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = dsGet(cnStrBkup, sql, "tblMedia"))
				{
					if (ds != null)
					{
						if (!IsTransactionValid()) BeginTransaction();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// Media rows are matched by MediaID.
							sql = "Select * From tblMedia Where MediaID = " + sqlLiteral(ds.Tables[0].Rows[i]["MediaID"]);
							copyRestoreData(ds.Tables[0], i, sql, overwrite);
						}
						CommitTransaction();
					}
				}
			}
			catch (Exception ex)
			{
				RollbackTransaction();
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		#endregion

		#region tblPrinterGroup

		/// <summary>
		/// Restore From Backup To Printer Group Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestorePrinterGroup(string cnStrBkup, bool overwrite)
		{
			try
			{
				RestorePrinterGroup(cnStrBkup, "", "", overwrite);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restore From Backup To tblPrinterGroup Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestorePrinterGroup(string cnStrBkup, string startDate, string endDate, bool overwrite)
		{
			string sql = string.Empty;
			try
			{
				cnStrBkup = cnStrBkup + AppendPassword();

				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblPrinterGroup" +
						whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblPrinterGroup";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = dsGet(cnStrBkup, sql, "tblPrinterGroup"))
				{
					if (ds != null)
					{
						if (!IsTransactionValid()) BeginTransaction();

						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							// Printer groups are matched by GroupID.
							sql = "Select * From tblPrinterGroup Where GroupID = " + sqlLiteral(ds.Tables[0].Rows[i]["GroupID"]);
							copyRestoreData(ds.Tables[0], i, sql, overwrite);
						}
						CommitTransaction();
					}
				}
			}
			catch (Exception ex)
			{
				RollbackTransaction();
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		#endregion

		#region tblQueue

		/// <summary>
		/// Restore From Backup To Queue Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreQueue(string cnStrBkup, bool overwrite)
		{
			try
			{
				RestoreQueue(cnStrBkup, "", "", overwrite);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restore From Backup To tblQueue Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreQueue(string cnStrBkup, string startDate, string endDate, bool overwrite)
		{
			string sql = string.Empty;
			try
			{
				cnStrBkup = cnStrBkup + AppendPassword();

				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblQueue" +
						whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblQueue";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = dsGet(cnStrBkup, sql, "tblQueue"))
				{
					if (ds != null)
					{
						// Only the queue rows are restored here; their tblQueueCard rows come back
						// through RestoreQueueCard.
						if (ds.Tables[0].Rows.Count > 0)
						{
							if (!IsTransactionValid()) BeginTransaction();

							for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
							{
								sql = "Select * From tblQueue Where QueueID = " + sqlLiteral(ds.Tables[0].Rows[i]["QueueID"]);
								copyRestoreData(ds.Tables[0], i, sql, overwrite);
							}
							CommitTransaction();
						}
					}
				}
			}
			catch (Exception ex)
			{
				RollbackTransaction();
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// Restore From Backup To tblQueueCard Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreQueueCard(string cnStrBkup, bool overwrite)
		{
			// Queue cards are restored in full, with no date filter, independently of which queues
			// were restored.
			string sql = string.Empty;
			try
			{
				cnStrBkup = cnStrBkup + AppendPassword();
				sql = "Select * From tblQueueCard";
				using (DataSet ds = dsGet(cnStrBkup, sql, "tblQueueCard"))
				{
					if (ds != null)
					{
						if (ds.Tables[0].Rows.Count > 0)
						{
							if (!IsTransactionValid()) BeginTransaction();

							for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
							{
								// Both halves of the QueueID and CardID key are quoted.
								// buildUpdateCommand also adds a second key column for
								// tblQueueCard, so an overwrite touches only this pair.
								sql = "Select * From tblQueueCard Where QueueID = " + sqlLiteral(ds.Tables[0].Rows[i]["QueueID"]) +
									" And CardID = " + sqlLiteral(ds.Tables[0].Rows[i]["CardID"]);
								copyRestoreData(ds.Tables[0], i, sql, overwrite);
							}
							CommitTransaction();
						}
					}
				}
			}
			catch (Exception ex)
			{
				RollbackTransaction();
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion

		#region tblUser

		/// <summary>
		/// Restore From Backup To tblUser Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreUser(string cnStrBkup, bool overwrite)
		{
			try
			{
				RestoreUser(cnStrBkup, "", "", overwrite);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restore From Backup To tblUser Table
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreUser(string cnStrBkup, string startDate, string endDate, bool overwrite)
		{
			string sql = string.Empty;
			try
			{
				cnStrBkup = cnStrBkup + AppendPassword();

				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblUser" +
						whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblUser";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				using (DataSet ds = dsGet(cnStrBkup, sql, "tblUser"))
				{
					if (ds != null)
					{
						if (ds.Tables[0].Rows.Count > 0)
						{
							if (!IsTransactionValid()) BeginTransaction();

							for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
							{
								sql = "Select * From tblUser Where UserID = " + sqlLiteral(ds.Tables[0].Rows[i]["UserID"]);
								copyRestoreData(ds.Tables[0], i, sql, overwrite);
							}
							CommitTransaction();
						}
					}
				}
			}
			catch (Exception ex)
			{
				RollbackTransaction();
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		#endregion

		#region tblJob

		/// <summary>
		/// Restore Jobs from Backup
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestoreJob(string cnStrBkup, bool overwrite)
		{
			try
			{
				RestoreJob(cnStrBkup, "", "", overwrite);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restore Jobs from Backup
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		public void RestoreJob(string cnStrBkup, string startDate, string endDate, bool overwrite)
		{
			string sql = string.Empty;
			ArrayList jobs = new ArrayList();
			try
			{
				cnStrBkup = cnStrBkup + AppendPassword();

				if (startDate != "" && endDate != "")
				{
					// Only the IDs are read first; each job's full row and its children are
					// fetched one job at a time below.
					sql = "Select ZPSActionID From tblJob" +
						whereDates(startDate, endDate, "ReceivedDate", "CompleteDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select ZPSActionID From tblJob";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				// The transaction is begun before any read, so the job rows and all their child
				// rows commit or roll back together.
				if (!IsTransactionValid()) BeginTransaction();

				using (DataSet dsJobs = dsGet(cnStrBkup, sql, "tblJob"))
				{
					if (dsJobs != null)
					{
						for (int i = 0; i < dsJobs.Tables[0].Rows.Count; i++)
						{
							// Column 0 is the only column selected, ZPSActionID.
							jobs.Add(dsJobs.Tables[0].Rows[i][0].ToString());
						}
					}
				}
				for (int i = 0; i < jobs.Count; i++)
				{
					// Re-reads the single job row by ID from the backup. Row 0 of the result is
					// the one restored.
					sql = "Select * From tblJob Where ZPSActionID = " + sqlLiteral(jobs[i]);
					using (DataSet ds1 = dsGet(cnStrBkup, sql, "tblJob"))
					{
						if (ds1 != null)
						{
							sql = "Select * From tblJob Where ZPSActionID = " + sqlLiteral(jobs[i]);
							copyRestoreData(ds1.Tables[0], 0, sql, overwrite);
						}
					}
					// Every tblJobData row of this job is restored, each matched by its own
					// JobDataID.
					sql = "Select * From tblJobData Where ZPSActionID = " + sqlLiteral(jobs[i]);
					using (DataSet ds2 = dsGet(cnStrBkup, sql, "tblJobData"))
					{
						if (ds2 != null)
						{
							for (int j = 0; j < ds2.Tables[0].Rows.Count; j++)
							{
								sql = "Select * From tblJobData Where JobDataID = " + sqlLiteral(ds2.Tables[0].Rows[j]["JobDataID"]);
								copyRestoreData(ds2.Tables[0], j, sql, overwrite);
							}
						}
					}
					sql = "Select * From tblJobMag Where ZPSActionID = " + sqlLiteral(jobs[i]);
					using (DataSet ds3 = dsGet(cnStrBkup, sql, "tblJobMag"))
					{
						if (ds3 != null)
						{
							for (int j = 0; j < ds3.Tables[0].Rows.Count; j++)
							{
								// Each tblJobMag row is matched by the job ID plus its Track.
								// buildUpdateCommand adds the same second column when it
								// overwrites.
								sql = "Select * From tblJobMag Where ZPSActionID = " + sqlLiteral(jobs[i]) +
									" And Track = " + sqlLiteral(ds3.Tables[0].Rows[j]["Track"]);
								copyRestoreData(ds3.Tables[0], j, sql, overwrite);
							}
						}
					}
					sql = "Select * From tblJobSide Where ZPSActionID = " + sqlLiteral(jobs[i]);
					using (DataSet ds4 = dsGet(cnStrBkup, sql, "tblJobSide"))
					{
						if (ds4 != null)
						{
							for (int j = 0; j < ds4.Tables[0].Rows.Count; j++)
							{
								// Each tblJobSide row is matched by the job ID plus its Side.
								sql = "Select * From tblJobSide Where ZPSActionID = " + sqlLiteral(jobs[i]) +
									" And Side = " + sqlLiteral(ds4.Tables[0].Rows[j]["Side"]);
								copyRestoreData(ds4.Tables[0], j, sql, overwrite);
							}
						}
					}
					sql = "Select * From tblPrintJob Where ZPSActionID = " + sqlLiteral(jobs[i]);
					using (DataSet ds5 = dsGet(cnStrBkup, sql, "tblPrintJob"))
					{
						if (ds5 != null)
						{
							// Only the first tblPrintJob row of the job is restored, matched by
							// ZPSActionID alone.
							sql = "Select * From tblPrintJob Where ZPSActionID = " + sqlLiteral(jobs[i]);
							copyRestoreData(ds5.Tables[0], 0, sql, overwrite);
						}
					}
				}
				// Reached only after every job and child row is written. Any exception before this
				// point goes to the rollback instead.
				CommitTransaction();
			}
			catch (Exception ex)
			{
				RollbackTransaction();
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion

		#region tblPrinter

		/// <summary>
		/// Restore Printers from Backup
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestorePrinter(string cnStrBkup, bool overwrite)
		{
			try
			{
				RestorePrinter(cnStrBkup, "", "", overwrite);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restore Printers from Backup
		/// </summary>
		/// <param name="cnStrBkup">Backup Database Connection String</param>
		public void RestorePrinter(string cnStrBkup, string startDate, string endDate, bool overwrite)
		{
			string sql = string.Empty;
			ArrayList printers = new ArrayList();
			try
			{
				cnStrBkup = cnStrBkup + AppendPassword();

				if (startDate != "" && endDate != "")
				{
					sql = "Select * From tblPrinter" +
						whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
				}
				else if (startDate == "" && endDate == "")
				{
					sql = "Select * From tblPrinter";
				}
				else
				{
					throw new ArgumentException("Invalid Args");
				}

				// One transaction covers the printers and all three child tables.
				if (!IsTransactionValid()) BeginTransaction();

				using (DataSet ds1 = dsGet(cnStrBkup, sql, "tblPrinter"))
				{
					if (ds1 != null)
					{
						for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
						{
							// Column 0 of the Select * result is taken as the printer's ID.
							// printers starts empty and gets one entry per row, so printers[i] is
							// always the ID of row i used on the next line.
							printers.Add(ds1.Tables[0].Rows[i][0].ToString());
							sql = "Select * From tblPrinter Where PrinterID = " + sqlLiteral(printers[i]);
							copyRestoreData(ds1.Tables[0], i, sql, overwrite);
						}
					}
				}
				// Unlike backup, the three child tables are handled in one pass per printer: image
				// parameters, media, then network.
				for (int i = 0; i < printers.Count; i++)
				{
					sql = "Select * From tblPrinterImgParams Where PrinterID = " + sqlLiteral(printers[i]);
					using (DataSet ds2 = dsGet(cnStrBkup, sql, "tblPrinterImgParams"))
					{
						if (ds2 != null)
						{
							sql = "Select * From tblPrinterImgParams Where PrinterID = " + sqlLiteral(printers[i]);
							// Only row 0 of each child table is restored per printer, matched on
							// PrinterID alone.
							copyRestoreData(ds2.Tables[0], 0, sql, overwrite);
						}
					}
					sql = "Select * From tblPrinterMedia Where PrinterID = " + sqlLiteral(printers[i]);
					using (DataSet ds2 = dsGet(cnStrBkup, sql, "tblPrinterMedia"))
					{
						if (ds2 != null)
						{
							sql = "Select * From tblPrinterMedia Where PrinterID = " + sqlLiteral(printers[i]);
							copyRestoreData(ds2.Tables[0], 0, sql, overwrite);
						}
					}
					sql = "Select * From tblPrinterNet Where PrinterID = " + sqlLiteral(printers[i]);
					using (DataSet ds2 = dsGet(cnStrBkup, sql, "tblPrinterNet"))
					{
						if (ds2 != null)
						{
							sql = "Select * From tblPrinterNet Where PrinterID = " + sqlLiteral(printers[i]);
							copyRestoreData(ds2.Tables[0], 0, sql, overwrite);
						}
					}
				}
				CommitTransaction();
			}
			catch (Exception ex)
			{
				RollbackTransaction();
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion
		#endregion

		//#############################################################################################################
		//##			CLEAN TABLES AFTER BACKUP  <BEGIN>
		//#############################################################################################################
		#region Clean Tables after Backup

		/// <summary>
		/// Delete from specified table.
		/// </summary>
		/// <param name="type">CLEAN_TYPE Enum</param>
		public void Clean(GallaVo.ObroRio.CLEAN_TYPE type)
		{
			try
			{
				// Empty strings delete every row of the chosen table or tables.
				Clean(type, "", "");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Delete from specified table.
		/// </summary>
		/// <param name="type">CLEAN_TYPE Enum</param>
		/// <param name="startDate">Start Date</param>
		/// <param name="endDate">End Date</param>
		public void Clean(GallaVo.ObroRio.CLEAN_TYPE type, string startDate, string endDate)
		{
			string sql = string.Empty;
			ArrayList arlTemp = new ArrayList(); ;
			try
			{
				// Deletes always run against this instance's own database, with the password
				// added, never against a backup file.
				string cnStrDest = this.ConnectionString + AppendPassword();

				// A CLEAN_TYPE with no case below leaves the switch without deleting anything.
				switch (type)
				{
					#region tblAlert <Case>
					case GallaVo.ObroRio.CLEAN_TYPE.Alert:
						// Only startDate decides whether to filter. A non-empty startDate with an
						// empty endDate reaches Convert.ToDateTime("") in whereDates, which throws
						// FormatException; it is logged and rethrown.
						if (startDate != "")
						{
							sql = "Delete From tblAlert " + whereDates(startDate, endDate, "AlertDate");
						}
						else
						{
							sql = "Delete From tblAlert";
						}
						// Each DoCmd opens its own connection and runs one statement, so every
						// delete commits on its own. A later failure leaves earlier deletes in
						// place.
						this.DoCmd(cnStrDest, sql);
						break;
					#endregion

					#region tblAlertContact <Case>
					case GallaVo.ObroRio.CLEAN_TYPE.AlertContact:
						if (startDate != "")
						{
							sql = "Delete From tblAlertContact " + whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
						}
						else
						{
							sql = "Delete From tblAlertContact";
						}
						this.DoCmd(cnStrDest, sql);
						break;
					#endregion

					#region tblCard <Case>
					case GallaVo.ObroRio.CLEAN_TYPE.Card:
						if (startDate != "")
						{
							sql = "Delete From tblCard " + whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
						}
						else
						{
							sql = "Delete From tblCard";
						}
						this.DoCmd(cnStrDest, sql);
						break;
					#endregion

					#region tblJob <Case>
					case GallaVo.ObroRio.CLEAN_TYPE.Job:
						if (startDate != "")
						{
							// Jobs are selected by the same four-field filter as backup and
							// restore, then deleted one ID at a time.
							sql = "Select * From tblJob" + whereDates(startDate, endDate, "ReceivedDate", "CompleteDate", "UpdtDate", "DeleteDate");
						}
						else
						{
							sql = "Select * From tblJob";
						}
						// IDs are collected into arlTemp and the reading DataSet is disposed
						// before any delete starts.
						using (DataSet ds1 = this.DataSetFill(sql, "bkupjob"))
						{
							if (ds1 != null)
							{
								for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
								{
									arlTemp.Add(ds1.Tables[0].Rows[i]["ZPSActionID"].ToString());
								}
							}
						}
						for (int i = 0; i < arlTemp.Count; i++)
						{
							// Child rows of a job (print job, data, mag, side) are deleted before
							// the tblJob row itself, so no child is left pointing at a deleted
							// job. Each of the five statements is its own DoCmd and its own
							// commit.
							this.DoCmd(cnStrDest, "Delete From tblPrintJob Where ZPSActionID = " + arlTemp[i].ToString());
							this.DoCmd(cnStrDest, "Delete From tblJobData Where ZPSActionID = " + arlTemp[i].ToString());
							this.DoCmd(cnStrDest, "Delete From tblJobMag Where ZPSActionID = " + arlTemp[i].ToString());
							this.DoCmd(cnStrDest, "Delete From tblJobSide Where ZPSActionID = " + arlTemp[i].ToString());
							this.DoCmd(cnStrDest, "Delete From tblJob Where ZPSActionID = " + arlTemp[i].ToString());
						}
						break;
					#endregion

					#region tblLog* <Case>
					// The Log case clears all three log tables, tblLogEvent, tblLogPrinter and
					// tblLogUser, each with the same LogDate range.
					case GallaVo.ObroRio.CLEAN_TYPE.Log:
						if (startDate != "")
						{
							sql = "Delete From tblLogEvent " + whereDates(startDate, endDate, "LogDate");
						}
						else
						{
							sql = "Delete From tblLogEvent";
						}
						this.DoCmd(cnStrDest, sql);

						if (startDate != "")
						{
							sql = "Delete From tblLogPrinter " + whereDates(startDate, endDate, "LogDate");
						}
						else
						{
							sql = "Delete From tblLogPrinter";
						}
						this.DoCmd(cnStrDest, sql);

						if (startDate != "")
						{
							sql = "Delete From tblLogUser " + whereDates(startDate, endDate, "LogDate");
						}
						else
						{
							sql = "Delete From tblLogUser";
						}
						this.DoCmd(cnStrDest, sql);
						break;
					#endregion

					#region tblMedia <Case>
					case GallaVo.ObroRio.CLEAN_TYPE.Media:
						if (startDate != "")
						{
							sql = "Delete From tblMedia " + whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
						}
						else
						{
							sql = "Delete From tblMedia";
						}
						this.DoCmd(cnStrDest, sql);
						break;
					#endregion

					#region tblPrinter <Case>
					case GallaVo.ObroRio.CLEAN_TYPE.Printer:
						if (startDate != "")
						{
							// Only PrinterID is selected, since that is all the delete loop needs.
							sql = "Select PrinterID From tblPrinter" + whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
						}
						else
						{
							sql = "Select PrinterID From tblPrinter";
						}

						using (DataSet ds1 = this.DataSetFill(sql, "cleanprn"))
						{
							if (ds1 != null)
							{
								for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
								{
									arlTemp.Add(ds1.Tables[0].Rows[i]["PrinterID"].ToString());
								}
							}
						}
						for (int i = 0; i < arlTemp.Count; i++)
						{
							// For each selected printer, its tblPrinterImgParams rows are deleted
							// first, then the tblPrinter row.
							sql = "Delete From tblPrinterImgParams Where PrinterID = " + arlTemp[i].ToString();
							this.DoCmd(cnStrDest, sql);
							sql = "Delete From tblPrinter Where PrinterID = " + arlTemp[i].ToString();
							this.DoCmd(cnStrDest, sql);
						}
						break;
					#endregion

					#region tblPrinterGroup <Case>
					case GallaVo.ObroRio.CLEAN_TYPE.PrinterGroup:
						if (startDate != "")
						{
							sql = "Delete From tblPrinterGroup " + whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
						}
						else
						{
							sql = "Delete From tblPrinterGroup";
						}
						this.DoCmd(cnStrDest, sql);
						break;
					#endregion

					#region tblQueue <Case>
					case GallaVo.ObroRio.CLEAN_TYPE.Queue:
						if (startDate != "")
						{
							// Queues are chosen by date; their cards are removed by QueueID
							// whatever the cards' own dates.
							sql = "Select * From tblQueue" + whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
						}
						else
						{
							sql = "Select * From tblQueue";
						}
						using (DataSet ds1 = this.DataSetFill(sql, "cleanqueue"))
						{
							if (ds1 != null)
							{
								for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
								{
									arlTemp.Add(ds1.Tables[0].Rows[i]["QueueID"].ToString());
								}
							}
						}
						for (int i = 0; i < arlTemp.Count; i++)
						{
							// Queue-card rows go first, then the queue row, one pair of commits
							// per queue.
							sql = "Delete From tblQueueCard Where QueueID = " + arlTemp[i].ToString();
							this.DoCmd(cnStrDest, sql);
							sql = "Delete From tblQueue Where QueueID = " + arlTemp[i].ToString();
							this.DoCmd(cnStrDest, sql);
						}
						break;
					#endregion

					#region tblUser <Case>
					case GallaVo.ObroRio.CLEAN_TYPE.User:
						if (startDate != "")
						{
							// Users are deleted in a single statement using the three-field date
							// filter.
							sql = "Delete From tblUser " + whereDates(startDate, endDate, "CreateDate", "UpdtDate", "DeleteDate");
						}
						else
						{
							sql = "Delete From tblUser";
						}
						this.DoCmd(cnStrDest, sql);
						break;
						#endregion
				}

			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}
		#endregion

		//#############################################################################################################
		//##			General DB FUNCTIONS <BEGIN>
		//#############################################################################################################
		#region General Database Functions

		/// <summary>
		/// General function to copy table data to another database
		/// </summary>
		/// <param name="cnStrDest">Destination Database Connection String</param>
		/// <param name="dtSrc">DataTable containing source data</param>
		/// <param name="iRow">Row of DataTable to copy</param>
		/// <param name="sql">Sql Statement of the DataTable being copied</param>
		private void copyBkupData(string cnStrDest, DataTable dtSrc, int iRow, string sql)
		{
			DataRow dr = null;
			string cellText = string.Empty;
			string columnName = string.Empty;
			try
			{
				// A fresh connection per call, to the backup file named by cnStrDest. It is never
				// opened explicitly: the adapter's Fill and Update open and close it themselves.
				using (SQLiteConnection cn = new SQLiteConnection(cnStrDest))
				{
					if (cn == null) throw new ArgumentException("Unable to connect to Backup database");

					using (DataSet ds = new DataSet())
					{
						// The command builder derives INSERT and UPDATE statements from the
						// adapter's select. For this the key select must return the table's key
						// columns, which Select * does.
						using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, cn))
						using (SQLiteCommandBuilder commandBuilder = new SQLiteCommandBuilder(adapter))
						{
							// The key select either finds the row already in the backup or returns
							// an empty table that still carries the target schema.
							adapter.Fill(ds, "dsfill");
							if (ds == null) throw new ArgumentException("Backup DataSet was not created");

							using (DataTable backupTable = ds.Tables[0])
							{
								// No match in the backup means insert. A new row is built from the
								// target table's schema and filled column by column from the
								// source row.
								if (backupTable.Rows.Count == 0)
								{
									dr = backupTable.NewRow();

									// Iterates the source's columns and writes each by name. Every
									// source column name must also exist in the backup table, or
									// the assignment throws and the error is logged and rethrown.
									foreach (DataColumn dc in dtSrc.Columns)
									{
										columnName = dc.ColumnName;
										switch (dc.DataType.ToString())
										{
											// Int16 and Int32 values go through text and back to
											// Int32. A DBNull source value stays null in the
											// target.
											case "System.Int32":
											case "System.Int16":
												cellText = dtSrc.Rows[iRow][columnName].ToString();
												dr[columnName] = dtSrc.Rows[iRow].IsNull(columnName) ? (object)DBNull.Value : System.Convert.ToInt32(cellText);
												break;
											// DateTime values, DBNull included, are copied as the
											// same object without conversion.
											case "System.DateTime":
												dr[columnName] = dtSrc.Rows[iRow][columnName];
												break;
											// Any other type, Int64 and text included, is written
											// as its string form. A DBNull here becomes an empty
											// string, not a null.
											default:
												dr[columnName] = dtSrc.Rows[iRow][columnName].ToString();
												break;
										}
									}
									backupTable.Rows.Add(dr);
									// Update runs the builder's INSERT for the added row and
									// commits it through the connection opened for this call.
									adapter.Update(ds, "dsfill");
								}
								else
								{
									// Match found means overwrite: every column of the existing
									// backup row is replaced by the source value. There is no
									// overwrite flag on the backup side, so a second backup of the
									// same row always refreshes it.
									foreach (DataColumn dc in dtSrc.Columns)
									{
										columnName = dc.ColumnName;
										ds.Tables[0].Rows[0][columnName] = dtSrc.Rows[iRow][columnName];
									}
									// The builder's UPDATE writes the changed row back to the
									// backup.
									adapter.Update(ds.Tables[0]);
								}
							}//END using backupTable
						}//END using commandBuilder
					}//END using ds
				}//END using cn
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			finally
			{
				dr = null;
			}
		}

		/// <summary>
		/// General function to copy table data to another database
		/// </summary>
		/// <param name="dtSrc">DataTable containing source data</param>
		/// <param name="iRow">Row of DataTable to copy</param>
		/// <param name="sql">Sql Statement of the DataTable being copied</param>
		/// <param name="overwrite">Force an update of data on the restored table.</param>
		private void copyRestoreData(DataTable dtSrc, int iRow, string sql, bool overwrite)
		{
			DataRow dr = null;
			string cellText = string.Empty;
			string columnName = string.Empty;
			try
			{
				using (DataSet ds = new DataSet())
				{
					// The key select runs through the inherited CreateDataAdapter and
					// FillDataAdapter, not through a backup connection string, so the lookup and
					// any insert go to this instance's database.
					this.CreateDataAdapter(sql);
					this.FillDataAdapter(ds);
					if (ds == null) throw new ArgumentException("Backup DataSet was not created");

					using (DataTable dt = ds.Tables[0])
					{
						// An empty result means the row is missing here and is inserted, whatever
						// overwrite says.
						if (dt.Rows.Count == 0)
						{
							dr = dt.NewRow();

							foreach (DataColumn dc in dtSrc.Columns)
							{
								columnName = dc.ColumnName;
								switch (dc.DataType.ToString())
								{
									// Same per-type conversion as the insert branch of
									// copyBkupData: integers via Int32 with DBNull kept, DateTime
									// as is, everything else as text.
									case "System.Int32":
									case "System.Int16":
										cellText = dtSrc.Rows[iRow][columnName].ToString();
										dr[columnName] = dtSrc.Rows[iRow].IsNull(columnName) ? (object)DBNull.Value : System.Convert.ToInt32(cellText);
										break;
									case "System.DateTime":
										dr[columnName] = dtSrc.Rows[iRow][columnName];
										break;
									default:
										dr[columnName] = dtSrc.Rows[iRow][columnName].ToString();
										break;
								}
							}
							dt.Rows.Add(dr);
							// The insert goes back through the inherited adapter, so it runs under
							// whatever transaction the restore method holds.
							this.UpdateDataAdapter(ds);
						}
						else if (overwrite)
						{
							// Reached only when the row already exists and overwrite is true. The
							// update is built as SQL text and run through the inherited
							// single-argument DoCmd.
							string updateCmd = this.buildUpdateCommand(dtSrc, iRow);
							this.DoCmd(updateCmd);
						}
					}//END using dt
				}//END using ds
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			finally
			{
				dr = null;
			}
		}

		/// <summary>
		/// Build the sql statement for an update rather than an insert.
		/// </summary>
		private string buildUpdateCommand(DataTable dt, int iRow)
		{
			// The statement is built as text because the restore side has no command builder.
			// Values are embedded as quoted literals rather than parameters.
			System.Text.StringBuilder sbSql = new System.Text.StringBuilder();
			try
			{
				// dt.TableName is the name given to dsGet by the restore method, such as
				// tblPrinterNet, which is why those calls pass real table names.
				sbSql.Append(string.Format("Update {0} Set ", dt.TableName));
				string colVal = string.Empty;
				foreach (DataColumn dc in dt.Columns)
				{
					// Every column, the key included, is assigned, each name double-quoted by
					// sqlIdentifier.
					sbSql.Append(string.Format("{0}=", sqlIdentifier(dc.ColumnName)));
					// Columns whose name contains "date" in any case, such as CreateDate,
					// UpdtDate, AlertDate or LogDate, are treated as dates. A column matching the
					// name but holding non-date text fails in Convert.ToDateTime.
					if (System.Text.RegularExpressions.Regex.IsMatch(dc.ColumnName, "date",
						System.Text.RegularExpressions.RegexOptions.IgnoreCase))
					{
						if (!string.IsNullOrEmpty(dt.Rows[iRow][dc.ColumnName].ToString()))
						{
							// Dates are written as quoted text with four fractional-second digits.
							sbSql.Append(string.Format("'{0}', ",
								(System.Convert.ToDateTime(dt.Rows[iRow][dc.ColumnName]).ToString("yyyy-MM-dd HH:mm:ss.ffff"))));
						}
						else
						{
							// An empty value (DBNull) in a date column is written as
							// SqlString.Null, whose text is Null, so the column becomes SQL NULL.
							sbSql.Append(string.Format("{0}, ", SqlString.Null));
						}
					}
					else
					{
						// Every non-date column is quoted as text, numbers included, with single
						// quotes doubled. A DBNull becomes '' rather than NULL.
						colVal = dt.Rows[iRow][dc.ColumnName].ToString().Replace("'", "''");
						sbSql.Append(string.Format("'{0}', ", colVal));
					}
				}
				// Drops the trailing ", " left after the last column. Example: columns ID=7,
				// CreateDate=DBNull and Note="it's" in table T build Update T Set "ID"='7',
				// "CreateDate"=Null, "Note"='it''s' before the Where.
				sbSql = sbSql.Remove(sbSql.Length - 2, 2);
				// The first column of the table is taken as its key. The example above ends with
				// Where "ID"='7'.
				sbSql.Append(string.Format(" Where {0}={1}", sqlIdentifier(dt.Columns[0].ColumnName), sqlLiteral(dt.Rows[iRow][dt.Columns[0].ColumnName])));
				// These three tables have two-part keys, so the second column is added to the
				// Where, matching the Track, Side and CardID pairs used by their restore key
				// selects.
				if (System.Text.RegularExpressions.Regex.IsMatch(dt.TableName, "(tblJobMag|tblJobSide|tblQueueCard)",
					System.Text.RegularExpressions.RegexOptions.IgnoreCase))
				{
					sbSql.Append(string.Format(" And {0}={1}", sqlIdentifier(dt.Columns[1].ColumnName), sqlLiteral(dt.Rows[iRow][dt.Columns[1].ColumnName])));
				}
			}
			catch (Exception ex)
			{
				// Errors are logged but not rethrown. The method then returns whatever part of the
				// statement had been built, and copyRestoreData runs it.
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
			}
			return sbSql.ToString();
		}

		/// <summary>
		/// Format a value as a quoted SQL string literal.
		/// </summary>
		private static string sqlLiteral(object value)
		{
			// Convert.ToString turns null and DBNull into "", giving ''. For example 42 becomes
			// '42' and a'b becomes 'a''b'.
			return "'" + Convert.ToString(value).Replace("'", "''") + "'";
		}

		/// <summary>
		/// Format a name as a quoted SQL identifier.
		/// </summary>
		private static string sqlIdentifier(string name)
		{
			// Doubles embedded double quotes, so a"b becomes "a""b".
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		/// <summary>
		/// Runs one statement on its own connection, for deletes in Clean. Nothing here joins the
		/// restore transaction; the statement commits as soon as ExecuteNonQuery returns.
		/// </summary>
		public void DoCmd(string cnString, string sSql)
		{
			try
			{
				using (SQLiteConnection cn = new SQLiteConnection(cnString))
				{
					// Unlike the adapter-based methods, a bare command needs the connection opened
					// explicitly.
					cn.Open();
					if (cn == null) throw new ArgumentException("Unable to open backup database");

					using (SQLiteCommand cmd = new SQLiteCommand(sSql, cn))
					{
						// The number of affected rows is discarded, so deleting zero rows is not
						// an error.
						cmd.ExecuteNonQuery();
					}//END using cmd
				}//END using cn
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				// Callers receive an ArgumentException carrying only the original message. The
				// original exception and its type are not attached, and the full text survives
				// only in the log.
				throw new ArgumentException(ex.Message);
			}
		}

		/// <summary>
		/// Reads the given query from the backup file into a new DataSet whose first table is named
		/// tableName. The caller owns and disposes the result.
		/// </summary>
		private DataSet dsGet(string cnString, string sql, string tableName)
		{
			DataSet ds = null;
			try
			{
				using (SQLiteConnection cn = new SQLiteConnection(cnString))
				{
					if (cn == null) throw new ArgumentException("Unable to open backup database");

					using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, cn))
					{
						ds = new DataSet();
						// Fill opens and closes the connection itself, so the returned DataSet is
						// detached from the file.
						adapter.Fill(ds, tableName);
						if (ds == null) return null;
						if (ds.Tables.Count == 0) { ds.Dispose(); ds = null; }
						// A query that finds no rows yields null rather than an empty DataSet.
						// This is why every restore caller checks for null and skips its work, and
						// in most cases its transaction, for an empty result.
						if (ds.Tables[0].Rows.Count == 0) { ds.Dispose(); ds = null; }
					}//END using adapter
				}//END using cn
			}
			catch (Exception ex)
			{
				// A partly built DataSet is disposed before the error is rethrown, so nothing
				// leaks to the caller.
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				if (ds != null)
				{
					ds.Dispose();
					ds = null;
				}
				throw;
			}
			return ds;
		}

		/// <summary>
		/// Call SQLite vacuum procedure
		/// </summary>
		public void Vacuum()
		{
			try
			{
				// Uses the inherited single-argument DoCmd. SQLite rebuilds the whole database
				// file for VACUUM and rejects it while a transaction is open on that connection.
				DoCmd("VACUUM");
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// Password for SQLite db
		/// </summary>
		/// <returns>
		/// Password as string
		/// </returns>
		private string AppendPassword()
		{
			// The result starts with a semicolon so it can be appended straight onto an existing
			// connection string. System.Data.SQLite reads the Password keyword when opening the
			// database file.
			return ";Password=" + SQLite3.dbPassword();
		}

		#endregion

	}//END DALDBMgr Class
}//END DRAVIREX Namespace
