using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Data;
using System.Management;
using System.Net.Sockets;
using log4net;
using log4net.Config;
using GallaVo.ObroRio;
using DRAVIREX;

namespace GallaVo
{
	public partial class ZBRFW
	{
		/// <summary>
		/// This class owns a DALLog for its whole lifetime. Dispose releases it once, and later
		/// calls see null and skip it.
		/// </summary>
		public class BLLLog : IDisposable
		{
			private DALLog _DAL;

			/* public functions */

			public BLLLog()
			{
				// The logger is initialised before the data layer is created, so failures during
				// construction can be logged.
				InitLogger.Init();
				_DAL = new DALLog();
			}
			~BLLLog()
			{
				Dispose();
			}

			//Description: Add an event to the log
			//Input:       string                   UserName           login name of the user
			//             string                   Alias              Alias of the event source
			//             ZBRFW.EVENT_CATEGORY     Category           Category of the event
			//             ZBRFW.EVENT_ACTION_TYPE  ActionType         Action type of the event
			//             string                   Descr              Event description (max. 100 characters)
			public void AddLogEvent(string userName, string alias, EVENT_CATEGORY category, EVENT_ACTION_TYPE actionType, string descr)
			{
				try
				{
					int UserID = 0;
					// This local DALUser hides the DALLog field only inside the using block. After
					// the block, _DAL refers to the DALLog field again.
					using (DALUser _DAL = new DALUser())
					{
						UserID = _DAL.GetUserIDByUserName(userName);
					}
					// A user ID of 0 means the user name was not found. No event is written in
					// that case.
					if (UserID == 0)
					{
						throw new ArgumentException("Invalid User Name", "userName");
					}
					// Descriptions longer than 100 characters are cut to their first 100. For
					// example, a 130-character text keeps characters 0 to 99.
					if (descr.Length > 100)
					{
						string newDescr = descr.Substring(0, 100);
						descr = newDescr;
					}
					// A false result from the data layer is turned into an exception, so callers
					// never see a silent failure.
					if (!_DAL.CreateLogEvent(UserID, alias, (short)category, (short)actionType, descr))
					{
						throw new ArgumentException("Invalid Log event ID");
					}
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(string.Format("Add Log Event Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
			}
			//Input:       string               StartDate          Log Event Start Date
			//             string               EndDate            Log Event End Date
			//             ZBRFW.EVENT_CATEGORY Category           Category of the event
			//Output:      ref ZBRFW.LOG_EVENT_REC[]  rec          Log Event List
			//Return:      Int                Event Count
			public int GetLogEventHistory(string startDate, string endDate, EVENT_CATEGORY category, ref LOG_EVENT_REC[] rec)
			{
				int iLogEvents = 0;
				try
				{
					iLogEvents = _DAL.GetLogEventHistory(startDate, endDate, (short)category, ref rec);
				}
				catch (Exception ex)
				{
					iLogEvents = 0;
					Logger.WriteToLog(string.Format("Get Log Event History Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
				return iLogEvents;
			}
			//Input:       string               UserName           login name of the user
			//             string               StartDate          Log Event Start Date
			//             string               EndDate            Log Event End Date
			//             ZBRFW.EVENT_CATEGORY Category           Category of the event
			//Output:      ref ZBRFW.LOG_EVENT_REC[]  rec          Log Event List
			//Return:      Int                Event Count
			public int GetLogEventHistory(string loggedInUser, string startDate, string endDate, EVENT_CATEGORY category,
																ref LOG_EVENT_REC[] rec)
			{
				int iLogEvents = 0;
				try
				{
					int _userID = 0;
					// The local DALUser is used only for the lookup. The history query below goes
					// through the DALLog field.
					using (DALUser _DAL = new DALUser())
					{
						_userID = _DAL.GetUserIDByUserName(loggedInUser);
					}
					// Unlike AddLogEvent, a user ID of 0 is not rejected here and is passed on to
					// the query.
					iLogEvents = _DAL.GetLogEventHistory(_userID, startDate, endDate, (short)category, ref rec);
				}
				catch (Exception ex)
				{
					iLogEvents = 0;
					Logger.WriteToLog(string.Format("Get Log Event History Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
				return iLogEvents;
			}
			//Input:       string               PrinterAlias       Printer alias
			//             string               PrinterName        Printer name
			//             string               Status             Printer Status
			//             string               Descr              Printer Description
			//             int                  AlertID            Printer Alert ID
			public void AddLogPrinter(string printerAlias, string printerName, string status, string descr, int alertID)
			{
				try
				{
					_DAL.CreateLogPrinter(printerAlias, printerName, status, descr, alertID);
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(string.Format("Add Log Printer Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
			}
			//Input:       string                 StartDate          Log Printer Start Date
			//             string                 EndDate            Log Printer End Date
			//Output:      ref ZBRFW.LOG_PRINTER_REC[]  rec          Log Printer List
			//Return:      Int                  Printer Count
			public int GetLogPrinterHistory(string startDate, string endDate, ref LOG_PRINTER_REC[] rec)
			{
				int iLogPrinter = 0;
				try
				{
					iLogPrinter = _DAL.GetLogPrinterHistory(startDate, endDate, ref rec);
				}
				catch (Exception ex)
				{
					iLogPrinter = 0;
					Logger.WriteToLog(string.Format("Get Log Printer History Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
				return iLogPrinter;
			}
			//Input:       string                 PrinterName        Printer Name
			//             string                 StartDate          Log Printer Start Date
			//             string                 EndDate            Log Printer End Date
			//Output:      ref ZBRFW.LOG_PRINTER_REC[]  rec          Log Printer List
			//Return:      Int                  Printer Count
			public int GetLogPrinterHistory(string printerName, string startDate, string endDate, ref LOG_PRINTER_REC[] rec)
			{
				int iLogPrinter = 0;
				try
				{
					iLogPrinter = _DAL.GetLogPrinterHistory(printerName, startDate, endDate, ref rec);
				}
				catch (Exception ex)
				{
					iLogPrinter = 0;
					Logger.WriteToLog(string.Format("Get Log Printer History Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
				return iLogPrinter;
			}
			//Input:       string               UserName           login name of the user
			//             ZBRFW.ROLE           Role               Role of the user affected by action
			//             ZBRFW.EVENT_ACTION_TYPE      ActionType         Log User action Type
			public void AddLogUser(string userName, ROLE role, EVENT_ACTION_TYPE actionType)
			{
				try
				{
					int UserID = 0;
					// The user lookup uses its own short-lived DALUser. The log write uses the
					// DALLog field.
					using (DALUser _DAL = new DALUser())
					{
						UserID = _DAL.GetUserIDByUserName(userName);
					}
					if (UserID == 0)
					{
						throw new ArgumentException("User not found");
					}
					if (!_DAL.CreateLogUser(UserID, (short)role, (short)actionType))
					{
						throw new ArgumentException("Invalid Log event ID");
					}
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(string.Format("Add Log User Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
			}
			//Input:       string                 StartDate          Log User Start Date
			//             string                 EndDate            Log User End Date
			//Output:      ref ZBRFW.LOG_USER_REC[]     rec                Log User List
			//Return:      Int                  User Count
			public int GetLogUserHistory(string startDate, string endDate, ref LOG_USER_REC[] rec)
			{
				int iLogUsers = 0;
				try
				{
					iLogUsers = _DAL.GetLogUserHistory(startDate, endDate, ref rec);
				}
				catch (Exception ex)
				{
					iLogUsers = 0;
					Logger.WriteToLog(string.Format("Get Log User History Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
				return iLogUsers;
			}
			//Input:       string                 UserName           Affected User's login name
			//             string                 StartDate          Log User Start Date
			//             string                 EndDate            Log User End Date
			//Output:      ref ZBRFW.LOG_USER_REC[]     rec                Log User List
			//Return:      Int                    User Count
			public int GetLogUserHistory(string userName, string startDate, string endDate, ref LOG_USER_REC[] rec)
			{
				int iLogUsers = 0;
				try
				{
					iLogUsers = _DAL.GetLogUserHistory(userName, startDate, endDate, ref rec);
				}
				catch (Exception ex)
				{
					iLogUsers = 0;
					Logger.WriteToLog(string.Format("Get Log User History Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
					throw;
				}
				return iLogUsers;
			}

			/* IDisposable implementations */
			public void Dispose()
			{
				if (_DAL != null)
				{
					_DAL.Dispose();
					_DAL = null;
				}
				GC.SuppressFinalize(this);
			}
			/// <summary>
			/// The explicit interface member forwards to the public Dispose, so both paths release
			/// the same resources.
			/// </summary>
			void IDisposable.Dispose()
			{
				this.Dispose();
				GC.SuppressFinalize(this);
			}
		}
	}
}
