/*
 * Reads and writes the single settings row in tblAdmin: the heartbeat, the mail server and account
 * settings, and the schema version. Each statement is built as SQL text. String values go through
 * SqlEscape, and the statement runs through the inherited DoCmd for changes or DataSetFill for
 * queries. CreateAdmin writes the row with AdminID 1, and the heartbeat read, the record read and
 * both mail updates look up that ID, so CreateAdmin must run before them. Failures are logged and
 * rethrown, except in GetSchemaVersion, which logs them and returns an empty string.
 */
using System;
using System.Data;
using GallaVo.ObroRio;

namespace DRAVIREX
{
	/// <summary>
	/// Summary description for DALAdmin.
	/// </summary>
	internal class DALAdmin : DRAVIREX
	{
		//==================================================================================================
		/// <summary>
		/// Escape a value for use inside a quoted SQL string
		/// </summary>
		/// <param name="value">Value to escape</param>
		private static string SqlEscape(string value)
		{
			// Doubling each single quote keeps the value inside its quoted literal, so O'Neil
			// becomes O''Neil. A null passes through and then concatenates as empty text, which
			// gives ''.
			return value == null ? null : value.Replace("'", "''");
		}

		//==================================================================================================
		/// <summary>
		/// Create the admin
		/// </summary>
		public int CreateAdmin(int heartbeat, string mailServer, string emailFrom, string mailUserName, string mailUserPassword, int smtpPort)
		{
			// The settings row always gets ID 1, the key that GetHeartbeat, GetAdminRec and both
			// UpdateMailServer overloads look up.
			int adminID = 1;

			try
			{
				// create the admin
				int rows = DoCmd("Insert Into tblAdmin " +
					"(AdminID, Heartbeat, MailServer, EmailFrom, MailUserName, MailUserPassword, SMTPPort, CreateDate) " +
					"Values (" +
					adminID.ToString() + "," +
					heartbeat.ToString() + "," +
					"'" + SqlEscape(mailServer) + "'," +
					"'" + SqlEscape(emailFrom) + "'," +
					"'" + SqlEscape(mailUserName) + "'," +
					"'" + SqlEscape(mailUserPassword) + "'," +
					smtpPort.ToString() + "," +
					base.GetDateTime() + ")");
				// A zero row count is turned into an exception, which the catch below logs and
				// rethrows to the caller. GetDateTime's text is inserted without quotes, so it
				// must already be a valid SQL expression.
				if (rows==0) throw new System.ArgumentException("Admin not created");
			}
			catch(System.Exception e)
			{
				adminID = 0;
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return adminID;
		}

		//==================================================================================================
		/// <summary>
		/// Get the heartbeat value
		/// </summary>
		public int GetHeartbeat()
		{
			// Stays 0 only when DataSetFill returns null. An empty result instead throws at
			// Rows[0], and that exception is logged and rethrown.
			int heartbeat = 0;

			try
			{
				string cmdSql = "Select Heartbeat From tblAdmin Where AdminID = 1";

				using (DataSet ds = base.DataSetFill(cmdSql, "getheartbeat"))
				{
					if (ds != null)
					{
						heartbeat = GallaVo.ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["Heartbeat"]);
					}
				}
			}
			catch(System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}

			return heartbeat;
		}

