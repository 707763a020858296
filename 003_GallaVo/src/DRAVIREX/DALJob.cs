/*
 * Reads and writes print-job records in tblJob and its related tables tblJobSide, tblJobData,
 * tblJobMag and tblPrintJob. It builds SQL text and passes it to the inherited DoCmd and
 * DataSetFill helpers. A job's state is not a column: it comes from which of StartDate,
 * CompleteDate and DeleteDate are null, plus a JobPriority of -1 for held jobs, and the count,
 * list and next-job queries all filter on these combinations. Job IDs and job-data IDs are
 * computed as one more than the current maximum, in a step separate from the insert that uses
 * them. Most writers throw when zero rows change, and every catch logs through Logger before
 * rethrowing, except the one in GetLastJobDataID.
 */
using System;
using System.Data;	
using GallaVo.ObroRio;

namespace DRAVIREX
{
	internal class DALJob : DRAVIREX
	{
		/// <summary>
		/// Inserts one tblJob row keyed by the zpsActionID the caller supplies, and returns that
		/// same ID once the insert reports a changed row. ReceivedDate is stamped with GetDateTime,
		/// while StartDate, CompleteDate and DeleteDate are not written here.
		/// </summary>
		public int CreateJob(int queueID, //0
		                     int zpsActionID, //1
		                     short jobPriority, //2
		                     string senderUUID, //3
		                     int deleteAfter, //4
		                     short cardType, //5
		                     short source, //6
		                     short destination, //7
		                     short thickness, //8
		                     short copies, //9
		                     short sides, //10
		                     int mag, //11
		                     int contact, //12
		                     int contactless, //13
		                     string clientIPAddr //14
		                    )
		{
			try {
				// Zero is rejected before any SQL runs; the catch below logs and rethrows this
				// like any database error.
				if (zpsActionID == 0) throw new ArgumentException("Invalid ZPS Action ID");
				
				Logger.WriteToLog(string.Format("DALJob:CreateJob - Adding zpsActionID {0}", zpsActionID),
				                  Logger.LogLevel.Debug);
				
				// String arguments go through SqlText and are wrapped in single quotes, and
				// numeric arguments are concatenated as their text. GetDateTime's result is
				// inserted unquoted, so it has to be a complete SQL date expression.
				int ret =
					DoCmd(
						"Insert Into tblJob " +
						" (ZPSActionID," +
						"QueueID," +
						"JobPriority," +
						"SenderUUID," +
						"DeleteAfter," +
						"CardType," +
						"Source, " +
						"Destination," +
						"Thickness," +
						"Copies," +
						"Sides," +
						"Mag," +
						"Contact," +
						"Contactless," +
						"ClientIPAddr, " +
						"ReceivedDate) " +
						"Values(" +
						zpsActionID + "," +
						queueID + "," +
						jobPriority + ",'" +
						SqlText(senderUUID) + "'," +
						deleteAfter + "," +
						cardType + "," +
						source + "," +
						destination + "," +
						thickness + "," +
						copies + "," +
						sides + "," +
						mag + "," +
						contact + "," +
						contactless + ",'" +
						SqlText(clientIPAddr) + "'," +
						GetDateTime() + ")"
					);
				
				Logger.WriteToLog(string.Format("DALJob:CreateJob - {0} rows changed for zpsActionID {1}",
				                                ret, zpsActionID),
				                                Logger.LogLevel.Debug);
				
				// DoCmd's return is used as the affected-row count; zero means nothing was
				// inserted and becomes an exception.
				if (ret == 0) {
					throw new ArgumentException("Job not added");
				}
			}
			catch (Exception ex) {
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}

			// The ID returned is the input value, not one read back from the database.
			return zpsActionID;
		}

