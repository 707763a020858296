/*
 * Stores per-printer alerts in tblAlert and alert contacts in tblAlertContact. The SQL text is
 * built with SqlEscape and run through the inherited DoCmd and DataSetFill. A new ID is the larger
 * of the table's current maximum and the DALID counter, plus one. After a successful insert the
 * DALID counter is advanced to that ID, which keeps the two in step. Contacts are deleted softly
 * by setting DeleteDate, and the contact reads and UpdateAlertContact can filter those rows out
 * with DeleteDate Is Null. Errors are logged and rethrown, except failures while advancing the
 * DALID counter, which are only logged.
 */
using System;
using System.Data;
using GallaVo.ObroRio;

namespace DRAVIREX
{
	/// <summary>
	/// Summary description for DALAlert.
	/// </summary>
	internal class DALAlert : DRAVIREX
	{
		//==================================================================================================
		/// <summary>
		/// Escape a value for use inside a quoted SQL string
		/// </summary>
		/// <param name="value">Value to escape</param>
		private static string SqlEscape(string value)
		{
			// Doubling single quotes keeps the value inside its quoted SQL literal. A null comes
			// back as null and concatenates as empty text, which gives ''.
			return value == null ? null : value.Replace("'", "''");
		}

		//==================================================================================================
		/// <summary>
		/// Create the Alert Record.
		/// </summary>
		/// <param name="printerID">Printer ID</param>
		/// <param name="alertContact">Contact</param>
		/// <param name="alertEmail">Email Address</param>
		/// <param name="alertPhone">Phone Number</param>
		/// <param name="alertMobilePhone">Mobile Phone Number</param>
		/// <param name="alertMsg">Message</param>
		public int CreateAlert(int printerID, string alertContact, string alertEmail, string alertPhone, string alertMobilePhone, string alertMsg)
		{
			int alertID = 0;

			try
			{
				// The ID is computed in code, not by the database. A zero result is rejected
				// before anything is written.
				alertID = getNextAlertID();
				if (alertID==0) throw new System.ArgumentException("Invalid Alert ID");

				int rows = DoCmd("Insert Into tblAlert " +
					"(AlertID,PrinterID,AlertContact,AlertEmail,AlertPhone,AlertMobilePhone,AlertMsg,AlertDate) " +
					"Values (" +
					alertID.ToString() + "," +
					printerID.ToString() + "," +
					"'" + SqlEscape(alertContact) + "'," +
					"'" + SqlEscape(alertEmail) + "'," +
					"'" + SqlEscape(alertPhone) + "'," +
					"'" + SqlEscape(alertMobilePhone) + "'," +
					"'" + SqlEscape(alertMsg) + "'," +
					base.GetDateTime() + ")");
				// A zero row count becomes an exception, so the DALID counter below is advanced
				// only after a row was really inserted.
				if (rows==0) throw new System.ArgumentException("Alert not added [" + printerID + "]");

				// Records the new ID in the DALID counter. A failure there is logged inside
				// updateAlertID, does not undo the insert, and does not stop the ID being
				// returned.
				updateAlertID(alertID);
			}
			catch(System.Exception e)
			{
				printerID = 0;
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return alertID;
		}

		//==================================================================================================
		/// <summary>
		/// Get the last alert ID used in the Alert table
		/// </summary>
		public int GetLastAlertID()
		{
			// Reports only the table's own maximum and ignores the DALID counter, so it can be
			// lower than the next ID getNextAlertID would hand out.
			int alertID = 0;

			try
			{
				// In SQL, Max over an empty table still returns one row holding NULL, so Rows[0]
				// exists and ConvertDataType maps that NULL to an int.
				using (DataSet ds = this.DataSetFill("Select Max(AlertID) As m From tblAlert","gnpid"))
				{
					if (ds != null)
					{
						alertID = GallaVo.ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
					}
				}
			}
			catch(System.Exception e)
			{
				alertID = 0;
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return alertID;
		}

		//==================================================================================================
		/// <summary>
		/// Get an unused alert ID
		/// </summary>
		private int getNextAlertID()
		{
			int ID = 0;

			int IDtable = 0;

			try
			{
				using (DataSet ds = this.DataSetFill("Select Max(AlertID) As m From tblAlert","gnpid"))
				{
					if (ds != null)
					{
						// This is the highest AlertID currently stored in tblAlert.
						ID = GallaVo.ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
					}
				}

				DALID dalid = new DALID();

				// Reads the separately kept counter for "alert"; the larger of the two values
				// below wins.
				IDtable = dalid.GetID("alert");

				// For example, a table maximum of 41 and a counter of 45 give 46, and a table
				// maximum of 45 with a counter of 41 also gives 46.
				ID = Math.Max(ID,IDtable);
				ID++;
			}
			catch(System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return ID;
		}

		//==================================================================================================
		/// <summary>
		/// Update the ID table
		/// </summary>
		/// <param name="alertID">Alert ID to update</param>
		private void updateAlertID(int alertID)
		{
			try
			{
				using (DALID dalid = new DALID())
				{
					dalid.UpdateAlertID(alertID);
				}
			}
			catch(System.Exception e)
			{
				// Logged without rethrowing, so CreateAlert still returns the new ID when this
				// step fails.
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
			}
		}

		//==================================================================================================
		/// <summary>
		/// Get the Alert ID
		/// </summary>
		/// <param name="alertContact">Contact</param>
		public int GetAlertID(string alertContact)
		{
			int alertID = 0;

			try
			{
				// Only the first matching row is read, so when a contact has several alerts the ID
				// depends on the order the database returns them. A contact with no alerts throws
				// at Rows[0].
				using (DataSet ds = this.DataSetFill("Select * From tblAlert Where AlertContact = '" + SqlEscape(alertContact) + "'","getalertid"))
				{
					if (ds != null)
					{
						alertID = GallaVo.ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["AlertID"]);
					}
				}
			}
			catch(System.Exception e)
			{
				alertID = 0;
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return alertID;
		}

		//==================================================================================================
		/// <summary>
		/// Get the alert record
		/// </summary>
		/// <param name="alertID">Alert ID of the record</param>
		/// <param name="rec">reference to the record to be filled</param>
		public void GetAlertRec(int alertID, ref GallaVo.ObroRio.ALERT_REC rec)
		{
			try
			{
				rec.alertID = 0;
				using (DataSet ds = this.DataSetFill("Select * From tblAlert Where AlertID = " + alertID.ToString(),"getalertrec"))
				{
					if (ds != null)
					{
						// Each field comes from the first row. An unknown alertID throws at
						// Rows[0], and that exception is logged and rethrown.
						rec.printerID = GallaVo.ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["PrinterID"]);
						rec.alertContact = ds.Tables[0].Rows[0]["AlertContact"].ToString();
						rec.alertEmail = ds.Tables[0].Rows[0]["AlertEmail"].ToString();
						rec.alertPhone = ds.Tables[0].Rows[0]["AlertPhone"].ToString();
						rec.alertMobilePhone = ds.Tables[0].Rows[0]["AlertMobilePhone"].ToString();
						rec.alertMsg = ds.Tables[0].Rows[0]["AlertMsg"].ToString();
						rec.alertDate = ds.Tables[0].Rows[0]["AlertDate"].ToString();
					}
				}
			}
			catch(System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}

		//==================================================================================================
		/// <summary>
		/// Get the alert record for a printer
		/// </summary>
		/// <param name="printerID">Printer ID of the records</param>
		/// <param name="rec">reference to the record array to be filled</param>
		public int GetAlertRecForPrinter(int printerID, ref GallaVo.ObroRio.ALERT_REC[] rec)
		{
			int recCount = 0;
			try
			{
				using (DataSet ds = this.DataSetFill("Select * From tblAlert Where PrinterID = " + printerID.ToString(),"getalertrec"))
				{
					if (ds != null)
					{
						// The caller's array is replaced with one sized to the result, so a
						// printer with no alerts gives an empty array and a return of 0. If
						// DataSetFill returns null, the caller's array is left untouched and 0 is
						// returned.
						recCount = ds.Tables[0].Rows.Count;
						rec = new GallaVo.ObroRio.ALERT_REC[recCount];
						for (int i=0; i<ds.Tables[0].Rows.Count; i++)
						{
							// ALERT_REC elements are filled in place through the array index, in
							// the order the rows come back.
							rec[i].printerID = GallaVo.ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[i]["PrinterID"]);
							rec[i].alertContact = ds.Tables[0].Rows[i]["AlertContact"].ToString();
							rec[i].alertEmail = ds.Tables[0].Rows[i]["AlertEmail"].ToString();
							rec[i].alertPhone = ds.Tables[0].Rows[i]["AlertPhone"].ToString();
							rec[i].alertMobilePhone = ds.Tables[0].Rows[i]["AlertMobilePhone"].ToString();
							rec[i].alertMsg = ds.Tables[0].Rows[i]["AlertMsg"].ToString();
							rec[i].alertDate = ds.Tables[0].Rows[i]["AlertDate"].ToString();
						}
					}
				}
			}
			catch(System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return recCount;
		}

		//==================================================================================================
		/// <summary>
		/// Create the Alert Contact.
		/// </summary>
		public bool CreateAlertContact(string contact, string email, string phone, string mobilePhone)
		{
			bool b = false;

			try
			{
				// Uses the same max-plus-one scheme as alerts, but with the "alertcontact" DALID
				// counter.
				int alertContactID = getNextAlertContactID();
				if (alertContactID == 0) throw new System.ArgumentException("Invalid Alert Contact ID");

				int rows = DoCmd("Insert Into tblAlertContact " +
					"(AlertContactID, Contact, Email, Phone, MobilePhone, CreateDate) " +
					"Values (" +
					alertContactID.ToString() + "," +
					"'" + SqlEscape(contact) + "'," +
					"'" + SqlEscape(email) + "'," +
					"'" + SqlEscape(phone) + "'," +
					"'" + SqlEscape(mobilePhone) + "'," +
					base.GetDateTime() + ")");
				if (rows==0) throw new System.ArgumentException("Alert Contact not added [" + contact + "]");

				// The counter is advanced only after the insert. A failure there is just logged,
				// and the method still returns true.
				updateAlertContactID(alertContactID);

				b = true;
			}
			catch(System.Exception e)
			{
				b = false;
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return b;
		}

		//==================================================================================================
		/// <summary>
		/// Deletes the Alert Contact.
		/// </summary>
		/// <param name="contact">Contact</param>
		public void DeleteAlertContact(string contact)
		{
			try
			{
				// This is a soft delete: the row stays and gets a DeleteDate. Every row with this
				// contact name is stamped, including rows already deleted, and no match at all
				// raises an exception.
				int rows = DoCmd("Update tblAlertContact Set DeleteDate = " + base.GetDateTime() + " Where Contact = '" + SqlEscape(contact) + "'");
				if (rows==0) throw new System.ArgumentException("Alert Contact not deleted");
			}
			catch(System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}

		//==================================================================================================
		/// <summary>
		/// Check to see if the Alert contact exists
		/// </summary>
		/// <param name="contact">Contact</param>
		/// <param name="useDeleteDate">True to ignore deleted contacts</param>
		/// <returns>True if exists, else false</returns>
		public bool AlertContactExists(string contact, bool useDeleteDate)
		{
			try
			{
				System.Text.StringBuilder cmdStr = new System.Text.StringBuilder();

				cmdStr.Append("Select Contact From tblAlertContact");
				cmdStr.Append(string.Format(" Where Contact = '{0}'", SqlEscape(contact)));

				// When useDeleteDate is true, soft-deleted rows are excluded from the match.
				if (useDeleteDate)
				{
					cmdStr.Append(" And DeleteDate Is Null");
				}

				// Returns false only when DataSetFill returns null and true otherwise. The rows in
				// the DataSet are not inspected.
				using (DataSet ds = this.DataSetFill(cmdStr.ToString(), "AlertContactCheck"))
				{
					if (ds == null)
						return false;
				}
			}
			catch (System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return true;
		}

		//==================================================================================================
		/// <summary>
		/// Get an unused alert contact ID
		/// </summary>
		private int getNextAlertContactID()
		{
			int ID = 0;

			int IDtable = 0;

			try
			{
				using (DataSet ds = this.DataSetFill("Select Max(AlertContactID) As m From tblAlertContact","alertcontactid"))
				{
					if (ds != null)
					{
						// This is the highest AlertContactID currently stored in tblAlertContact.
						ID = GallaVo.ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
					}
				}

				DALID dalid = new DALID();

				IDtable = dalid.GetID("alertcontact");

				// As with alerts, the larger of the table maximum and the counter plus one is the
				// new ID; a table maximum of 7 and a counter of 9 give 10.
				ID = Math.Max(ID,IDtable);
				ID++;
			}
			catch(System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return ID;
		}

		//==================================================================================================
		/// <summary>
		/// Gets the last alert contact ID
		/// </summary>
		/// <returns>Last alert contact ID in the database</returns>
		internal int GetLastAlertContactID()
		{
			int ID = 0;

			try
			{
				// Uses the same query as getNextAlertContactID but ignores the DALID counter, so
				// it reports the table's own maximum.
				using (DataSet ds = this.DataSetFill("Select Max(AlertContactID) As m From tblAlertContact", "alertcontactid"))
				{
					if (ds != null)
					{
						ID = GallaVo.ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
					}
				}
			}
			catch(System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return ID;
		}

		//==================================================================================================
		/// <summary>
		/// Get the alert contact ID
		/// </summary>
		/// <param name="contact">Contact</param>
		public int GetAlertContactID(string contact, bool useDeleteDate = true)
		{
			int alertContactID = 0;

			try
			{
				System.Text.StringBuilder cmdStr = new System.Text.StringBuilder();

				cmdStr.Append("Select AlertContactID From tblAlertContact");
				cmdStr.Append(string.Format(" Where Contact = '{0}'", SqlEscape(contact)));

				// useDeleteDate defaults to true, so soft-deleted contacts are skipped unless the
				// caller passes false. With false, a name that was deleted and created again can
				// match several rows, and the first one returned wins.
				if (useDeleteDate)
				{
					cmdStr.Append(" And DeleteDate Is Null");
				}

				using (DataSet ds = this.DataSetFill(cmdStr.ToString(), "getalertcontactid"))
				{
					if (ds != null)
					{
						alertContactID = GallaVo.ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
					}
				}
			}
			catch (System.Exception e)
			{
				alertContactID = 0;
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return alertContactID;
		}

		//==================================================================================================
		/// <summary>
		/// Get the alert contact record
		/// </summary>
		/// <param name="alertContactID">Alert Contact ID</param>
		/// <param name="rec">ALERT_CONTACT_REC</param>
		public void GetAlertContactRec(int alertContactID, ref GallaVo.ObroRio.ALERT_CONTACT_REC rec)
		{
			try
			{
				// The record is blanked first, so a null DataSet hands back an all-empty record
				// with ID 0.
				rec.alertContactID = 0;
				rec.contact = "";
				rec.email = "";
				rec.mobilePhone = "";
				rec.phone = "";

				// get the record
				string cmdSql = "Select * From tblAlertContact Where AlertContactID = " + alertContactID.ToString() + " And DeleteDate Is Null";

				// Soft-deleted contacts are excluded, so asking for a deleted ID throws at
				// Rows[0], and that exception is logged and rethrown.
				using (DataSet ds = this.DataSetFill(cmdSql, "getalertcontact"))
				{
					if (ds != null)
					{
						rec.contact = GallaVo.ObroRio.Globals.ConvertDataType<string>(ds.Tables[0].Rows[0]["Contact"]);
						rec.email = GallaVo.ObroRio.Globals.ConvertDataType<string>(ds.Tables[0].Rows[0]["Email"]);
						rec.mobilePhone = GallaVo.ObroRio.Globals.ConvertDataType<string>(ds.Tables[0].Rows[0]["MobilePhone"]);
						rec.phone = GallaVo.ObroRio.Globals.ConvertDataType<string>(ds.Tables[0].Rows[0]["Phone"]);
					}
				}
			}
			catch (System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}

		//==================================================================================================
		/// <summary>
		/// Update the Alert Contact.
		/// </summary>
		public void UpdateAlertContact(string contact, string email, string phone, string mobilePhone)
		{
			try
			{
				// Only active rows with this contact name are updated. Email, Phone and
				// MobilePhone are all rewritten, so callers must pass the current values for
				// fields that should stay the same.
				string cmdSql = "Update tblAlertContact Set Email = '" + SqlEscape(email) + "', Phone = '" + SqlEscape(phone) + "', MobilePhone = '" + SqlEscape(mobilePhone) + "', UpdtDate = " + base.GetDateTime() + " Where Contact = '" + SqlEscape(contact) + "' And DeleteDate Is Null";

				int rows = DoCmd(cmdSql);
				// A zero row count, from an unknown or deleted contact, is turned into an
				// exception.
				if (rows==0) throw new System.ArgumentException("Alert [" + contact + "] record not updated");
			}
			catch(System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}

		//==================================================================================================
		/// <summary>
		/// Update the ID table
		/// </summary>
		/// <param name="alertContactID">Alert Contact ID to update</param>
		private void updateAlertContactID(int alertContactID)
		{
			try
			{
				using (DALID dalid = new DALID())
				{
					dalid.UpdateAlertContactID(alertContactID);
				}
			}
			catch(System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
			}
		}

		//==================================================================================================
		/// <summary>
		/// Clear SendStateChangeEmail, SendErrors, or SendWarnings field for an alert contact
		/// </summary>
		public void ClearDate(string contact, GallaVo.ObroRio.JOB_DATE jobDate)
		{
			try
			{
				System.Text.StringBuilder cmd = new System.Text.StringBuilder();

				// The JOB_DATE value's ToString text becomes the column name, so a member whose
				// text is SendErrors gives "Update tblAlertContact SET SendErrors = NULL WHERE
				// Contact = '...'". Deleted contacts are not excluded here.
				cmd.Append(string.Format("Update tblAlertContact SET {0}", jobDate));
				cmd.Append(string.Format(" = NULL WHERE Contact = '{0}'", SqlEscape(contact)));

				int rows = base.DoCmd(cmd.ToString());

				if (rows == 0)
					throw new System.ArgumentException("Date not cleared");
			}
			catch (System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}

		//==================================================================================================
		/// <summary>
		/// Get all the alert contacts that are not deleted
		/// </summary>
		/// <returns>Database query</returns>
		public System.Data.DataSet dsAlertContactList()
		{
			System.Data.DataSet ds = null;

			try
			{
				string cmdSql = "Select AlertContactID, Contact, Email, Phone, MobilePhone From tblAlertContact Where DeleteDate Is Null ";
				cmdSql += "Order By tblAlertContact.Contact";

				// Rows come back ordered by contact name. The caller receives the DataSet and is
				// responsible for disposing it.
				ds = base.DataSetFill(cmdSql, "getalertcontactlist");
			}
			catch(System.Exception e)
			{
				ds = null;
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return ds;
		}
	}
}