		//==================================================================================================
		/// <summary>
		/// Get the Admin record
		/// </summary>
		public void GetAdminRec(ref ADMIN_REC rec)
		{
			try
			{
				// Cleared first so that a null DataSet leaves the caller with adminID 0 as a
				// not-found marker. The other fields keep whatever the caller passed in by ref.
				rec.adminID = 0;
				using (DataSet ds = base.DataSetFill("Select * From tblAdmin Where AdminID = 1", "getadminrec"))
				{
					if (ds != null)
					{
						this.FillAdminRec(ds, ref rec);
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
		/// Get the schema version
		/// </summary>
		public string GetSchemaVersion()
		{
			string schemaVersion = string.Empty;

			try
			{
				// Unlike the other reads, this query has no AdminID filter, so the value comes
				// from whichever row the query returns first.
				using (DataSet ds = base.DataSetFill("Select SchemaVersion From tblAdmin", "gsv"))
				{
					if (ds != null)
					{
						schemaVersion = ds.Tables[0].Rows[0]["SchemaVersion"].ToString();
					}
				}
			}
			catch (System.Exception e)
			{
				// The exception is only logged, not rethrown, so callers get an empty string both
				// on failure and when DataSetFill returns null.
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
			}

			return schemaVersion;
		}

		//==================================================================================================
		/// <summary>
		/// Fill the admin record
		/// </summary>
		/// <param name="ds">Data Set</param>
		/// <param name="rec">Record</param>
		private void FillAdminRec(DataSet ds, ref ADMIN_REC rec)
		{
			try
			{
				// Reads only the first row of the first table; callers must check for a null
				// DataSet before calling.
				rec.adminID = GallaVo.ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["AdminID"]);
				rec.heartbeat = GallaVo.ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["Heartbeat"]);
				rec.mailServer = ds.Tables[0].Rows[0]["MailServer"].ToString();
				rec.emailFrom = ds.Tables[0].Rows[0]["EmailFrom"].ToString();
				// The dates pass through nullable DateTime, and a null DateTime? formats as an
				// empty string, so a missing date ends up as "" instead of throwing.
				rec.createDate = GallaVo.ObroRio.Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["CreateDate"]).ToString();
				rec.updtDate = GallaVo.ObroRio.Globals.ConvertDataType<DateTime?>(ds.Tables[0].Rows[0]["UpdtDate"]).ToString();
				rec.mailUserName = ds.Tables[0].Rows[0]["MailUserName"].ToString();
				rec.mailUserPassword = ds.Tables[0].Rows[0]["MailUserPassword"].ToString();
				rec.smtpPort = GallaVo.ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["SMTPPort"]);
			}
			catch(System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}

		//==================================================================================================
		/// <summary>
		/// Update the admin record
		/// </summary>
		/// <param name="field">Field to update</param>
		/// <param name="value">Value of field</param>
		public int UpdateField(ADMIN_FIELD field, object value)
		{
			int rows = 0;
			
			try
			{
				// Null is rejected up front because the switch below needs value.GetType().
				if (value==null) throw new System.ArgumentException("Invalid Value");
			
                // The field's ToString text becomes the column name and is inserted unquoted.
                string cmdSql = "Update tblAdmin Set " + field.ToString() + " = ";
				
				// Switching on the runtime type name picks the SQL literal form. Strings are
				// escaped and quoted, booleans become 1 or 0, and anything else goes in as its
				// ToString text, so an int 30 gives "Set <field> = 30, UpdtDate = ...". Every case
				// ends with a comma because UpdtDate is always appended next.
				switch(value.GetType().ToString())
				{
					case "System.String":
						cmdSql += "'" + SqlEscape(value.ToString()) + "',";
						break;
		
					case "System.Boolean":
						if (value.Equals(true))
							cmdSql += "1,";
						else
							cmdSql += "0,";
						break;

					default:
						cmdSql += value.ToString() + ",";
						break;
				}
		
				// There is no Where clause, so this statement applies to every tblAdmin row. The
				// DoCmd row count is returned as is, and 0 raises no exception.
				cmdSql += " UpdtDate = " + base.GetDateTime();
		
				rows = DoCmd(cmdSql);
            }
            catch(System.Exception e)
            {
                GallaVo.ObroRio.Logger.WriteToLog(e.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                throw;
            }

			
			return rows;
		}

		//==================================================================================================
		/// <summary>
		/// Update the mail server record
		/// </summary>
		/// <param name="mailServer">Mail Server</param>
		/// <param name="emailFrom">Email From</param>
		public void UpdateMailServer(string mailServer, string emailFrom)
		{
			try
			{
				// ToString on a null argument throws before any SQL runs, and that exception is
				// logged and rethrown like any other.
				int rows = DoCmd("Update tblAdmin Set MailServer = '" + SqlEscape(mailServer.ToString()) + "', EmailFrom = '" + SqlEscape(emailFrom.ToString()) + "', UpdtDate = " + base.GetDateTime() + " Where AdminID = 1");
				if (rows==0) throw new System.ArgumentException("Mail Server not set");
			}
			catch(System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}

		//==================================================================================================
		/// <summary>
		/// Update the mail account settings
		/// </summary>
		/// <param name="mailServer">Mail Server</param>
		public void UpdateMailServer(string mailServer, string emailFrom, string mailUserName, string mailUserPassword, int smtpPort)
		{
			try
			{
				// Does the same as the two-field overload but also rewrites the login name,
				// password and port. The port is an int, so it goes in unquoted.
				int rows = DoCmd("Update tblAdmin Set MailServer = '" + SqlEscape(mailServer.ToString()) + "', EmailFrom = '" + SqlEscape(emailFrom.ToString()) + "', MailUserName = '" + SqlEscape(mailUserName.ToString()) + "', MailUserPassword = '" + SqlEscape(mailUserPassword.ToString()) + "', SMTPPort = " + smtpPort.ToString() + ", UpdtDate = " + base.GetDateTime() + " Where AdminID = 1");
				if (rows==0) throw new System.ArgumentException("Mail Server not set");
			}
			catch(System.Exception e)
			{
				GallaVo.ObroRio.Logger.WriteToLog(e.ToString(),GallaVo.ObroRio.Logger.LogLevel.Error);
				throw;
			}
		}
	}
}