		/// <summary>
		/// Soft-deletes a job: the row stays and only DeleteDate is stamped. This puts the job in
		/// the Deleted state used by GetJobCount and dsJobList, and also in Failed if StartDate was
		/// already set. Throws when no row matches zpsActionID.
		/// </summary>
		public void DeleteJob(int zpsActionID) {
			try {
				// The date is computed once, so the logged value is the same one written to the
				// row.
				string date = GetDateTime();
				string dbgMsg = string.Format("DALJob:DeleteJob - zpsActionID:{0}, date:{1}",
				                              zpsActionID,
				                              date);
				Logger.WriteToLog(dbgMsg, Logger.LogLevel.Debug);
				
				string strCommand = string.Empty;
				
				int ret = 0;
				strCommand =
					"Update tblJob " +
					"Set DeleteDate = " + date + " " +
					"Where ZPSActionID = " + zpsActionID
				;
				ret += DoCmd(strCommand);
				
				if (ret == 0) {
					throw new ArgumentException("Job not deleted");
				}
			}
			catch (Exception ex) {
				string errMsg = string.Format("DALJob:DeleteJob - zpsActionID:{0}, Exception:{1}",
				                              zpsActionID,
				                              ex);
				Logger.WriteToLog(errMsg, Logger.LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// Sets the DeleteJob flag to 1 without touching DeleteDate, so the job's state does not
		/// change. GetDeleteJobFlag reads this flag back only while the job is active. The log and
		/// error text use the name SetDeleteJobFlag.
		/// </summary>
		public void UpdateDeleteJobFlag (int zpsActionID) {
			try {
				string dbgMsg = string.Format("DALJob:SetDeleteJobFlag - zpsActionID:{0}",
				                              zpsActionID);
				Logger.WriteToLog(dbgMsg, Logger.LogLevel.Debug);
				
				string strCommand = string.Empty;
				int ret = 0;
				strCommand =
					"Update tblJob " +
					"Set DeleteJob = 1 " +
					"Where ZPSActionID = " + zpsActionID
				;
				
				ret += DoCmd(strCommand);
				
				if (ret == 0) throw new ArgumentException("Job not deleted");
			}
			catch (Exception ex) {
				string errMsg = string.Format("DALJob:SetDeleteJobFlag - zpsActionID:{0}, Exception:{1}",
				                               zpsActionID,
				                               ex);
				Logger.WriteToLog(errMsg, Logger.LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// Writes JobPriority directly. GetNextJob takes the lowest value first and skips negative
		/// values, and dsJobList treats exactly -1 as Held. Setting -1 therefore parks an unstarted
		/// job, and a non-negative value puts it back into the pending order.
		/// </summary>
		public void UpdateJobPriority(int zpsActionID, short priorityLevel) {
			try {
				string strCommand = string.Empty;
				int ret = 0;
				strCommand =
					"Update tblJob " +
					"Set JobPriority = " + priorityLevel + " " +
					"Where ZPSActionID = " + zpsActionID
				;
				
				ret += DoCmd(strCommand);
				
				if (ret == 0) throw new ArgumentException("Job priority not set");
			}
			catch (Exception ex) {
				string errMsg = string.Format("DALJob:SetJobPriority - zpsActionID:{0}, Exception:{1}",
				                               zpsActionID,
				                               ex);
				Logger.WriteToLog(errMsg, Logger.LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// Fetch the count of jobs based on the status of the given job state.
		/// </summary>
		/// <param name="jobState">JOB_STATE</param>
		public int GetJobCount(JOB_STATE jobState)
		{
			int ret = 0;
			try {
				string strCommand = "Select Count(ZPSActionID) As Cnt From tblJob";
				// Each state is a null pattern: Pending has no Start, Complete or Delete date;
				// Active has Start only; Completed has Complete without Delete; Deleted has
				// Delete; Failed has Start and Delete. A started-then-deleted job therefore counts
				// as both Failed and Deleted. Any other JOB_STATE, such as Held or NextJob, adds
				// no Where clause and counts every row.
				switch (jobState) {
					case JOB_STATE.Active:
						strCommand +=
							" Where StartDate Is Not Null And " +
							"CompleteDate Is Null And " +
							"DeleteDate Is Null";
						break;
					
					case JOB_STATE.Completed:
						strCommand +=
							" Where CompleteDate Is Not Null And " +
							"DeleteDate Is Null";
						break;
					case JOB_STATE.Deleted:
						strCommand += " Where DeleteDate Is Not Null";
						break;
					case JOB_STATE.Pending:
						strCommand +=
							" Where StartDate Is Null And " +
							"CompleteDate Is Null And " +
							"DeleteDate Is Null";
						break;
					case JOB_STATE.Failed:
						strCommand +=
							" Where StartDate Is Not Null And " +
							"DeleteDate Is Not Null";
						break;
				}
				using (DataSet ds = DataSetFill(strCommand, "getjobcount"))
				{
					// Count yields one row with one column, so cell [0][0] holds the result.
					if (ds != null) ret = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
				}
			}
			catch (Exception ex) {
				ret = 0;
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			
			return ret;
		}

		/// <summary>
		/// Counts active jobs (started, not completed, not deleted) that have a tblPrintJob row for
		/// printerAlias. The inner join leaves out jobs with no print-job row.
		/// </summary>
		public int GetActiveJobsForPrinter(string printerAlias) {
			int jobCount = 0;
			
			try {
				string strCommand =
					"Select Count(tblPrintJob.PrinterAlias) As Cnt " +
					"From tblJob " +
					"Inner Join tblPrintJob ON tblJob.ZPSActionID = tblPrintJob.ZPSActionID " +
					"Where tblPrintJob.PrinterAlias = '" + SqlText(printerAlias) + "' " +
					"And tblJob.StartDate Is Not Null And " +
					"tblJob.CompleteDate Is Null And " +
					"tblJob.DeleteDate Is Null";
					
				using (DataSet ds = DataSetFill(strCommand, "jobcount")) {
					if (ds != null) jobCount = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
				}
			}
			catch (Exception ex) {
				jobCount = -1;
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return jobCount;
		}

		/// <summary>
		/// Picks the active job with the oldest StatusDate, so the job whose status was recorded
		/// longest ago comes first. Only the first row's ZPSActionID is read.
		/// </summary>
		public int GetNextJobForStatusCheck() {
			int ret = 0;
			try {
				using (DataSet ds = DataSetFill(
					"Select ZPSActionID " +
					"From tblJob " +
					"Where DeleteDate Is Null And " +
					"StartDate Is Not Null And " +
					"CompleteDate Is Null " +
					"Order By tblJob.StatusDate",
					"getnextjobforstatus")) {
					if (ds != null) ret = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
				}
				
				Logger.WriteToLog(string.Format("BLLJob:GetNextJobForStatusCheck - zpsActionID:{0}", ret),
				                  Logger.LogLevel.Debug);
			}
			catch (Exception ex) {
				ret = 0;
				string errMsg = string.Format("DALJob:GetNextJobForStatusCheck - Exception: {0}", ex.ToString());
				Logger.WriteToLog(errMsg, Logger.LogLevel.Error);
				throw;
			}
			return ret;
		}

		/// <summary>
		/// Fetches the ID following the highest ID that has been stored in the tblJob table.
		/// </summary>
		/// <returns>int</returns>
		public int GetNextZPSActionID()
		{
			int ret = 0;

			try {
				using (DataSet ds = DataSetFill("Select Max(ZPSActionID) As m From tblJob", "gnzaid"))
				{
					if (ds != null) ret = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
				}
				// Adds one to the current maximum: with 41 as the highest stored ID, this returns
				// 42.
				ret++;
			}
			catch (Exception ex) {
				ret = 0;
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return ret;
		}

		/// <summary>
		/// Runs the same maximum query as GetNextZPSActionID without the increment, giving the
		/// highest ID already stored.
		/// </summary>
		internal int GetLastZPSActionID() {
			int ret = 0;
			try {
				using (DataSet ds = DataSetFill("Select Max(ZPSActionID) As m From tblJob", "gnzaid")) {
					if (ds != null) ret = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
				}
			}
			catch (Exception ex) {
				ret = 0;
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return ret;
		}

		/// <summary>
		/// Loads one tblJob row into rec, which is passed by ref so the caller's struct is filled
		/// in place. Only the first row of the result is read, and if DataSetFill returns null, rec
		/// is left unchanged.
		/// </summary>
		public void GetJobRec(int zpsActionID, ref JOB_REC rec)
		{
			try {
				using (DataSet ds = DataSetFill("Select * From tblJob Where ZPSActionID = " + zpsActionID, "getjobrec"))
				{
					if (ds != null) {
						rec.queueID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["QueueID"]);
						rec.jobPriority = Globals.ConvertDataType<short>(ds.Tables[0].Rows[0]["JobPriority"]);
						rec.senderUUID = ds.Tables[0].Rows[0]["SenderUUID"].ToString();
						// DeleteAfter, Mag, Contact and Contactless are passed to CreateJob as int
						// but are read back here as bool.
						rec.deleteAfter = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[0]["DeleteAfter"]);
						rec.cardType = Globals.ConvertDataType<short>(ds.Tables[0].Rows[0]["CardType"]);
						rec.source = Globals.ConvertDataType<JOB_SOURCE>(ds.Tables[0].Rows[0]["Source"]);
						rec.destination = Globals.ConvertDataType<JOB_DESTINATION>(ds.Tables[0].Rows[0]["Destination"]);
						rec.thickness = Globals.ConvertDataType<short>(ds.Tables[0].Rows[0]["Thickness"]);
						rec.copies = Globals.ConvertDataType<short>(ds.Tables[0].Rows[0]["Copies"]);
						rec.sides = Globals.ConvertDataType<short>(ds.Tables[0].Rows[0]["Sides"]);
						rec.mag = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[0]["Mag"]);
						rec.contact = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[0]["Contact"]);
						rec.contactless = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[0]["Contactless"]);
						rec.clientIPAddr = ds.Tables[0].Rows[0]["ClientIPAddr"].ToString();

						// Nullable ToString gives an empty string when there is no value, so a
						// date that converts to null is stored in rec as empty text.
						rec.receivedDate = Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["ReceivedDate"]).ToString();
						rec.startDate = Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["StartDate"]).ToString();
						rec.completeDate = Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["CompleteDate"]).ToString();
						rec.updtDate = Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["UpdtDate"]).ToString();
						Logger.WriteToLog(
							string.Format("DALJob:GetJobRec - zpsActionID:{0}, DeleteDate:{1}", zpsActionID, ds.Tables[0].Rows[0]["DeleteDate"])
							.ToString()
							,Logger.LogLevel.Debug);
						rec.deleteDate = Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["DeleteDate"]).ToString();
						rec.statusDate = Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["StatusDate"]).ToString();
						rec.deleteJob = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[0]["DeleteJob"]);
						rec.zpsActionID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["ZPSActionID"]);
						
						
						// A queueID of 0 means no queue and gets an empty name without a lookup.
						// Otherwise a DALQueue is created and disposed just for this one call.
						if (rec.queueID != 0) {
							using (DALQueue dalQueue = new DALQueue()) { rec.queueName = dalQueue.GetQueueName(rec.queueID); }
						}
						else {
							rec.queueName = "";
						}
						
					}
				}
			}
			catch (Exception ex) {
				// zpsActionID is cleared before rethrowing, so a caller that catches the exception
				// can tell from the 0 that the record was not loaded.
				rec.zpsActionID = 0;
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// Returns the flag set by UpdateDeleteJobFlag. The query only matches jobs that are
		/// started, not completed and not deleted.
		/// </summary>
		public bool GetDeleteJobFlag(int zpsActionID) {
			bool ret = false;
			try {
				using (DataSet ds = DataSetFill(
					"Select DeleteJob " +
					"From tblJob " +
					"Where ZPSActionID = " + zpsActionID + " And " +
					"DeleteDate Is Null And " +
					"StartDate Is Not Null And " +
					"CompleteDate Is Null",
					"gdjf")) {
					if (ds != null) ret = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[0][0]);
				}
			}
			catch (Exception ex) {
				ret = false;
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return ret;
		}

		/// <summary>
		/// Selects the next job to start from one queue: unstarted, undeleted, with non-negative
		/// priority. Rows are ordered by JobPriority ascending and then ReceivedDate, so the lowest
		/// number wins and ties go to the oldest job. For example, jobs with priorities 2, 0 and 0
		/// yield the older of the two 0s. A queueID of 0 or less returns false without querying.
		/// </summary>
		public bool GetNextJob(int queueID, out int zpsActionID, out string queueName) {
			bool ret = false;
			// The out parameters are set first so they hold defined values on every return path,
			// including the false return.
			zpsActionID = 0;
			queueName = string.Empty;
			try {
				if (queueID > 0) {
					
					string strCommand = 
					"Select " +
					"tblJob.ZPSActionID, " +
					"tblQueue.QueueName, " +
					"tblJob.JobPriority " +
					"From tblJob " +
					"INNER JOIN tblQueue ON tblJob.QueueID = tblQueue.QueueID"
					;
					
					
					strCommand += " Where " +
						"tblJob.StartDate Is Null And " +
						"tblJob.DeleteDate Is Null And " +
						"tblJob.QueueId = " + queueID + " And " +
						"tblJob.JobPriority >= 0 " +
						"Order By tblJob.JobPriority, tblJob.ReceivedDate";
					
					using (DataSet ds = DataSetFill(strCommand, "joblist"))
					{
						// Returns true and fills both out values from the first row only when
						// DataSetFill gives a DataSet.
						if (ds != null) {
							zpsActionID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["ZPSActionID"]);
							queueName = ds.Tables[0].Rows[0]["QueueName"].ToString();
							ret = true;
						}
					}
				}
			}
			catch (Exception ex) {
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return ret;
		}

		/// <summary>
		/// Returns the IDs of active jobs assigned to printerAlias, ordered by StatusDate as in
		/// GetNextJobForStatusCheck. If DataSetFill returns null, the out array stays null rather
		/// than empty.
		/// </summary>
		public void GetActiveJobList(string printerAlias, out int[] zpsActionIDList) {
			zpsActionIDList = null;
			try {
				string strCommand =
					"Select tblJob.ZPSActionID " +
					"From tblJob " +
					"INNER JOIN tblPrintJob ON tblJob.ZPSActionID = tblPrintJob.ZPSActionID " +
					"Where tblPrintJob.PrinterAlias = '" + SqlText(printerAlias) + "' " +
					"And tblJob.StartDate Is Not Null And " +
					"tblJob.CompleteDate Is Null And " +
					"tblJob.DeleteDate Is Null " +
					"Order By tblJob.StatusDate";
					
				using (DataSet ds = DataSetFill(strCommand, "getactivejoblist")) {
					if (ds != null)
					{
						int jobCount = ds.Tables[0].Rows.Count;
						// The array length equals the row count, and index i holds row i in
						// StatusDate order.
						zpsActionIDList = new int[jobCount];
						for (int i = 0; i < jobCount; i++)
							zpsActionIDList[i] = Globals.ConvertDataType<int>(ds.Tables[0].Rows[i]["ZPSActionID"]);
					}
				}
			}
			catch (Exception ex) {
				string errMsg = string.Format("DALJob:GetActiveJobList (printerAlias:{0}), Exception: {1}\r\n",
				                              printerAlias, ex);
				Logger.WriteToLog(errMsg, Logger.LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// Updates one tblJob column named by the JOB_FIELD value and also stamps UpdtDate. Unlike
		/// most writers here, it returns the affected-row count instead of throwing on zero.
		/// </summary>
		public int SetField(int zpsActionID, JOB_FIELD field, object value) {
			int ret = 0;
			try {
				// A null value has no runtime type to switch on, so it is rejected first.
				if (value == null) throw new ArgumentException("Invalid Value");
				
				// Concatenating the enum writes its member name, so each JOB_FIELD name must match
				// a tblJob column.
				string strCommand = "Update tblJob Set " + field + " = ";
				// The value's runtime type picks the SQL literal: strings are quoted through
				// SqlText, booleans become 1 or 0, and anything else uses its text unquoted. Each
				// case ends with a comma because UpdtDate follows. For example, value true for job
				// 7 builds Update tblJob Set <field> = 1, UpdtDate = <date> Where ZPSActionID = 7.
				switch(value.GetType().ToString())
				{
					case "System.String":
						strCommand += "'" + SqlText(value.ToString()) + "',";
						break;
					case "System.Boolean":
						if (value.Equals(true)) 
							strCommand += "1,";
						else
							strCommand += "0,";
						break;
					default:
						strCommand += value + ",";
						break;
				}
				strCommand += " UpdtDate = " + GetDateTime() +
					" Where ZPSActionID = " + zpsActionID;
					
				ret = DoCmd(strCommand);
			}
			catch (Exception ex)
			{
				string errMsg = string.Format("DALJob:SetField - zpsActionID:{0}, field:{1}, object:{2}, Exception: {3}",
				                              zpsActionID, field, value, ex);
				Logger.WriteToLog(errMsg, Logger.LogLevel.Error);
				throw;
			}
			return ret;
		}

		/// <summary>
		/// Set the current date for the given field
		/// </summary>
		/// <param name="jobDate">JobDate field to be set</param>
		public void SetDate(int zpsActionID, JOB_DATE jobDate)
		{
			try{
				string date = GetDateTime();
				string dbgMsg = string.Format("DALJob:SetDate - zpsActionID:{0}, type:{1}, date:{2}", 
				                              zpsActionID, jobDate, date);
				Logger.WriteToLog(dbgMsg, Logger.LogLevel.Info);

				// Enum.GetName turns the JOB_DATE member into the column name, so each member must
				// name a date column of tblJob. The date is logged at Info level before the
				// update, and the method throws when no row matches.
				string strCommand = "Update tblJob Set " + System.Enum.GetName(typeof(JOB_DATE), jobDate);
				strCommand += " = " + date +
					" Where ZPSActionID = " + zpsActionID;
					
				int ret = DoCmd(strCommand);
				if (ret == 0) throw new ArgumentException("Date not set");
			}
			catch (Exception ex) {
				string errMsg = string.Format("DALJob:SetDate - zpsActionID:{0}, Exception: {1}",
				                              zpsActionID, ex);
				Logger.WriteToLog(errMsg, Logger.LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// Sets the chosen date column back to NULL, reversing SetDate. Concatenating jobDate
		/// yields the same member name that SetDate gets from Enum.GetName. Throws when no row
		/// matches.
		/// </summary>
		public void ClearDate(int zpsActionID, JOB_DATE jobDate)
		{
			try {
				string strCommand = "Update tblJob SET " + jobDate;
				strCommand += " = NULL WHERE ZPSActionID = " + zpsActionID;
				
				int ret = DoCmd(strCommand);
				if (ret == 0) throw new ArgumentException("Date not cleared");
			}
			catch (Exception ex) {
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// Inserts one tblJobSide row with CreateDate stamped; dsJobSide reads these rows back
		/// ordered by Side.
		/// </summary>
		public void CreateJobSide(int zpsActionID, //0
		                          short side, //1
		                          short orientation, //2
		                          short rotation, //3
		                          short sharpness, //4
		                          short kMode //5
		                         )
		{
			try {
				string cmdStr =
					"Insert Into tblJobSide " +
					"(ZPSActionID," +
					"Side," +
					"Orientation," +
					"Rotation," +
					"Sharpness," +
					"KMode," +
					"CreateDate) " +
					"Values (" +
					zpsActionID + "," +
					side + "," +
					orientation + "," +
					rotation + "," +
					sharpness + "," +
					kMode + "," +
					GetDateTime() +
					")";
					
				int ret = DoCmd(cmdStr);
				if (ret == 0) throw new ArgumentException("Job Side not added");
			}
			catch (Exception ex) {
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// Inserts one tblJobData row with an explicit JobDataID; dsJobData returns these rows for
		/// one side, ordered by Reference. The kConvType argument is stored in the MonoConvType
		/// column.
		/// </summary>
		public void CreateJobData(int zpsActionID, //0
		                          short reference, //1
		                          short side, //2
		                          short printType, //3
		                          int fillColor, //4
		                          short opacity, //5
		                          int x, //6
		                          int y, //7
		                          int placement, //8
		                          int overprint, //9
		                          int obscure, //10
		                          int kConvType, //11
		                          short preheat //12
		                         )
		{
			try {
				// The ID is computed by a separate query just before the insert that uses it.
				int jobDataID = getNextJobDataID();
				
				string cmdStr =
					"Insert Into tblJobData " +
					"(JobDataID," +
					"ZPSActionID," +
					"Reference,Side," +
					"PrintType," +
					"FillColor," +
					"Opacity," +
					"X,Y," +
					"Placement," +
					"Overprint, " +
					"Obscure," +
					"MonoConvType," +
					"Preheat," +
					"CreateDate) " +
					"Values (" +
					jobDataID + "," +
					zpsActionID + "," +
					reference + "," +
					side + "," +
					printType + "," +
					fillColor + "," +
					opacity + "," +
					x + "," +
					y + "," +
					placement + "," +
					overprint + "," +
					obscure + "," +
					kConvType + "," +
					preheat + "," +
					GetDateTime() + ")";
					
				int ret = DoCmd(cmdStr);
				
				if (ret == 0) throw new ArgumentException("Job data not added");
			}
			catch (Exception ex) {
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// Takes the larger of the table's highest JobDataID and the value DALID holds under
		/// jobdata, then adds one. With 10 in the table and 15 stored, the result is 16; with 20 in
		/// the table and 15 stored, it is 21. The stored value is only read here.
		/// </summary>
		private int getNextJobDataID() {
			int ret = 0;
			int storedID = 0;
			try {
				using (DataSet ds = DataSetFill("Select Max(JobDataID) As m From tblJobData", "gnjdid"))
				{
					if (ds != null) ret = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
				}

				DALID dalID = new DALID();
				storedID = dalID.GetID("jobdata");

				ret = Math.Max(ret, storedID);

				ret++;
			}
			catch (Exception ex) {
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return ret;
		}

		/// <summary>
		/// Returns the table's highest JobDataID, without the DALID value or the increment. On
		/// failure it logs and returns 0 instead of rethrowing.
		/// </summary>
		internal int GetLastJobDataID() {
			int ret = 0;
			try {
				using (DataSet ds = DataSetFill("Select Max(JobDataID) As m From tblJobData", "gnjdid")) {
					if (ds != null) ret = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
				}
			}
			catch (Exception ex) {
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
			}
			return ret;
		}

		/// <summary>
		/// Inserts one tblJobMag row; data is quoted through SqlText and the type argument goes
		/// into the EncodeType column. dsJobMag returns these rows ordered by Track.
		/// </summary>
		public void CreateJobMag(int zpsActionID,  //0
		                         short track,  //1
		                         short side,  //2
		                         string data, //3
		                         short type, //4
		                         short format, //5
		                         short coercivity, //6
		                         int verify //7
		                        )
		{
			try {
				string cmdStr =
					"Insert Into tblJobMag " +
					"(ZPSActionID," +
					"Track," +
					"Side," +
					"Data," +
					"EncodeType," +
					"Format," +
					"Coercivity," +
					"Verify," +
					"CreateDate) " +
					"Values (" +
					zpsActionID + "," +
					track + "," +
					side + ",'" +
					SqlText(data) + "'," +
					type + "," +
					format + "," +
					coercivity + "," +
					verify + "," +
					GetDateTime() + ")";
					
				int ret = DoCmd(cmdStr);
				
				if (ret == 0) throw new ArgumentException("Job Mag not added");
			}
			catch (Exception ex) {
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw ex;
			}
		}

		/// <summary>
		/// Links a job to a printer by inserting a tblPrintJob row. GetActiveJobsForPrinter,
		/// GetActiveJobList and GetPrintJobRec all reach jobs through this row, so an active job
		/// without one does not appear in the per-printer queries.
		/// </summary>
		public void CreatePrintJob(int zpsActionID, //0
		                           int printerActionID, //1
		                           string printerAlias, //2
		                           short copiesRequested //3
		                          )
		{
			try {
				string date = GetDateTime();
				string dbgMsg = string.Format("DALJob:CreatePrintJob - zpsActionID:{0}, date:{1}", zpsActionID, date);
				Logger.WriteToLog(dbgMsg, Logger.LogLevel.Info);
				
				string cmdStr =
					"Insert Into tblPrintJob " +
					"(ZPSActionID," +
					"PrinterActionID, " +
					"PrinterAlias, " +
					"CopiesRequested, " +
					"CreateDate) " +
					"Values (" +
					zpsActionID + "," +
					printerActionID +
					",'" + SqlText(printerAlias) + "'," +
					copiesRequested + "," +
					date + ")";
					
				int ret = DoCmd(cmdStr);
				
				if (ret == 0) throw new ArgumentException("Print job not added");
			}
			catch (Exception ex) {
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// Removes every tblPrintJob row for the job outright, unlike DeleteJob, which only stamps
		/// a date. Throws when no row was removed.
		/// </summary>
		public void DeletePrintJob(int zpsActionID)
		{
			try {
				string cmdStr = "DELETE FROM tblPrintJob WHERE ZPSActionID = " + zpsActionID;
				
				int ret = DoCmd(cmdStr);
				
				if (ret == 0) throw new ArgumentException("Print job not deleted");
			}
			catch (Exception ex) {
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// Fills rec from the first tblPrintJob row for the job. A null DataSet becomes an
		/// exception, whereas GetJobRec leaves its record unchanged in that case.
		/// </summary>
		public void GetPrintJobRec(int zpsActionID, ref PRINT_JOB_REC rec) {
			try {
				using (DataSet ds = DataSetFill("Select * From tblPrintJob Where ZPSActionID = " + zpsActionID, "getprintjobrec"))
				{
					if (ds == null) throw new ArgumentException("::Print Job not found");
					
					rec.printerAlias = ds.Tables[0].Rows[0]["PrinterAlias"].ToString();
					rec.printerActionID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["PrinterActionID"]);
					rec.errorCode = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["ErrorCode"]);
					rec.cardPosition = ds.Tables[0].Rows[0]["CardPosition"].ToString();
					rec.copiesCompleted = Globals.ConvertDataType<short>(ds.Tables[0].Rows[0]["CopiesCompleted"]);
					rec.copiesRequested = Globals.ConvertDataType<short>(ds.Tables[0].Rows[0]["CopiesRequested"]);
					rec.printingStatus = ds.Tables[0].Rows[0]["PrintingStatus"].ToString();
					rec.magStatus = ds.Tables[0].Rows[0]["MagStatus"].ToString();
					rec.contactStatus = ds.Tables[0].Rows[0]["ContactStatus"].ToString();
					rec.contactlessStatus = ds.Tables[0].Rows[0]["ContactlessStatus"].ToString();
					rec.createDate = Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["CreateDate"]).ToString();
					
					rec.zpsActionID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["ZPSActionID"]);
				}
			}
			catch (Exception ex) {
				string errMsg = string.Format("DALJob:GetPrintJobRec - zpsActionID:{0}, Exception: {1}\r\n",
				                              zpsActionID, ex);
				Logger.WriteToLog(errMsg, Logger.LogLevel.Error);
				throw;
			}
			
		}

		/// <summary>
		/// Overwrites every status column of the job's tblPrintJob row in one statement, so each
		/// argument must carry its current value, not only the changed ones. Throws when no row
		/// matches.
		/// </summary>
		public void UpdatePrintJobStatusRec(int zpsActionID,
		                                    int errorCode,
		                                    string cardPosition,
		                                    short copiesCompleted,
		                                    short copiesRequested,
		                                    string printingStatus,
		                                    string magStatus,
		                                    string contactStatus,
		                                    string contactlessStatus
		                                   )
		{
			try {
				int ret = DoCmd(
					"Update tblPrintJob " +
					"Set ErrorCode = " + errorCode +
					", CardPosition = '" + SqlText(cardPosition) + "'" +
					", CopiesCompleted = " + copiesCompleted +
					", CopiesRequested = " + copiesRequested +
					", PrintingStatus = '" + SqlText(printingStatus) + "'" +
					", MagStatus = '" + SqlText(magStatus) + "'" +
					", ContactStatus = '" + SqlText(contactStatus) + "'" +
					", ContactlessStatus = '" + SqlText(contactlessStatus) + "'" +
					" Where ZPSActionID = " + zpsActionID
				);
				if (ret == 0) throw new ArgumentException("Print job stats record not updated");
			}
			catch (Exception ex)
			{
				string errMsg = string.Format("DALJob:UpdatePrintJobStatusRec - zpsActionID:{0}, Exception: {1}\r\n",
				                              zpsActionID, ex);
				Logger.WriteToLog(errMsg, Logger.LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// Returns all tblJobData rows for one side of a job, ordered by Reference. The DataSet is
		/// returned undisposed, so the caller owns and disposes it.
		/// </summary>
		public DataSet dsJobData(int zpsActionID, short side) {
			DataSet ds = null;
			try {
				string strCommand =
					"Select * " +
					"From tblJobData " +
					"Where ZPSActionID = " + zpsActionID + " " +
					"And Side = " + side + " " +
					"Order By tblJobData.Reference";
					
				ds = DataSetFill(strCommand, "dsjobdata");
			}
			catch (Exception ex) {
				if (ds != null) {
					ds.Dispose();
					ds = null;
				}
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return ds;
		}

		/// <summary>
		/// Lists jobs with their queue name, filtered by state and ordered by JobPriority then
		/// ReceivedDate. The inner join drops jobs whose QueueID has no tblQueue row. The caller
		/// disposes the returned DataSet.
		/// </summary>
		public DataSet dsJobList(JOB_STATE jobState) {
			DataSet ds = null;
			try {
				string strCommand =
					"Select " +
					"tblJob.ZPSActionID, " +
					"tblQueue.QueueName, " +
					"tblJob.JobPriority, " +
					"tblJob.SenderUUID, " +
					"tblJob.Copies, " +
					"tblJob.Sides, " +
					"tblJob.Mag, " +
					"tblJob.ReceivedDate " +
					"From tblJob " +
					"INNER JOIN tblQueue ON tblJob.QueueID = tblQueue.QueueID";
				// Pending and NextJob share one filter. Held is any undeleted job with priority
				// -1, started or not. Any state not listed, including Failed, adds no Where
				// clause.
				switch (jobState) {
					case JOB_STATE.Completed:
						strCommand +=
							" Where tblJob.CompleteDate Is Not Null And " +
							"tblJob.DeleteDate Is Null";
						break;
					case JOB_STATE.Deleted:
						strCommand += " Where tblJob.DeleteDate Is Not Null";
						break;
					case JOB_STATE.Pending:
					case JOB_STATE.NextJob:
						strCommand +=
							" Where tblJob.StartDate Is Null And " +
							"tblJob.CompleteDate Is Null And " +
							"tblJob.DeleteDate Is Null And " +
							"tblJob.JobPriority >= 0";
						break;
					case JOB_STATE.Held:
						strCommand +=
							" Where tblJob.DeleteDate Is Null And " +
							"tblJob.JobPriority = -1";
						break;
					case JOB_STATE.Active:
						strCommand +=
							" Where tblJob.StartDate Is Not Null And " +
							"tblJob.CompleteDate Is Null And " +
							"tblJob.DeleteDate Is Null";
						break;
				}
				// appends common ordering just in case another case doesn't have to
				strCommand += " Order By tblJob.JobPriority," +
					" tblJob.ReceivedDate";
					
				ds = DataSetFill(strCommand, "joblist");
			}
			catch (Exception ex) {
				if (ds != null) {
					ds.Dispose();
					ds = null;
				}
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return ds;
		}
		
		/// <summary>
		/// Uses the same state filters as the other overload, narrowed to ReceivedDate from the
		/// start of startDt's day through 23:59:59 on endDt's day. Results are ordered only by
		/// ReceivedDate, descending when orderType is Descending.
		/// </summary>
		public DataSet dsJobList(JOB_STATE jobState, string startDt, string endDt, ORDER_TYPE orderType) {
			DataSet ds = null;
			try {
				string strCommand =
					"Select " +
					"tblJob.ZPSActionID, " +
					"tblQueue.QueueName, " +
					"tblJob.JobPriority, " +
					"tblJob.SenderUUID, " +
					"tblJob.Copies, " +
					"tblJob.Sides, " +
					"tblJob.Mag, " +
					"tblJob.ReceivedDate " +
					"From tblJob " +
					"INNER JOIN tblQueue ON tblJob.QueueID = tblQueue.QueueID";
				switch (jobState) {
					case JOB_STATE.Completed:
						strCommand +=
							" Where tblJob.CompleteDate Is Not Null And " +
							"tblJob.DeleteDate Is Null";
						break;
					case JOB_STATE.Deleted:
						strCommand += " Where tblJob.DeleteDate Is Not Null";
						break;
					case JOB_STATE.Pending:
					case JOB_STATE.NextJob:
						strCommand +=
							" Where tblJob.StartDate Is Null And " +
							"tblJob.CompleteDate Is Null And " +
							"tblJob.DeleteDate Is Null And " +
							"tblJob.JobPriority >= 0";
						break;
					case JOB_STATE.Held:
						strCommand +=
							" Where tblJob.DeleteDate Is Null And " +
							"tblJob.JobPriority = -1";
						break;
					case JOB_STATE.Active:
						strCommand +=
							" Where tblJob.StartDate Is Not Null And " +
							"tblJob.CompleteDate Is Null And " +
							"tblJob.DeleteDate Is Null";
						break;
				}
				DateTime dtStart;
				DateTime dtEnd;
				// Convert.ToDateTime parses with the current culture. Only the date part is kept,
				// as yyyy-MM-dd, so any time given in startDt or endDt is ignored.
				dtStart = Convert.ToDateTime(startDt);
				dtEnd = Convert.ToDateTime(endDt);
				// This clause starts with And, so jobState must be one of the five states that add
				// a Where clause.
				strCommand +=	" And tblJob.ReceivedDate >= '" + dtStart.ToString("yyyy-MM-dd") + " 00:00:00'" +
					" And tblJob.ReceivedDate <= '" + dtEnd.ToString("yyyy-MM-dd") + " 23:59:59'";
				// appends common ordering just in case another case doesn't have to
				strCommand += " Order By tblJob.ReceivedDate";
				if (orderType == ORDER_TYPE.Descending)
					strCommand += " Desc";
	
				ds = DataSetFill(strCommand, "joblist");
			}
			catch (Exception ex) {
				if (ds != null) {
					ds.Dispose();
					ds = null;
				}
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return ds;
		}
		
		/// <summary>
		/// Returns all tblJobMag rows for the job, ordered by Track; the caller disposes the
		/// DataSet.
		/// </summary>
		public DataSet dsJobMag(int zpsActionID) {
			DataSet ds = null;
			try {
				string strCommand =
					"Select * " +
					"From tblJobMag " +
					"Where ZPSActionID = " + zpsActionID + " " +
					"Order By tblJobMag.Track";
					
				ds = DataSetFill(strCommand, "dsjobmag");
			}
			catch (Exception ex) {
				if (ds != null) {
					ds.Dispose();
					ds = null;
				}
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return ds;
		}
		
		/// <summary>
		/// Returns all tblJobSide rows for the job, ordered by Side; the caller disposes the
		/// DataSet.
		/// </summary>
		public DataSet dsJobSide(int zpsActionID) {
			DataSet ds = null;
			try {
				string strCommand =
					"Select * " +
					"From tblJobSide " +
					"Where ZPSActionID = " + zpsActionID + " " +
					"Order By tblJobSide.Side";
					
				ds = DataSetFill(strCommand, "dsjobside");
			}
			catch (Exception ex) {
				if (ds != null) {
					ds.Dispose();
					ds = null;
				}
				Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
				throw;
			}
			return ds;
		}

		/// <summary>
		/// Nulls every date on every tblJob row, which puts all jobs in the Pending pattern, then
		/// deletes every tblPrintJob row with a positive ZPSActionID. Row counts are ignored and
		/// nothing is caught here, so an exception from the second DoCmd reaches the caller after
		/// the first update has already run.
		/// </summary>
		public void ClearJobs() {
			string strCommand =
				"Update tblJob " +
				"Set StartDate = Null, " +
				"CompleteDate = Null, " +
				"UpdtDate = Null, " +
				"DeleteDate = Null, " +
				"StatusDate = Null"
			;
			DoCmd(strCommand);
			
			strCommand = "Delete tblPrintJob " +
				"Where ZPSActionID > 0"
			;
			DoCmd(strCommand);
		}

		/// <summary>
		/// Doubles each single quote so the text stays one SQL string literal once wrapped in
		/// quotes; for example, it's becomes it''s. Null is returned as null.
		/// </summary>
		private static string SqlText(string value) {
			return value == null ? null : value.Replace("'", "''");
		}
	}
}
