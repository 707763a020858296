using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using GallaVo.ObroRio;
using ObroRio = GallaVo.ObroRio;

namespace DRAVIREX
{
	/// <summary>
	/// Queue Class
	/// </summary>
	internal class DALQueue : DRAVIREX
	{
		#region Public Methods

		/// <summary>
		/// Create a new Queue and add a record in the Queue Table.  The next port
		/// is automatically assigned to each new queue and is one more than the
		/// current highest port.
		/// </summary>
		/// <param name="queueName">queue name</param>
		/// <param name="sequence">1 = Oldest job is processed next, 0 = Alternate printers with jobs in queue</param>
		/// <param name="ribbonTypeID">next ribbon type ID</param>
		/// <param name="filmTypeID">next film type ID</param>
		/// <param name="lamBotID">next bottom laminate type ID</param>
		/// <param name="lamTopID">next top laminate type ID</param>
		/// <returns>queueID or throw ArgumentException</returns>
		public int CreateQueue(string queueName, short sequence,
							   string model, short sides,
							   int ribbonTypeID, int filmTypeID,
							   int lamBotID, int lamTopID,
							   int mag, short encodingType, int contact, int contactless,
                               int strict)
		{
			int queueID = 0;

			try
			{
				// The port is taken before the ID, and a result of 0 stops creation before any row
				// is written.
				int port = GetNextPort();
				if (port == 0)
					throw (new ArgumentException("Error getting Queue Port"));

				string url = "/ZPS/" + queueName;

				queueID = getNextQueueID();
				if (queueID == 0)
					throw (new ArgumentException("Invalid Queue ID"));

				int rows = DoCmd("Insert Into tblQueue " +
								 "(QueueID,QueueName,URL,Port,Sequence,Model,Sides,RibbonTypeID,FilmTypeID, " +
								 "LamBotID,LamTopID,Mag,MagEncodingType,Contact,Contactless,Strict,CreateDate) " +
								 "Values(" +
								 queueID.ToString() + ",'" +
								 EscapeSql(queueName) + "','" +
								 EscapeSql(url) + "'," +
								 port.ToString() + "," +
								 sequence.ToString() + ",'" +
								 EscapeSql(model) + "'," +
								 sides.ToString() + "," +
								 ribbonTypeID.ToString() + "," +
								 filmTypeID.ToString() + "," +
								 lamBotID.ToString() + "," +
								 lamTopID.ToString() + "," +
								 mag.ToString() + "," + 
								 encodingType.ToString() + "," + 
								 contact.ToString() + "," + 
								 contactless.ToString() + "," +
                                 strict.ToString() + "," +
								 GetDateTime() + ")");

				if (rows == 0)
					throw (new ArgumentException("Queue [" + queueName + "] not added"));

				// Runs only after the insert reported a row. A failure in updateQueueID is logged
				// there and not rethrown, so the queue row stays and its ID is still returned.
				updateQueueID(queueID);
			}
			catch (Exception ex)
			{
				ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return queueID;
		}
		/// <summary>
		/// Records the ID just used with DALID so the next getNextQueueID starts above it. Errors
		/// are logged and swallowed.
		/// </summary>
		private void updateQueueID(int queueID)
		{
			try
			{
				using (DALID dalID = new DALID())
				{
					dalID.UpdateQueueID(queueID);
				}
			}
			catch (Exception ex)
			{
				ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
			}
		}
		/// <summary>
		/// Deletes a queue by setting the delete date field
		/// </summary>
		/// <param name="queueID">queue id</param>
		public void DeleteQueue(int queueID)
		{
			try
			{
				// Cards and printers are released before the DeleteDate stamp. The queue row is
				// kept and only marked deleted, so lookups that filter on DeleteDate stop seeing
				// it.
				DetachAllCards(queueID);

				DetachAllPrinters(queueID);

				int rows = DoCmd("Update tblQueue " +
								 "Set DeleteDate = " + GetDateTime() + " " +
								 "Where QueueID = " + queueID.ToString());

				if (rows == 0)
					throw (new ArgumentException("Queue not deleted"));
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		private int getNextQueueID()
		{
			int queueID = 0;
			int dalID = 0;

			try
			{
				// The next ID is one more than the larger of the table's highest QueueID and the
				// value DALID keeps for "queue", so an ID DALID has recorded is not handed out
				// again even when no row holds it. Example: table max 7 and DALID 9 give 10; table
				// max 12 and DALID 9 give 13.
				using (DataSet ds = base.DataSetFill("Select Max(QueueID) As M From tblQueue", "gnqid"))
					if (ds != null)
						queueID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);

				dalID = new DALID().GetID("queue");

				queueID = Math.Max(queueID, dalID);
				queueID++;
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return queueID;
		}
		/// <summary>
		/// Returns the highest QueueID in the queue table.
		/// </summary>
		/// <returns>Highest queue id</returns>
		internal int GetLastQueueID()
		{
			int queueID = 0;
			try
			{
				// Unlike getNextQueueID, this reads only the table and does not consult DALID.
				using (DataSet ds = base.DataSetFill("Select Max(QueueID) As M From tblQueue", "gnqid"))
					if (ds != null)
						queueID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
			return queueID;
		}
		/// <summary>
		/// Attach a card to a queue.  Checks for already attached cards
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="cardID">card id</param>
		public void AttachCard(int queueID, int cardID)
		{
			try
			{
				if (IsCardAttached(queueID, cardID) == false)
				{
					string sql = "Insert Into tblQueueCard (QueueID, CardID) Values " +
								 "(" + queueID.ToString() + "," + cardID.ToString() + ")";

					int rows = DoCmd(sql);
					if (rows == 0)
						throw (new ArgumentException("Card not attached"));
				}
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Checks to see if specified card is attached to queue
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="cardID">card id</param>
		/// <returns>true/false</returns>
		public bool IsCardAttached(int queueID, int cardID)
		{
			bool retVal = false;

			try
			{
				string sql = "Select CardID From tblQueueCard Where QueueID = " +
								queueID.ToString() + " And CardID = " + cardID.ToString();

				// A DataSet that is not null counts as attached, so this check depends on
				// DataSetFill returning null when no row matches.
				using (DataSet ds = base.DataSetFill(sql, "iscardattached"))
				   retVal = (ds != null);
			}
			catch (Exception e)
			{
				retVal = false;
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return retVal;
		}
		/// <summary>
		/// Disconnects a card from a queue
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="cardID">card id</param>
		public void DetachCard(int queueID, int cardID)
		{
			try
			{
				DoCmd("Delete From tblQueueCard Where QueueID = " +
					  queueID.ToString() + " And CardID = " + cardID.ToString());
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Detachs all cards in the tblQueueCard table
		/// </summary>
		/// <param name="queueID">queue id</param>
		public void DetachAllCards(int queueID)
		{
			try
			{
				// Rows with CardID 2 are left attached. Every other card on the queue is removed.
				string sql = String.Format("Delete From tblQueueCard Where QueueID = {0} And CardID != 2", Convert.ToString(queueID));

				DoCmd(sql);
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Checks to see if specified printer is already attached to queue
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="printerID">printer id</param>
		/// <returns>true/false</returns>
		public bool IsPrinterAttached(int queueID, int printerID)
		{
			bool retVal = false;

			try
			{
				string sql = "Select PrinterID From tblPrinter " +
								"Where PrinterID = " + printerID.ToString() + " And QueueID = "  + queueID.ToString();

				// Same rule as IsCardAttached: a DataSet that is not null counts as attached.
				using (DataSet ds = base.DataSetFill(sql, "isprinterattached"))
					retVal = (ds != null);
			}
			catch (Exception e)
			{
				retVal = false;
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return retVal;
		}
		/// <summary>
		/// Attach a printer to a queue
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="printerID">printer id</param>
		public void AttachPrinter(int queueID, int printerID) //throw exception
		{
			try
			{
				if (IsPrinterAttached(queueID, printerID) == false)
				{
					// Only a printer with QueueID 0, meaning not on any queue, is moved. A printer
					// on another queue matches no row, and the zero-row result throws.
					string sql = "Update tblPrinter Set QueueID = " + queueID.ToString() +
								 " Where QueueID = 0 And PrinterID = " + printerID.ToString();

					int rows = DoCmd(sql);
					if (rows == 0)
						throw (new ArgumentException("Printer not attached"));
				}
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Disconnects a printer from a queue
		/// </summary>
		/// <param name="printerID">printer id</param>
		public void DetachPrinter(int printerID)
		{
			try
			{
				DoCmd("Update tblPrinter Set QueueID = 0 Where PrinterID = " + printerID.ToString());
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Detachs all printers from a queue
		/// </summary>
		/// <param name="queueID">queue id</param>
		public void DetachAllPrinters(int queueID)
		{
			try
			{
				// Every printer on the queue goes back to QueueID 0, which dsPrinterListEx lists
				// as available to attach.
				DoCmd("Update tblPrinter Set QueueID = 0 Where QueueID = " + queueID.ToString());
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Gets a queue record and saves in struct
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="rec">queue record</param>
		public void GetQueueRec(int queueID, ref QUEUE_REC rec)
		{
			try
			{
				using (DataSet ds = base.DataSetFill("Select * From tblQueue Where QueueID = " + queueID.ToString(), "getqueuerec"))
				{
					if (ds != null)
						FillQueueRec(ds, ref rec);
				}
			}
			catch (Exception e)
			{
				rec.queueID = 0;
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Returns the current deletePending flag for the queue
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <returns>true or false</returns>
		public bool GetDeletePending(int queueID)
		{
			bool deletePending = false;
			try
			{
				string sql = "Select DeletePending From tblQueue Where QueueID = " + queueID.ToString();
				
				using (DataSet ds = base.DataSetFill(sql, "deletepending"))
				{
					if (ds != null)
					{
						deletePending = ObroRio.Globals.ConvertDataType<bool>(ds.Tables[0].Rows[0][0]);
						ObroRio.Logger.WriteToLog(String.Format("DALQueue:GetDeletePending - queueID:{0}, deletePending:{1}", queueID, deletePending), ObroRio.Logger.LogLevel.Debug);
					}
				}
			}
			catch (Exception e)
			{
				// Errors are logged and not rethrown, so a failed read reports false and the
				// caller cannot tell it from a cleared flag.
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
			}
			return deletePending;
		}
		/// <summary>
		/// Returns the strict flag setting for the queue
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <returns>true or false</returns>
		internal bool GetStrictFlag(int queueID)
		{
			bool strict = false;
			try
			{
				string sql = "Select Strict From tblQueue Where QueueID = " + queueID.ToString();
				
				using (DataSet ds = base.DataSetFill(sql, "strict"))
				{
					if (ds != null)
					{
						strict = ObroRio.Globals.ConvertDataType<bool>(ds.Tables[0].Rows[0][0]);
						ObroRio.Logger.WriteToLog(String.Format("DALQueue:GetStrictFlag - queueID:{0}, strict:{1}", queueID, strict), ObroRio.Logger.LogLevel.Debug);
					}
				}
			}
			catch (Exception e)
			{
				// As in GetDeletePending, a failed read returns false without throwing.
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
			}
			return strict;
		}
		/// <summary>
		/// Fill in a QueueRec struct
		/// </summary>
		/// <param name="ds">dataset</param>
		/// <param name="rec">record to fill out</param>
		private void FillQueueRec(DataSet ds, ref QUEUE_REC rec)
		{
			try
			{
				rec.queueID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["QueueID"]);
				rec.queueName = ds.Tables[0].Rows[0]["QueueName"].ToString();
				rec.url = ds.Tables[0].Rows[0]["URL"].ToString();
				rec.port = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["Port"]);
				rec.model = ds.Tables[0].Rows[0]["Model"].ToString();
				rec.ribbonTypeID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["RibbonTypeID"]);
				rec.filmTypeID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["FilmTypeID"]);
				rec.lamBotID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["LamBotID"]);
				rec.lamTopID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["LamTopID"]);
				rec.sides = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[0]["Sides"]);
				rec.mag = ObroRio.Globals.ConvertDataType<bool>(ds.Tables[0].Rows[0]["Mag"]);
				rec.magEncodingType = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[0]["MagEncodingType"]);
				rec.contact = ObroRio.Globals.ConvertDataType<bool>(ds.Tables[0].Rows[0]["Contact"]);
				rec.contactless = ObroRio.Globals.ConvertDataType<bool>(ds.Tables[0].Rows[0]["Contactless"]);
				rec.chgCounter = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["ChgCounter"]);
				rec.strict = ObroRio.Globals.ConvertDataType<bool>(ds.Tables[0].Rows[0]["Strict"]);
				// DeletePending is read in its own try block, so a missing or unconvertible value
				// becomes false instead of failing the whole record.
				try
				{
					rec.deletePending = ObroRio.Globals.ConvertDataType<bool>(ds.Tables[0].Rows[0]["DeletePending"]);
				}
				catch
				{
					rec.deletePending = false;
				}
				// A NULL date converts to a null DateTime?, whose ToString gives an empty string,
				// so the record holds "" rather than failing.
				rec.createDate = ObroRio.Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["CreateDate"]).ToString();
				rec.deleteDate = ObroRio.Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["DeleteDate"]).ToString();
				rec.updtDate = ObroRio.Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["UpdtDate"]).ToString();


				// Stored 1 maps to Ordered, 0 to RoundRobin and 2 to Express. Any other value
				// leaves rec.sequence as the caller passed it in.
				if (ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[0]["Sequence"]) == 1)
					rec.sequence = QUEUE_SEQUENCE.Ordered;
				else if (ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[0]["Sequence"]) == 0)
					rec.sequence = QUEUE_SEQUENCE.RoundRobin;
				else if (ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[0]["Sequence"]) == 2)
					rec.sequence = QUEUE_SEQUENCE.Express;

				// Media descriptions need a second DAL object. The finally block disposes it even
				// when a lookup throws.
				DALMedia dalMedia = new DALMedia();
				try
				{
					rec.ribbonTypeDescr = dalMedia.GetMediaDescr(rec.ribbonTypeID);
					rec.filmTypeDescr = dalMedia.GetMediaDescr(rec.filmTypeID);
					rec.lamTopDescr = dalMedia.GetMediaDescr(rec.lamTopID);
					rec.lamBotDescr = dalMedia.GetMediaDescr(rec.lamBotID);
				}
				finally
				{
					if (dalMedia != null)
						dalMedia.Dispose();
				}

			}
			catch (Exception e)
			{
				// On any failure queueID is zeroed before rethrowing, so a caller that catches the
				// exception can see the record is not valid.
				rec.queueID = 0;
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Get a count of the jobs on the queue
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="jobState">whether job is completed or not</param>
		/// <returns>count</returns>
		public int GetJobCount(int queueID, JOB_STATE jobState)
		{
			int count = 0;

			try
			{
				// States without a case add no filter, so every job on the queue is counted.
				string sql = "Select Count(ZPSActionID) As Cnt From tblJob Where QueueID = " + queueID.ToString();

				switch (jobState)
				{
					case JOB_STATE.Completed: sql += " And CompleteDate Is Not Null And DeleteDate Is Null";
						break;
					case JOB_STATE.Deleted: sql += " And DeleteDate Is Not Null";
						break;
					// Unlike dsJobList, Pending here has no JobPriority filter, so jobs held at
					// priority -1 that have not started are included in the count.
					case JOB_STATE.Pending: sql += " And StartDate Is Null And CompleteDate Is Null And DeleteDate Is Null";
						break;
					case JOB_STATE.Active: sql += " And StartDate Is Not Null And CompleteDate Is Null And DeleteDate Is Null";
						break;
				}

				count = GetCount(sql);
			}
			catch (Exception e)
			{
				count = 0;
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
			return count;
		}
		/// <summary>
		/// Gets the current media count from each attached printer.
		/// Each media count (initial and current) is a sum of the same count from
		/// all attached printers to a queue.
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="ribInitial">initial ribbon values</param>
		/// <param name="ribRemaining">current ribbon values</param>
		/// <param name="filmInitial">initial film values</param>
		/// <param name="filmRemaining">current film values</param>
		/// <param name="lamTopInitial">initial top laminate values</param>
		/// <param name="lamTopRemaining">current top laminate values</param>
		/// <param name="lamBotInitial">initial bottom laminate values</param>
		/// <param name="lamBotRemaining">current bottom laminate values</param>
		public void GetMediaCount(int queueID, ref int ribInitial, ref int ribRemaining,
												ref int filmInitial, ref int filmRemaining,
												ref int lamTopInitial, ref int lamTopRemaining,
												ref int lamBotInitial, ref int lamBotRemaining)
		{
			try
			{
				// Each media count is a separate SUM over the queue's printers. The inner join
				// means a printer with no tblPrinterMedia row adds nothing. Example: two printers
				// with 500 and 300 ribbon panels left give ribRemaining 800.
				string sql = "Select Sum(tblPrinterMedia.RibbonPanelsInitial) As Sum " +
								"From tblPrinterMedia Inner Join tblPrinter " +
								"ON tblPrinterMedia.PrinterID = tblPrinter.PrinterID " +
								"Where tblPrinter.QueueID = " + queueID.ToString();

				ribInitial = base.GetSum(sql);

				sql = "Select Sum(tblPrinterMedia.RibbonPanelsRemaining) As Sum " +
								"From tblPrinterMedia Inner Join tblPrinter " +
								"ON tblPrinterMedia.PrinterID = tblPrinter.PrinterID " +
								"Where tblPrinter.QueueID = " + queueID.ToString();

				ribRemaining = base.GetSum(sql);

				sql = "Select Sum(tblPrinterMedia.FilmPanelsInitial) As Sum " +
								"From tblPrinterMedia Inner Join tblPrinter " +
								"ON tblPrinterMedia.PrinterID = tblPrinter.PrinterID " +
								"Where tblPrinter.QueueID = " + queueID.ToString();

				filmInitial = base.GetSum(sql);

				sql = "Select Sum(tblPrinterMedia.FilmPanelsRemaining) As Sum " +
								"From tblPrinterMedia Inner Join tblPrinter " +
								"ON tblPrinterMedia.PrinterID = tblPrinter.PrinterID " +
								"Where tblPrinter.QueueID = " + queueID.ToString();

				filmRemaining = base.GetSum(sql);

				sql = "Select Sum(tblPrinterMedia.LamTopPanelsInitial) As Sum " +
								"From tblPrinterMedia Inner Join tblPrinter " +
								"ON tblPrinterMedia.PrinterID = tblPrinter.PrinterID " +
								"Where tblPrinter.QueueID = " + queueID.ToString();

				lamTopInitial = base.GetSum(sql);

				sql = "Select Sum(tblPrinterMedia.LamTopPanelsRemaining) As Sum " +
								"From tblPrinterMedia Inner Join tblPrinter " +
								"ON tblPrinterMedia.PrinterID = tblPrinter.PrinterID " +
								"Where tblPrinter.QueueID = " + queueID.ToString();

				lamTopRemaining = base.GetSum(sql);

				sql = "Select Sum(tblPrinterMedia.LamBotPanelsInitial) As Sum " +
								"From tblPrinterMedia Inner Join tblPrinter " +
								"ON tblPrinterMedia.PrinterID = tblPrinter.PrinterID " +
								"Where tblPrinter.QueueID = " + queueID.ToString();

				lamBotInitial = base.GetSum(sql);

				sql = "Select Sum(tblPrinterMedia.LamBotPanelsRemaining) As Sum " +
								"From tblPrinterMedia Inner Join tblPrinter " +
								"ON tblPrinterMedia.PrinterID = tblPrinter.PrinterID " +
								"Where tblPrinter.QueueID = " + queueID.ToString();

				lamBotRemaining = base.GetSum(sql);
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Returns the next queue to check.  The list ordering is based on
		/// the CheckDate.  It is fixed and is not user selectable
		/// </summary>
		/// <returns>queue id</returns>
		public int GetNextQueue()
		{
			int qid = 0;

			try
			{
				// Ascending CheckDate puts the queue checked longest ago first. Only the first row
				// is used, and UpdateQueueCheckDate moves a queue to the back of this order.
				string sql = "Select QueueID From tblQueue " +
							 "Where DeleteDate Is NULL " +
							 "Order By CheckDate";

				using (DataSet ds = base.DataSetFill(sql, "nextqueue"))
				{
					if (ds != null)
						qid = System.Convert.ToInt16(ds.Tables[0].Rows[0][0]);
				}
				ObroRio.Logger.WriteToLog(String.Format("DALQueue:GetNextQueue:{0}", qid), ObroRio.Logger.LogLevel.Debug);
			}
			catch (Exception e)
			{
				qid = 0;
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return qid;
		}
		/// <summary>
		/// Gets the name of the last printer used on the queue.
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <returns>printer name</returns>
		public string GetLastPrinterUsed(int queueID)
		{
			string name = "";

			try
			{
				// Newest JobDate first; only the first row's alias is returned. Printers that
				// never ran a job are excluded.
				string sql = "Select PrinterAlias From tblPrinter Where QueueID = " + queueID.ToString() + " And JobDate Is Not Null Order By JobDate DESC";
				using (DataSet ds = base.DataSetFill(sql, "lastprnused"))
				{
					if (ds != null)
						name = ds.Tables[0].Rows[0][0].ToString();
				}
			}
			catch (Exception e)
			{
				name = "";
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return name;
		}
		/// <summary>
		/// Returns the next port number when creating a queue
		/// </summary>
		/// <returns>port number</returns>
		private int GetNextPort() //throws exception
		{
			int port = 9100;

			try
			{
				// Max(Port) has no DeleteDate filter, so ports of deleted queues still count and
				// are not reused. An empty table, or a maximum of 0, leaves the default 9100.
				// Example: highest port 9103 gives 9104.
				using (DataSet ds = base.DataSetFill("Select Max(Port) As m From tblQueue", "getnextport"))
				{
					if (ds != null)
					{
						int p = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
						if (p != 0)
							port = p + 1;
					}
				}
			}
			catch(Exception e)
			{
				port = 0;
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return port;
		}
		/// <summary>
		/// Returns a queue id given a queue name
		/// </summary>
		/// <param name="queueName">queue name</param>
		/// <returns>queue id</returns>
		public int GetQueueID(string queueName, bool useDeleteDate = true)
		{
			int queueID = 0;

			try
			{
				StringBuilder sql = new StringBuilder();
				sql.Append("Select QueueID From tblQueue");
				sql.Append(String.Format(" Where QueueName = '{0}'", EscapeSql(queueName)));
				// With useDeleteDate false, deleted queues of the same name can match. Only the
				// first row's ID is returned.
				if(useDeleteDate)
				{
					sql.Append(" And DeleteDate Is Null");
				}

				using (DataSet ds = base.DataSetFill(sql.ToString(), "gqn"))
				{
					if (ds != null)
						queueID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
				}
			}
			catch (Exception e)
			{
				queueID = 0;
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
			return queueID;
		}
		/// <summary>
		/// Returns a queue name given a queue id
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <returns>queue name</returns>
		public string GetQueueName(int queueID)
		{
			string queueName = "";

			try
			{
				using (DataSet ds = base.DataSetFill("Select QueueName From tblQueue Where QueueID = " + queueID.ToString(), "gqn"))
				{
					if (ds != null)
						queueName = ds.Tables[0].Rows[0][0].ToString();
				}
			}
			catch (Exception e)
			{
				queueName = "";
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
			return queueName;
		}
		/// <summary>
		/// Gets the queue processing sequence
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <returns>1 = oldest job is first, 0 = jobs are alternated between printers</returns>
		public short GetSequence(int queueID)
		{
			short sequence = 0;

			try
			{
				using (DataSet ds = base.DataSetFill("Select Sequence From tblQueue Where QueueID = " + queueID.ToString(), "getsequence"))
				{
					if (ds != null)
						sequence = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[0][0]);
				}
			}
			catch (Exception e)
			{
				sequence = 0;
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return sequence;
		}
		/// <summary>
		/// Update a queue field
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="field">queue field to set</param>
		/// <param name="value">value to set field</param>
		/// <returns>number of rows affected</returns>
		public int UpdateField(int queueID, QUEUE_FIELD field, object value)
		{
			int rows = 0;

			try
			{
				if (value == null)
					throw new ArgumentException("Invalid Value");

				// The QUEUE_FIELD enum name is used directly as the column name, so enum members
				// must match tblQueue column names.
				string sql = "Update tblQueue Set " + field.ToString() + " = ";

				// Strings are quoted and escaped, booleans become 1 or 0, and any other type is
				// written with its ToString. Each branch ends with a comma because UpdtDate always
				// follows.
				switch (value.GetType().ToString())
				{
					case "System.String": sql += ("'" + EscapeSql(value.ToString()) + "',");
						break;
					case "System.Boolean": if (value.Equals(true))
												sql += "1,";
										   else
												sql += "0,";
						break;
					default: sql += (value.ToString() + ",");
						break;
				}

				sql += " UpdtDate = " + GetDateTime() + " Where QueueID = " + queueID.ToString();

				rows = DoCmd(sql);
			}
			catch (Exception e)
			{
				string msg = String.Format(
					"DALQueue:SetField - queueID:{0}, field:{1}, value:{2}, Exception:{3}",
					queueID, field, value, e.ToString());
				ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return rows;
		}

		/// <summary>
		/// Update a queue media id field
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="mediaID">media id</param>
		/// <param name="mediaType">Ribbon, Film, LaminateTop, LaminateBottom</param>
		public void UpdateMedia(int queueID, int mediaID, MEDIA_TYPE mediaType)
		{
			try
			{
				string sql = "Update tblQueue Set ";

				switch (mediaType)
				{
					case MEDIA_TYPE.Film: sql += "FilmTypeID";
						break;
					case MEDIA_TYPE.LaminateBottom: sql += "LamBotID";
						break;
					case MEDIA_TYPE.LaminateTop: sql += "LamTopID";
						break;
					// Any media type not listed, including Ribbon, sets RibbonTypeID.
					default: sql += "RibbonTypeID";
						break;
				}
				sql += (" = " + mediaID.ToString() + ", UpdtDate = " + GetDateTime() + " Where QueueID = " + queueID.ToString());

				int rows = DoCmd(sql);
				if (rows == 0)
					throw new ArgumentException("Media not set [" + mediaType.ToString() + "]");
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Updates the queue check date.
		/// </summary>
		/// <param name="queueID">queue id</param>
		public void UpdateQueueCheckDate(int queueID)
		{
			try
			{
				int rows = DoCmd("Update tblQueue Set CheckDate = " + GetDateTime() + " Where QueueID = " + queueID);
				if (rows == 0)
					throw new ArgumentException("Queue CheckDate not set [" + queueID + "]");
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Update the printer model designator.
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="model">model designator</param>
		public void UpdateQueueModel(int queueID, string model)
		{
			try
			{
				int rows = DoCmd("Update tblQueue Set Model = '" + EscapeSql(model) + "', UpdtDate = " + GetDateTime() + " Where QueueID = " + queueID.ToString());
				if (rows == 0)
					throw new ArgumentException("Queue detail fields not updated");
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Update the queue name
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="queueName">queue name</param>
		public void UpdateQueueName(int queueID, string queueName)
		{
			try
			{
				int rows = DoCmd("Update tblQueue Set QueueName = '" + EscapeSql(queueName) + "', UpdtDate = " + GetDateTime() + " Where QueueID = " + queueID.ToString());
				if (rows == 0)
					throw new ArgumentException("Queue Name not set [" + queueName + "]");
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Used to set the DeletePending flag when "deleteQueue" is called
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="delete">1 = delete, 0 = do not delete</param>
		public void UpdateDeletePending(int queueID, int delete)
		{
			try
			{
				ObroRio.Logger.WriteToLog(String.Format("DALQueue:UpdateDeletePending - queueID:{0}, delete:{1}", queueID, delete), ObroRio.Logger.LogLevel.Debug);

				DoCmd("Update tblQueue Set DeletePending = " + delete +
					  ", UpdtDate = " + GetDateTime() +
					  " Where QueueID = " + queueID);
			}
			catch (Exception e)
			{
				// Errors are logged and swallowed, and the affected row count is not checked, so
				// an unknown queueID passes silently.
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
			}
		}
		/// <summary>
		/// Used to set the Strict flag on a queue
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="strict">1 = strict, 0 = not strict</param>
		public void UpdateStrictFlag(int queueID, int strict)
		{
			try
			{
				ObroRio.Logger.WriteToLog(String.Format("DALQueue:UpdateStrictFlag - queueID:{0}, strict:{1}", queueID, strict), ObroRio.Logger.LogLevel.Debug);

				DoCmd("Update tblQueue Set Strict = " + strict +
					  ", UpdtDate = " + GetDateTime() +
					  " Where QueueID = " + queueID);
			}
			catch (Exception e)
			{
				// Same as UpdateDeletePending: errors are swallowed and the row count is ignored.
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
			}
		}
		/// <summary>
		/// Sets a queue date field to NULL
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="jobDate">date field to clear</param>
		public void ClearDate(int queueID, JOB_DATE jobDate)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				// The JOB_DATE enum name is used as the column name, so its members must match
				// tblQueue date columns.
				sb.Append(String.Format("Update tblQueue SET {0}", jobDate.ToString()));
				sb.Append(String.Format(" = NULL WHERE QueueID = {0}", queueID.ToString()));

				int rows = DoCmd(sb.ToString());
				if (rows == 0)
					throw new ArgumentException("Date not cleared");

			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);

				throw;
			}
		}
		/// <summary>
		/// Increments the chgCounter by 1.  Instead of issuing an update command, we
		/// get the field value than increment by 1, then update.
		/// </summary>
		/// <param name="queueID">queue id</param>
		public void IncrementChgCounter(int queueID)
		{
			try
			{
				// The increment is a read followed by a separate update. Two callers running at
				// once can both read the same value, and one increment is then lost. Example: both
				// read 4 and both write 5.
				string sql = "Select ChgCounter From tblQueue Where QueueID = " + queueID.ToString();
				using (DataSet ds = DataSetFill(sql, "incchgcntr"))
				{
					// A null DataSet means the queue row could not be read, so nothing is written.
					if (ds == null)
						throw new ArgumentException("Queue record failed to open");

					int value = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]) + 1;

					sql = "Update tblQueue Set ChgCounter = " + value.ToString() + " Where QueueID = " + queueID.ToString();
					int rows = DoCmd(sql);
					if (rows == 0)
						throw new ArgumentException("Queue ChgCounter field not updated");
				}
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Save the queue record
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="sequence">1 = Oldest job first, or alternating printers at each job</param>
		/// <param name="model">printer model designator</param>
		/// <param name="sides">1 = single sided, 2 = dual sided</param>
		/// <param name="ribbonTypeID">ribbon type id</param>
		/// <param name="filmTypeID">film type id</param>
		/// <param name="lamBotID">bottom laminate type id</param>
		/// <param name="lamTopID">top laminate type id</param>
		/// <param name="mag">0 = no mag, 1 = mag</param>
		/// <param name="contact">0 = no contact, 1 = contact</param>
		/// <param name="contactless">0 = no contactless, 1 = contactless</param>
		public void UpdateQueue(int queueID, short sequence, string model,
								short sides, int ribbonTypeID, int filmTypeID,
								int lamBotID, int lamTopID, int mag,
								int contact, int contactless)
		{
			try
			{
				// This overload always writes every listed column but leaves MagEncodingType and
				// Strict unchanged.
				int rows = DoCmd("Update tblQueue Set " +
								 "Sequence = " + sequence.ToString() + ", " +
								 "Model = '" + EscapeSql(model) + "', " +
								 "Sides = " + sides.ToString() + ", " +
								 "RibbonTypeID = " + ribbonTypeID.ToString() + ", " +
								 "FilmTypeID = " + filmTypeID.ToString() + ", " +
								 "LamBotID = " + lamBotID.ToString() + ", " +
								 "LamTopID = " + lamTopID.ToString() + ", " +
								 "Mag = " + mag.ToString() + ", " +
								 "Contact = " + contact.ToString() + ", " +
								 "Contactless = " + contactless.ToString() + ", " +
								 "UpdtDate = " + GetDateTime() + " " +
								 "Where QueueID = " + queueID.ToString());

				if (rows == 0)
					throw (new ArgumentException("Queue detail fields not updated"));
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Update a queue detail record
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="sequence">1 = Oldest job first, or alternating printers at each job</param>
		/// <param name="model">printer model designator</param>
		/// <param name="sides">1 = single sided, 2 = dual sided</param>
		/// <param name="ribbonTypeID">ribbon type id</param>
		/// <param name="filmTypeID">film type id</param>
		/// <param name="lamBotID">bottom laminate type id</param>
		/// <param name="lamTopID">top laminate type id</param>
		/// <param name="mag">0 = no mag, 1 = mag</param>
		/// <param name="magEncodingType">0 = LoCo, 1 = HiCo</param>
		/// <param name="contact">0 = no contact, 1 = contact</param>
		/// <param name="contactless">0 = no contactless, 1 = contactless</param>
		public void UpdateQueue(int queueID, short? sequence, string model,
								short? sides, int? ribbonTypeID, int? filmTypeID,
								int? lamBotID, int? lamTopID, int? mag,
								short? magEncodingType, int? contact, int? contactless,
                                int? strict)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				// Each optional clause ends with a comma, and UpdtDate is always appended last.
				// The SET list is therefore never empty and never ends on a comma. With every
				// argument null, only UpdtDate changes.
				sb.Append("Update tblQueue Set");

				if (sequence != null)
					sb.Append(String.Format(" Sequence = {0},", sequence.ToString()));

				// A null or empty model is skipped, so the model cannot be cleared through this
				// method.
				if (!(String.IsNullOrEmpty(model)))
					sb.Append(String.Format(" Model = '{0}',", EscapeSql(model)));

				if (sides != null)
					sb.Append(String.Format(" Sides = {0},", sides.ToString()));

				if (ribbonTypeID != null)
					sb.Append(String.Format(" RibbonTypeID = {0},", ribbonTypeID.ToString()));

				if (filmTypeID != null)
					sb.Append(String.Format(" FilmTypeID = {0},", filmTypeID.ToString()));

				if (lamBotID != null)
					sb.Append(String.Format(" LamBotID = {0},", lamBotID.ToString()));

				if (lamTopID != null)
					sb.Append(String.Format(" LamTopID = {0},", lamTopID.ToString()));

				if (mag != null)
					sb.Append(String.Format(" Mag = {0},", mag.ToString()));

				if (magEncodingType != null)
					sb.Append(String.Format(" MagEncodingType = {0},", magEncodingType.ToString()));

				if (contact != null)
					sb.Append(String.Format(" Contact = {0},", contact.ToString()));

				if (contactless != null)
					sb.Append(String.Format(" Contactless = {0},", contactless.ToString()));

				if (strict != null)
					sb.Append(String.Format(" Strict = {0},", strict.ToString()));

				sb.Append(String.Format(" UpdtDate = {0}", GetDateTime()));
				sb.Append(String.Format(" Where QueueID = {0}", queueID.ToString()));

				int rows = DoCmd(sb.ToString());
				if (rows == 0)
					throw (new ArgumentException("Queue detail fields not updated"));
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Updates the encoder fields in the queue record
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="mag">mag flag</param>
		/// <param name="contact">contact flag</param>
		/// <param name="contactless">contactless flag</param>
		public void UpdateQueueEncoders(int queueID, int mag,
												   int contact, int contactless)
		{
			try
			{
				int rows = DoCmd("Update tblQueue Set " +
								 "Mag = " + mag.ToString() + ", " +
								 "Contact = " + contact.ToString() + ", " +
								 "Contactless = " + contactless.ToString() + ", " +
								 "UpdtDate = " + GetDateTime() + " " +
								 "Where QueueID = " + queueID.ToString());

				if (rows == 0)
					throw (new ArgumentException("Queue encoder fields not updated"));
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Updates the encoder fields in the queue record
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="contact">contact flag</param>
		/// <param name="contactless">contactless flag</param>
		public void UpdateQueueEncoders(int queueID, int? contact,
						   								   int? contactless)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				// Only non-null flags are written. UpdtDate is always appended last so the SET
				// list stays valid.
				sb.Append("Update tblQueue Set");

				if (contact != null)
					sb.Append(String.Format(" Contact = {0},", contact.ToString()));

				if (contactless != null)
					sb.Append(String.Format(" Contactless = {0},", contactless.ToString()));

				sb.Append(String.Format(" UpdtDate = {0}", GetDateTime()));
				sb.Append(String.Format(" Where QueueID = {0}", queueID.ToString()));

				int rows = DoCmd(sb.ToString());
				if (rows == 0)
					throw (new ArgumentException("Queue encoder fields not updated"));
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Updates the encoder fields in the queue record
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="mag">mag flag</param>
		/// <param name="magEncodingType">mag encoding type</param>
		public void UpdateQueueEncoders(int queueID, int? mag,
												   short? magEncodingType)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				// Same pattern as the other optional-field updates: null arguments are skipped,
				// and UpdtDate ends the SET list.
				sb.Append("Update tblQueue Set");

				if (mag != null)
					sb.Append(String.Format(" Mag = {0},", mag.ToString()));

				if (magEncodingType != null)
					sb.Append(String.Format(" MagEncodingType = {0},", magEncodingType.ToString()));

				sb.Append(String.Format(" UpdtDate = {0}", GetDateTime()));
				sb.Append(String.Format(" Where QueueID = {0}", queueID.ToString()));

				int rows = DoCmd(sb.ToString());
				if (rows == 0)
					throw (new ArgumentException("Queue encoder fields not updated"));
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Updates all media fields in the queue record
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="ribbonTypeID">ribb type id</param>
		/// <param name="filmTypeID">film type id</param>
		/// <param name="lamBotID">bot lam id</param>
		/// <param name="lamTopID">top lam id</param>
		public void UpdateQueueMedia(int queueID, int ribbonTypeID, int filmTypeID,
													int lamBotID, int lamTopID)
		{
			try
			{
				int rows = DoCmd("Update tblQueue Set " +
								 "RibbonTypeID = " + ribbonTypeID.ToString() + ", " +
								 "FilmTypeID = " + filmTypeID.ToString() + ", " +
								 "LamBotID = " + lamBotID.ToString() + ", " +
								 "LamTopID = " + lamTopID.ToString() + ", " +
								 "UpdtDate = " + GetDateTime() + " " +
								 "Where QueueID = " + queueID.ToString());

				if (rows == 0)
					throw (new ArgumentException("Queue media fields not updated"));
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Updates the ribbon media fields in the queue record
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="ribbonTypeID">ribb type id</param>
		public void UpdateQueueRibbonMedia(int queueID, int ribbonTypeID)
		{
			try
			{
				int rows = DoCmd("Update tblQueue Set " +
								 "RibbonTypeID = " + ribbonTypeID.ToString() + ", " +
								 "UpdtDate = " + GetDateTime() + " " +
								 "Where QueueID = " + queueID.ToString());

				if (rows == 0)
					throw (new ArgumentException("Queue media fields not updated"));
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Updates the film media fields in the queue record
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="filmTypeID">film type id</param>
		public void UpdateQueueFilmMedia(int queueID, int filmTypeID)
		{
			try
			{
				int rows = DoCmd("Update tblQueue Set " +
								 "FilmTypeID = " + filmTypeID.ToString() + ", " +
								 "UpdtDate = " + GetDateTime() + " " +
								 "Where QueueID = " + queueID.ToString());

				if (rows == 0)
					throw (new ArgumentException("Queue media fields not updated"));
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Updates the bottom/top laminate media fields in the queue record
		/// </summary>
		/// <param name="queueID"></param>
		/// <param name="topLam"></param>
		/// <param name="lamID"></param>
		public void UpdateQueueLaminateMedia(int queueID, bool topLam, int lamID)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("Update tblQueue Set");
				// A single flag picks the column. true sets LamTopID and false sets LamBotID; the
				// other column is left untouched.
				if (topLam)
					sb.Append(String.Format(" LamTopID = {0},", lamID.ToString()));
				else
					sb.Append(String.Format(" LamBotID = {0},", lamID.ToString()));

				sb.Append(String.Format(" UpdtDate = {0}", GetDateTime()));
				sb.Append(String.Format(" Where QueueID = {0}", queueID.ToString()));

				int rows = DoCmd(sb.ToString());
				if (rows == 0)
					throw (new ArgumentException("Queue media fields not updated"));
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Updates the sequence fields in the queue record
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="sequence">sequence</param>
		public void UpdateQueueSequence(int queueID, short sequence)
		{
			try
			{
				int rows = DoCmd("Update tblQueue Set " +
								 "Sequence = " + sequence.ToString() + ", " +
								 "UpdtDate = " + GetDateTime() + " " +
								 "Where QueueID = " + queueID.ToString());

				if (rows == 0)
					throw (new ArgumentException("Queue media fields not updated"));
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Updates the sides field in the queue record
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="sides">1 = single sided, 2 = double sided</param>
		public void UpdateQueueSides(int queueID, short sides)
		{
			try
			{
				int rows = DoCmd("Update tblQueue Set " +
								 "Sides = " + sides.ToString() + ", " +
								 "UpdtDate = " + GetDateTime() + " " +
								 "Where QueueID = " + queueID.ToString());

				if (rows == 0)
					throw (new ArgumentException("Queue media fields not updated"));
			}
			catch (Exception e)
			{
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
		/// <summary>
		/// Doubles single quotes so a value can be placed inside a SQL string literal
		/// </summary>
		/// <param name="value">value</param>
		/// <returns>escaped value</returns>
		private static string EscapeSql(string value)
		{
			// null passes through unchanged. Concatenated into the SQL it becomes an empty literal
			// ''.
			if (value == null)
				return value;

			// Doubling each single quote keeps the value inside its SQL string literal. Example:
			// O'Neil becomes O''Neil.
			return value.Replace("'", "''");
		}
		#endregion

		#region DataSet Methods
		/// <summary>
		/// Returns a dataset of card information on the specified queue
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <returns>dataset</returns>
		public DataSet dsCardList(int queueID, CARD_ORDER_BY orderBy, ORDER_TYPE orderType)
		{
			// The DataSet is returned to the caller, who then owns it and must dispose it. This
			// applies to every method in this region.
			DataSet ds = null;
			try
			{
				string sql = "Select tblCard.*, tblQueueCard.CardID From tblCard Inner Join tblQueueCard On " +
								"tblCard.CardID = tblQueueCard.CardID Where QueueID = " + queueID.ToString() + " Order By ";
				switch (orderBy)
				{
					case CARD_ORDER_BY.CardType: sql += "tblCard.CardType"; break;
					case CARD_ORDER_BY.Descr: sql += "tblCard.Descr"; break;
					case CARD_ORDER_BY.CardID: sql += "tblCard.CardID"; break;
				}
				if (orderType == ORDER_TYPE.Descending)
					sql += " Desc";

				ds = DataSetFill(sql, "dscardlist");
			}
			catch (Exception e)
			{
				if (ds != null)
				{
					ds.Dispose();
					ds = null;
				}
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
			return ds;
		}
		/// <summary>
		/// Returns a dataset of printer information on the specified queue
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <returns>dataset</returns>
		public DataSet dsPrinterList(int queueID, PRINTER_ORDER_BY orderBy, ORDER_TYPE orderType)
		{
			DataSet ds = null;
			try
			{
				string sql;
				
				sql = "Select tblPrinter.PrinterID, tblPrinter.PrinterAlias, tblPrinter.PrinterName, tblPrinter.Model, " +
						"tblPrinter.Mag, tblPrinter.MagType, tblPrinter.Contact, tblPrinter.Contactless, tblPrinter.JobDate " +
						"From tblQueue Inner Join tblPrinter On " +
						"tblQueue.QueueID = tblPrinter.QueueID " +
						"Where tblPrinter.DeleteDate IS NULL And tblQueue.QueueID = " + queueID.ToString();

				switch (orderBy)
				{
					case PRINTER_ORDER_BY.PrinterAlias: sql += " Order By tblPrinter.PrinterAlias"; break;
					case PRINTER_ORDER_BY.JobDate: sql += " Order By tblPrinter.JobDate"; break;
					case PRINTER_ORDER_BY.Model: sql += " Order By tblPrinter.Model"; break;
					case PRINTER_ORDER_BY.PrinterName: sql += " Order By tblPrinter.PrinterName"; break;
					case PRINTER_ORDER_BY.Ribbon: sql += " Order By tblPrinter.RibbonDescr"; break;
					case PRINTER_ORDER_BY.StatusDate: sql += " Order By tblPrinter.StatusDate"; break;
				}

				if (orderType == ORDER_TYPE.Descending)
					sql += " DESC";

				ds = DataSetFill(sql, "getprinterlist");
			}
			catch (Exception e)
			{
				if (ds != null)
				{
					ds.Dispose();
					ds = null;
				}
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
			return ds;
		}
		/// <summary>
		/// Returns a dataset of printer information on the specified queue and queue.id = 0.
		/// Printers with a queue = 0 mean they are unattached and can be attached.
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <param name="orderBy">printer alias, job date, model, printer name, ribbon, status date</param>
		/// <param name="orderType">asc or desc</param>
		/// <returns>dataset</returns>
		public DataSet dsPrinterListEx(int queueID, PRINTER_ORDER_BY orderBy, ORDER_TYPE orderType)
		{
			DataSet ds = null;
			try
			{
				string sql;

				// Includes unattached printers (QueueID 0) alongside this queue's printers, so the
				// result can populate an attach list.
				sql = "Select PrinterID, Online, QueueID, PrinterAlias, PrinterName, Model, Mag, MagType, Contact, Contactless " +
						"From tblPrinter Where DeleteDate IS NULL And (QueueID = " + queueID.ToString() + " Or QueueID = 0)";

				switch (orderBy)
				{
					case PRINTER_ORDER_BY.PrinterAlias: sql += " Order By tblPrinter.PrinterAlias"; break;
					case PRINTER_ORDER_BY.JobDate: sql += " Order By tblPrinter.JobDate"; break;
					case PRINTER_ORDER_BY.Model: sql += " Order By tblPrinter.Model"; break;
					case PRINTER_ORDER_BY.PrinterName: sql += " Order By tblPrinter.PrinterName"; break;
					case PRINTER_ORDER_BY.Ribbon: sql += " Order By tblPrinter.RibbonDescr"; break;
					case PRINTER_ORDER_BY.StatusDate: sql += " Order By tblPrinter.StatusDate"; break;
				}

				if (orderType == ORDER_TYPE.Descending)
					sql += " DESC";

				ds = DataSetFill(sql, "getprinterlist");
			}
			catch (Exception e)
			{
				if (ds != null)
				{
					ds.Dispose();
					ds = null;
				}
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
			return ds;
		}
		/// <summary>
		/// Returns a dataset of job information on the specified queue
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <returns>dataset</returns>
		public DataSet dsJobList(int queueID, JOB_STATE jobState)
		{
			DataSet ds = null;
			string sql = string.Empty;
			try
			{
				sql = "Select ZPSActionID, SenderUUID From tblJob Where QueueID = " + queueID.ToString();

				switch (jobState)
				{
					case JOB_STATE.Completed: sql += " And CompleteDate Is Not Null And DeleteDate Is Null";
						break;
					case JOB_STATE.Deleted: sql += " And DeleteDate Is Not Null";
						break;
					// JobPriority -1 marks a held job. Pending requires a priority of 0 or more,
					// so held jobs appear only under Held.
					case JOB_STATE.Pending: sql += " And StartDate Is Null And CompleteDate Is Null And DeleteDate Is Null And JobPriority >= 0";
						break;
					case JOB_STATE.Active: sql += " And StartDate Is Not Null And CompleteDate Is Null And DeleteDate Is Null";
						break;
					case JOB_STATE.Held: sql += " And DeleteDate Is Null And JobPriority = -1";
						break;
				}

				// Oldest received job first.
				sql += " Order By ReceivedDate";

				ds = DataSetFill(sql, "getjoblist");
			}
			catch (Exception e)
			{
				if (ds != null)
				{
					ds.Dispose();
					ds = null;
				}

				string msg = String.Format("DALQueue:dsJobList - queueID:{0}, jobState:{1}, sql:{2}, Exception:{3}", 
					queueID, jobState, sql, e.ToString());

				ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return ds;
		}
		/// <summary>
		/// Returns a dataset of job information on the specified state.
		/// </summary>
		/// <param name="jobState">state</param>
		/// <returns>dataset</returns>
		public DataSet dsJobList(JOB_STATE jobState)
		{
			DataSet ds = null;
			string sql = string.Empty;
			try
			{
				// Same state filters as the per-queue overload, applied across all queues.
				sql = "Select ZPSActionID, SenderUUID From tblJob";

				switch (jobState)
				{
					case JOB_STATE.Completed: sql += " Where CompleteDate Is Not Null And DeleteDate Is Null";
						break;
					case JOB_STATE.Deleted: sql += " Where DeleteDate Is Not Null";
						break;
					case JOB_STATE.Pending: sql += " Where StartDate Is Null And CompleteDate Is Null And DeleteDate Is Null And JobPriority >= 0";
						break;
					case JOB_STATE.Active: sql += " Where StartDate Is Not Null And CompleteDate Is Null And DeleteDate Is Null";
						break;
					case JOB_STATE.Held: sql += " Where DeleteDate Is Null And JobPriority = -1";
						break;
					case JOB_STATE.Completed_Not_Deleted: sql += " Where CompleteDate Is Null And DeleteDate Is Null And JobPriority >= 0";
						break;
				}

				sql += " Order By ReceivedDate";

				ds = DataSetFill(sql, "getjoblist");
			}
			catch (Exception e)
			{
				if (ds != null)
				{
					ds.Dispose();
					ds = null;
				}

				string msg = String.Format("DALQueue:dsJobList - jobState:{0}, sql:{1}, Exception:{2}",
					jobState, sql, e.ToString());

				ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return ds;
		}
		/// <summary>
		/// Returns a dataset of film and/or laminate media information on the specified queue
		/// </summary>
		/// <param name="queueID">queue id</param>
		/// <returns>dataset</returns>
		public DataSet dsMediaList(int queueID)
		{
			DataSet ds = null;
			try
			{
				// The OR join yields one row for each media record referenced by any of the four
				// slots. A media ID used in two slots appears once.
				string sql = "Select tblMedia.MediaID, tblMedia.Descr, tblMedia.OEM, tblMedia.InitialSize " +
								"From tblQueue Inner Join tblMedia " +
								"On tblQueue.RibbonTypeID = tblMedia.MediaID Or " +
								"tblQueue.FilmTypeID = tblMedia.MediaID Or " +
								"tblQueue.LamTopID = tblMedia.MediaID Or " +
								"tblQueue.LamBotID = tblMedia.MediaID " +
								"Where tblQueue.QueueID = " + queueID.ToString();

				ds = DataSetFill(sql, "medialist");
			}
			catch (Exception e)
			{
				if (ds != null)
				{
					ds.Dispose();
					ds = null;
				}
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
			return ds;
		}
		/// <summary>
		/// Returns a dataset of all queues that are not deleted
		/// </summary>
		/// <param name="orderBy">create date, model, queue name</param>
		/// <param name="orderType">asc or desc</param>
		/// <returns>dataset</returns>
		public DataSet dsQueueList(QUEUE_ORDER_BY orderBy, ORDER_TYPE orderType)
		{
			DataSet ds = null;
			try
			{
				// Deleted queues are excluded. An orderBy value with no case leaves the list
				// unordered.
				string sql = "Select QueueID, QueueName, Model, Sequence, Port, URL From tblQueue Where DeleteDate Is Null";
				switch (orderBy)
				{
					case QUEUE_ORDER_BY.CreateDate: sql += " Order By CreateDate"; break;
					case QUEUE_ORDER_BY.Model: sql += " Order By Model"; break;
					case QUEUE_ORDER_BY.QueueName: sql += " Order By QueueName"; break;
				}
				if (orderType == ORDER_TYPE.Descending)
					sql += " Desc";

				ds = DataSetFill(sql, "queuelist");
			}
			catch (Exception e)
			{
				if (ds != null)
				{
					ds.Dispose();
					ds = null;
				}
				ObroRio.Logger.WriteToLog(e.ToString(), ObroRio.Logger.LogLevel.Error);
				throw;
			}
			return ds;
		}
		#endregion
	}
}
