/*
 * Writes and reads three kinds of log rows: general events in tblLogEvent, printer status in
 * tblLogPrinter and user actions in tblLogUser. It builds SQL text and runs it through the
 * inherited DoCmd and DataSetFill helpers. Each create method picks a new ID one above the larger
 * of the table's current maximum and a counter kept by DALID, inserts the row, and only then
 * stores that ID back through DALID. Each history method turns two date strings into a whole-day
 * range, selects matching rows newest ID first and copies them into a new array passed by ref.
 * Failures are logged through Logger and rethrown, except in the ID-counter updates, which only
 * log.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using GallaVo.ObroRio;

namespace DRAVIREX
{
    /// <summary>
    /// Declares no fields of its own; every query goes through members reached from DRAVIREX, so an
    /// instance carries no state from one call to the next.
    /// </summary>
    internal class DALLog : DRAVIREX
    {
        /// <summary>
        /// Escape single quotes for use inside a SQL string literal
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string escapeSql( string value )
        {
            // Doubling each quote keeps the text inside a '...' literal, so it's becomes it''s.
            // Null passes through as null, and concatenating null into a command string yields an
            // empty literal ''.
            return value == null ? null : value.Replace( "'", "''" );
        }

        #region Desc
        /// <summary>
        /// Create printer log event
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="alias"></param>
        /// <param name="category"></param>
        /// <param name="actionType"></param>
        /// <param name="descr"></param>
        /// <returns></returns>
        #endregion
        public bool CreateLogEvent( int userID, string alias, short category, short actionType, string descr )
        {
            // Every failure path below rethrows, so a caller gets true or an exception and never
            // false.
            bool bRet = false;
            int ID = 0;
            try
            {
                // The insert supplies LogEventID itself, so the ID has to be worked out before the
                // command text is built.
                ID = getNextLogEventID();
                // getNextLogEventID adds one to the larger of two counts, so 0 only comes back
                // when both are -1; this guard refuses to insert such an ID.
                if ( ID == 0 )
                    throw new ArgumentException( "Invalid Log Event ID" );
                // The GetDateTime() result is concatenated without quotes, so it has to form a
                // complete SQL value on its own. The string columns go through escapeSql, while
                // numeric ones are written with ToString.
                string cmd = "Insert Into tblLogEvent (LogEventID, UserID, Alias, Category, ActionType, Descr, LogDate) Values (" + ID.ToString() + "," + userID.ToString() + ",'" + escapeSql( alias ) + "'," + category.ToString() + "," + actionType.ToString() + ",'" + escapeSql( descr ) + "'," + GetDateTime() + ")";
                // DoCmd reports the affected rows. A result of 0 means nothing was inserted and is
                // turned into an exception, so the ID counter is not advanced for a row that does
                // not exist.
                int rows = DoCmd( cmd );
                if ( rows == 0 )
                    throw new ArgumentException( "Printer Event not added [" + alias + "]" );

                // Runs only after a successful insert, so the DALID counter moves to an ID that is
                // really in use. A failure here is logged inside updateLogEventID and neither
                // removes the inserted row nor changes the return value.
                updateLogEventID( ID );
                bRet = true;
            }
            catch ( Exception ex )
            {
                ID = 0;
                // The exception is logged, then rethrown with throw; so the caller receives the
                // original exception and stack trace.
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
                throw;
            }
            return bRet;
        }

        /// <summary>
        /// update log event ID
        /// </summary>
        /// <param name="LogEventID"></param>
        private void updateLogEventID( int logEventID )
        {
            try
            {
                // The using block disposes the DALID after the update. Any exception is logged and
                // swallowed. A missed counter update does not repeat IDs, because the next ID
                // still takes the table maximum into account, and that maximum already includes
                // the new row.
                using ( DALID dal = new DALID() )
                {
                    dal.UpdateLogEventID( logEventID );
                }
            }
            catch ( Exception ex )
            {
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
            }
        }
        /// <summary>
        /// Returns the higher of the table's largest LogEventID and DALID's logevent counter, plus
        /// one. For example, a table maximum of 41 and a counter of 45 give 46, while 41 and 30
        /// give 42.
        /// </summary>
        private int getNextLogEventID()
        {
            int max = 0;
            int id = 0;
            try
            {
                    // get max num in log table
                    using (DataSet tmp = DataSetFill("Select Max(LogEventID) As m From tblLogEvent", "gnpid"))
                    {
                        // DataSetFill may return null, and then the table maximum stays 0 so that
                        // only the DALID counter decides. Reading Rows[0][0] relies on the Max
                        // aggregate always producing exactly one row.
                        if (tmp != null)
                            max = GallaVo.ObroRio.Globals.ConvertDataType<int>(tmp.Tables[0].Rows[0][0]);
                    }

                    // get num from ID table...both must less than new ID
                    id = new DALID().GetID("logevent");

                    // get higher number
                    max = Math.Max(max, id);
                    // Incrementing after the comparison makes the new ID strictly greater than
                    // both sources, as the comment above requires.
                    max++;
            }
            catch ( Exception ex )
            {
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
                // The rethrow reaches CreateLogEvent, whose own catch logs it again, so one
                // failure here leaves two log entries.
                throw;
            }
            return max;
        }

        /// <summary>
        /// Reads only the table maximum, without the DALID counter or the increment. It reports the
        /// highest ID already stored, or 0 when DataSetFill returns null.
        /// </summary>
        internal int GetLastLogEventID()
        {
            int max = 0;

            try
            {
                using (DataSet tmp = DataSetFill("Select Max(LogEventID) As m From tblLogEvent", "gnpid"))
                {
                    if (tmp != null)
                        max = GallaVo.ObroRio.Globals.ConvertDataType<int>(tmp.Tables[0].Rows[0][0]);
                }

            }
            catch ( Exception ex )
            {
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
                throw;
            }
            return max;
        }

        #region Desc
        /// <summary>
        /// Get Printer Event History Log
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="category"></param>
        /// <param name="rec"></param>
        /// <returns></returns>
        #endregion
        public int GetLogEventHistory( string startDate, string endDate, short category, ref LOG_EVENT_REC[] rec )
        {
            // nRet is both the returned row count and the length of the new array. It stays 0 when
            // no DataSet comes back, and in that case rec keeps whatever the caller passed in.
            int nRet = 0;
            string cmd = "";

            try
            {
                // Convert.ToDateTime parses with the current culture and throws FormatException on
                // unreadable text, which the catch below logs and rethrows. Only the date part is
                // used afterwards, so any time of day in the strings is ignored.
                DateTime sDate = Convert.ToDateTime( startDate );
                DateTime eDate = Convert.ToDateTime( endDate );

                // A category of 0 means no category filter. Any other value, negative ones
                // included, must match Category exactly.
                if ( category != 0 )
                {
                    cmd = "Select * From tblLogEvent Where Category = " + category.ToString();
                    // The range is widened to whole days, from 00:00:00 on the start date to
                    // 23:59:59 on the end date, both inclusive. Passing the same date twice
                    // therefore returns that entire day.
                    cmd += " And LogDate >= '" + sDate.ToString( "yyyy-MM-dd" ) + " 00:00:00'";
                    cmd += " And LogDate <= '" + eDate.ToString( "yyyy-MM-dd" ) + " 23:59:59'";
                    // Descending ID order lists the newest entries first, because each new ID is
                    // one above the existing maximum.
                    cmd += " Order By tblLogEvent.LogEventID Desc";
                }
                else
                {
                    cmd = "Select * From tblLogEvent";
                    cmd += " Where LogDate >= '" + sDate.ToString( "yyyy-MM-dd" ) + " 00:00:00'";
                    cmd += " And LogDate <= '" + eDate.ToString( "yyyy-MM-dd" ) + " 23:59:59'";
                    cmd += " Order By tblLogEvent.LogEventID Desc";
                }
                using ( DataSet dst = DataSetFill( cmd, "getprnhst" ) )
                {
                    short actType = 0;
                    short cat = 0;
                    if ( dst != null )
                    {
                        nRet = dst.Tables[0].Rows.Count;
                        // A new array replaces the caller's reference, so any earlier contents are
                        // no longer reachable through rec.
                        rec = new LOG_EVENT_REC[nRet];
                        for ( int i = 0; i < nRet; i++ )
                        {
                            // action type
                            actType = Globals.ConvertDataType<short>( dst.Tables[0].Rows[i]["ActionType"] );
                            // category
                            cat = Globals.ConvertDataType<short>( dst.Tables[0].Rows[i]["Category"] );
                            // The values read as short above are converted again, this time into
                            // the EVENT_ACTION_TYPE and EVENT_CATEGORY enums, through
                            // Globals.ConvertDataType.
                            rec[i].actionType = Globals.ConvertDataType<EVENT_ACTION_TYPE>( actType );
                            rec[i].category = Globals.ConvertDataType<EVENT_CATEGORY>( cat );
                            // description
                            rec[i].descr = dst.Tables[0].Rows[i]["Descr"].ToString();
                            // log date
                            rec[i].logDate = dst.Tables[0].Rows[i]["LogDate"].ToString();
                            // log event id
                            rec[i].logEventID = Globals.ConvertDataType<int>( dst.Tables[0].Rows[i]["LogEventID"] );
                            // user id
                            rec[i].userID = Globals.ConvertDataType<int>( dst.Tables[0].Rows[i]["UserID"] );
                            rec[i].alias = dst.Tables[0].Rows[i]["Alias"].ToString();
                            // A DALUser is created and disposed for every row, so a result of n
                            // rows makes n separate user-name lookups after the main query.
                            using ( DALUser tmp = new DALUser() )
                            {
                                rec[i].userName = tmp.GetUserNameByUserID( rec[i].userID );
                            }
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                nRet = 0;
                // rec is assigned before the loop, so a failure partway through leaves the caller
                // holding a partly filled array when the exception arrives.
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error ); 
                throw;
            }
            return nRet;
        }

        #region Desc
        /// <summary>
        /// Get Printer Event History Log by userID
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="category"></param>
        /// <param name="rec"></param>
        /// <returns></returns>
        #endregion
        public int GetLogEventHistory( int userID, string startDate, string endDate, short category, ref LOG_EVENT_REC[] rec )
        {
            int nRet = 0;
            try
            {
                // Parsed the same way as in the overload without userID; unreadable dates throw
                // and are logged and rethrown below.
                DateTime sDate = Convert.ToDateTime( startDate );
                DateTime eDate = Convert.ToDateTime( endDate );

                System.Text.StringBuilder cmd = new System.Text.StringBuilder();
                cmd.Append( "Select * From tblLogEvent" );
                // UserID is always part of the filter, so this overload only returns entries
                // recorded for that user.
                cmd.Append( " Where UserID = " + userID.ToString() );
                // Here only a positive category filters. Both 0 and negative values mean every
                // category, whereas the overload without userID matches a negative value as given.
                if ( category > 0 )
                {
                    cmd.Append( " And Category = " + category.ToString() );
                }
                
                // Same whole-day widening as the other overload: the range runs from midnight on
                // the start date to 23:59:59 on the end date.
                cmd.Append( " And LogDate >= '" + sDate.ToString( "yyyy-MM-dd" ) + " 00:00:00'" );
                cmd.Append( " And LogDate <= '" + eDate.ToString( "yyyy-MM-dd" ) + " 23:59:59'" );
                cmd.Append( " Order By tblLogEvent.LogEventID Desc" );

                using ( DataSet dst = DataSetFill( cmd.ToString(), "getprnhst" ) )
                {
                    short actType = 0;

                    if ( dst != null )
                    {
                        nRet = dst.Tables[0].Rows.Count;
                        rec = new LOG_EVENT_REC[nRet];
                        // Rows.Count is read again for the bound. It equals nRet, because nothing
                        // in the loop adds or removes rows.
                        for ( int i = 0; i < dst.Tables[0].Rows.Count; i++ )
                        {
                            actType = Globals.ConvertDataType<short>( dst.Tables[0].Rows[i]["ActionType"] );

                            rec[i].actionType = Globals.ConvertDataType<EVENT_ACTION_TYPE>( actType );
                            // Category goes through short first and then EVENT_CATEGORY, the same
                            // two steps the other overload performs with a local variable.
                            rec[i].category = Globals.ConvertDataType<EVENT_CATEGORY>( Globals.ConvertDataType<short>( dst.Tables[0].Rows[i]["Category"] ) );
                            rec[i].descr = dst.Tables[0].Rows[i]["Descr"].ToString();
                            rec[i].logDate = dst.Tables[0].Rows[i]["LogDate"].ToString();
                            rec[i].logEventID = Globals.ConvertDataType<int>( dst.Tables[0].Rows[i]["LogEventID"] );
                            rec[i].userID = Globals.ConvertDataType<int>( dst.Tables[0].Rows[i]["UserID"] );
                            rec[i].alias = dst.Tables[0].Rows[i]["Alias"].ToString();
                            // One DALUser per row again, so the lookups grow with the result size.
                            using ( DALUser tmp = new DALUser() )
                            {
                                rec[i].userName = tmp.GetUserNameByUserID( rec[i].userID );
                            }
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                nRet = 0;
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
                throw;
            }
            return nRet;
        }

        #region Desc
        /// <summary>
        /// Create Printer Status Event Log
        /// </summary>
        /// <param name="printerAlias"></param>
        /// <param name="status"></param>
        /// <param name="descr"></param>
        /// <param name="alertID"></param>
        /// <returns></returns>
        #endregion
        public int CreateLogPrinter( string printerAlias, string printerName, string status, string descr, int alertID )
        {
            // Unlike the other create methods, this returns DoCmd's affected-row count. That count
            // is never 0 on return, because 0 throws below.
            int nRet = 0;
            int id = 0;
            try
            {
                // Uses the same next-ID scheme as log events, but with the logprinter counter and
                // LogPrinterID.
                id = getNextLogPrinterID();
                if ( id == 0 )
                    throw new ArgumentException( "Invalid Log Printer ID" );

                // All four text values go through escapeSql. alertID is written as a number and
                // the timestamp comes from GetDateTime unquoted.
                string cmd = "Insert Into tblLogPrinter (LogPrinterID, PrinterAlias, PrinterName, Status, Descr, AlertID, LogDate) Values (" + id.ToString() + ",'" + escapeSql( printerAlias ) + "','" + escapeSql( printerName ) + "','" + escapeSql( status ) + "','" + escapeSql( descr ) + "'," + alertID.ToString() + "," + GetDateTime() + ")";
                nRet = DoCmd( cmd );
                if ( nRet == 0 )
                    throw new ArgumentException( "Printer Event not added [" + printerAlias + "]" );

                // The counter is advanced only once the row exists; failures in updateLogPrinterID
                // are logged there and swallowed.
                updateLogPrinterID( id );
            }
            catch ( Exception ex )
            {
                nRet = 0;
                id = 0;
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
                throw;
            }

            return nRet;
        }

        /// <summary>
        /// Update the Log id
        /// </summary>
        /// <param name="logPrinterID"></param>
        private void updateLogPrinterID( int logPrinterID )
        {
            try
            {
                // Errors from DALID are swallowed here as in updateLogEventID, so a completed
                // insert is never reported as failed because of the counter.
                using ( DALID dal = new DALID() )
                {
                    dal.UpdateLogPrinterID( logPrinterID );
                }
            }
            catch ( Exception ex )
            {
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
            }
        }

        /// <summary>
        /// get next log printer id
        /// </summary>
        /// <returns></returns>
        private int getNextLogPrinterID()
        {
            int max = 0;
            int id = 0;

            try
            {
                // get max num in log table
                using (DataSet tmp = DataSetFill("Select Max(LogPrinterID) As m From tblLogPrinter", "gnpid"))
                {
                    // When DataSetFill returns null the table maximum stays 0; for example, a
                    // logprinter counter of 7 then yields 8.
                    if (tmp != null)
                        max = GallaVo.ObroRio.Globals.ConvertDataType<int>(tmp.Tables[0].Rows[0][0]);
                }

                // get num from ID table...both must less than new ID
                id = new DALID().GetID("logprinter");

                // get higher number
                max = Math.Max(max, id);
                // Adding one after taking the larger value keeps the new LogPrinterID above both
                // the table and the counter.
                max++;
            }
            catch ( Exception ex )
            {
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
                throw;
            }

            return max;
        }

        /// <summary>
        /// Reports the highest stored LogPrinterID without consulting DALID, or 0 when no DataSet
        /// is returned.
        /// </summary>
        internal int GetLastLogPrinterID()
        {
            int max = 0;

            try
            {
                // get max num in log table
                using (DataSet tmp = DataSetFill("Select Max(LogPrinterID) As m From tblLogPrinter", "gnpid"))
                {
                    if (tmp != null)
                        max = GallaVo.ObroRio.Globals.ConvertDataType<int>(tmp.Tables[0].Rows[0][0]);
                }

            }
            catch ( Exception ex )
            {
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
                throw;
            }
            return max;
        }

        #region Desc
        /// <summary>
        /// Get printer log history
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="rec"></param>
        /// <returns></returns>
        #endregion
        public int GetLogPrinterHistory( string startDate, string endDate, ref LOG_PRINTER_REC[] rec )
        {
            int nRet = 0;

            try
            {
                // Unreadable date strings throw FormatException, which is logged and rethrown; any
                // time-of-day part is discarded by the formatting below.
                DateTime sDate = Convert.ToDateTime( startDate );
                DateTime eDate = Convert.ToDateTime( endDate );

                // Besides the whole-day range, rows whose PrinterAlias is NULL are excluded.
                // Newest LogPrinterID comes first.
                string cmd = "Select * From tblLogPrinter Where LogDate >= '" + sDate.ToString( "yyyy-MM-dd" ) + " 00:00:00' And LogDate <= '" + eDate.ToString( "yyyy-MM-dd" ) + " 23:59:59' And PrinterAlias Is Not Null Order By tblLogPrinter.LogPrinterID Desc";

                using ( DataSet dst = DataSetFill( cmd, "getprnhst" ) )
                {
                    if ( dst != null )
                    {
                        // The array length matches the returned rows. A null DataSet leaves both
                        // nRet at 0 and the caller's rec unchanged.
                        nRet = dst.Tables[0].Rows.Count;
                        rec = new LOG_PRINTER_REC[nRet];
                        for ( int i = 0; i < nRet; i++ )
                        {
                            // alert ID
                            rec[i].alertID = Globals.ConvertDataType<int>( dst.Tables[0].Rows[i]["AlertID"] );
                            // log date
                            rec[i].logDate = dst.Tables[0].Rows[i]["LogDate"].ToString();
                            // log id
                            rec[i].logPrinterID = Globals.ConvertDataType<int>( dst.Tables[0].Rows[i]["LogPrinterID"] );
                            // printer Alias
                            rec[i].printerAlias = dst.Tables[0].Rows[i]["PrinterAlias"].ToString();
                            // printer Name
                            rec[i].printerName = dst.Tables[0].Rows[i]["PrinterName"].ToString();
                            // status
                            rec[i].status = dst.Tables[0].Rows[i]["Status"].ToString();
                            // descr
                            rec[i].descr = dst.Tables[0].Rows[i]["Descr"].ToString();
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                nRet = 0;
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
                throw;
            }
            return nRet;
        }

        #region Desc
        /// <summary>
        /// Get printer log history of printer name
        /// </summary>
        /// <param name="printerName"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="rec"></param>
        /// <returns></returns>
        #endregion
        public int GetLogPrinterHistory( string printerName, string startDate, string endDate, ref LOG_PRINTER_REC[] rec )
        {
            int nRet = 0;

            try
            {
                DateTime sDate = Convert.ToDateTime( startDate );
                DateTime eDate = Convert.ToDateTime( endDate );

                // Printer name matching is plain equality on escaped text, so whether case matters
                // is up to the database collation. Rows with a NULL PrinterAlias are still
                // excluded.
                string cmd = "Select * From tblLogPrinter Where PrinterName = '" + escapeSql( printerName ) + "' And LogDate >= '" + sDate.ToString( "yyyy-MM-dd" ) + " 00:00:00' And LogDate <= '" + eDate.ToString( "yyyy-MM-dd" ) + " 23:59:59' And PrinterAlias Is Not Null Order By tblLogPrinter.LogPrinterID Desc";

                using ( DataSet dst = DataSetFill( cmd, "getprnhst" ) )
                {
                    if ( dst != null )
                    {
                        nRet = dst.Tables[0].Rows.Count;
                        // The caller's array reference is replaced even when zero rows match,
                        // leaving it as an empty array rather than null.
                        rec = new LOG_PRINTER_REC[nRet];
                        for ( int i = 0; i < nRet; i++ )
                        {
                            rec[i].alertID = Globals.ConvertDataType<int>( dst.Tables[0].Rows[i]["AlertID"] );
                            rec[i].logDate = dst.Tables[0].Rows[i]["LogDate"].ToString();
                            rec[i].logPrinterID = Globals.ConvertDataType<int>( dst.Tables[0].Rows[i]["LogPrinterID"] );
                            rec[i].printerAlias = dst.Tables[0].Rows[i]["PrinterAlias"].ToString();
                            rec[i].printerName = dst.Tables[0].Rows[i]["PrinterName"].ToString();
                            rec[i].status = dst.Tables[0].Rows[i]["Status"].ToString();
                            rec[i].descr = dst.Tables[0].Rows[i]["Descr"].ToString();
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                nRet = 0;
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
                // rec may already point at the new, partly filled array when this rethrow happens.
                throw;
            }
            return nRet;
        }

        #region Desc
        /// <summary>
        /// Create Log User event
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="role"></param>
        /// <param name="actionType"></param>
        /// <returns></returns>
        #endregion
        public bool CreateLogUser( int userID, short role, short actionType )
        {
            // As in CreateLogEvent, the method returns true or throws; false is never returned.
            bool bRet = false;
            int id = 0;

            try
            {
                // Same next-ID scheme, with the loguser counter and LogUserID.
                id = getNextLogUserID();
                if ( id == 0 )
                    throw new ArgumentException( "Invalid Log User ID" );
                // All values here are numbers or the GetDateTime expression, so none of them
                // passes through escapeSql.
                string cmd = "Insert Into tblLogUser(LogUserID, UserID, Role, ActionType, LogDate) Values (" + id.ToString() + "," + userID.ToString() + "," + role.ToString() + "," + actionType.ToString() + "," + GetDateTime() + ")"; 
                int rows = DoCmd( cmd );
                // A zero row count becomes an exception before the counter update, so no ID is
                // recorded for a row that was not written.
                if ( rows == 0 )
                    throw new ArgumentException( "User login Event not added" );
                // The counter moves only after the insert succeeded; updateLogUserID swallows its
                // own errors.
                updateLogUserID( id );
                bRet = true;
            }
            catch ( Exception ex )
            {
                id = 0;
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
                throw;
            }

            return bRet;
        }
        /// <summary>
        /// Update Log ID
        /// </summary>
        /// <param name="logUserID"></param>
        private void updateLogUserID( int logUserID )
        {
            try
            {
                // DALID is disposed after the update; exceptions are logged and not passed on.
                using ( DALID dal = new DALID() )
                {
                    dal.UpdateLogUserID( logUserID );
                }
            }
            catch ( Exception ex )
            {
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
            }
        }

        /// <summary>
        /// get next log user id
        /// </summary>
        /// <returns></returns>
        private int getNextLogUserID()
        {
            int max = 0;
            int id = 0;

            try
            {
                    using (DataSet tmp = DataSetFill("Select Max(LogUserID) As m From tblLogUser", "gnpid"))
                    {
                        // With a table maximum of 12 and a loguser counter of 10, the result below
                        // is 13.
                        if (tmp != null)
                            max = GallaVo.ObroRio.Globals.ConvertDataType<int>(tmp.Tables[0].Rows[0][0]);
                    }

                    id = new DALID().GetID("loguser");

                    // get higher number
                    max = Math.Max(max, id);
                    // The increment keeps the new LogUserID above both sources.
                    max++;
            }
            catch ( Exception ex )
            {
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
                throw;
            }
            return max;
        }

        /// <summary>
        /// Returns the largest stored LogUserID, or 0 when DataSetFill returns null; the DALID
        /// counter is not read.
        /// </summary>
        internal int GetLastLogUserID()
        {
            int max = 0;

            try
            {
                using (DataSet tmp = DataSetFill("Select Max(LogUserID) As m From tblLogUser", "gnpid"))
                {
                    if (tmp != null)
                        max = GallaVo.ObroRio.Globals.ConvertDataType<int>(tmp.Tables[0].Rows[0][0]);
                }
            }
            catch ( Exception ex )
            {
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
                throw;
            }
            return max;
        }

        #region Desc
        /// <summary>
        /// GetLogUserHistory
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="rec"></param>
        /// <returns></returns>
        #endregion
        public int GetLogUserHistory( string startDate, string endDate, ref LOG_USER_REC[] rec )
        {
            int nRet = 0;

            try
            {
                // Only the calendar date of each string matters; a bad string throws and is logged
                // and rethrown.
                DateTime sDate = Convert.ToDateTime( startDate );
                DateTime eDate = Convert.ToDateTime( endDate );

                string cmd = "Select tblUser.UserID, tblUser.UserName, tblLogUser.LogUserID, tblLogUser.Role, tblLogUser.ActionType, tblLogUser.LogDate";
                // The inner join keeps only log rows whose UserID exists in tblUser. Entries for
                // users missing from tblUser do not appear.
                cmd += " From tblLogUser Inner Join tblUser On tblLogUser.UserID = tblUser.UserID";
                // Both date bounds apply to tblLogUser.LogDate, widened to cover whole days.
                cmd += " Where tblLogUser.LogDate >= '" + sDate.ToString( "yyyy-MM-dd" ) + " 00:00:00'";
                cmd += " And tblLogUser.LogDate <= '" + eDate.ToString( "yyyy-MM-dd" ) + " 23:59:59'";
                cmd += " Order By tblLogUser.LogUserID Desc";

                using ( DataSet dst = DataSetFill( cmd, "getLoginhst" ) )
                {
                    if ( dst != null )
                    {
                        nRet = dst.Tables[0].Rows.Count;
                        // The array is sized to the joined result, not to the number of rows in
                        // tblLogUser.
                        rec = new LOG_USER_REC[nRet];
                        short actType = 0;
                        short role = 0;
                        for ( int i = 0; i < nRet; i++ )
                        {
                            actType = Globals.ConvertDataType<short>( dst.Tables[0].Rows[i]["ActionType"] );
                            role = Globals.ConvertDataType<short>( dst.Tables[0].Rows[i]["Role"] );
                            rec[i].actionType = Globals.ConvertDataType<EVENT_ACTION_TYPE>( actType );
                            rec[i].logDate = dst.Tables[0].Rows[i]["LogDate"].ToString();
                            // Role is read as a short and then converted to the ROLE enum, the
                            // same two steps used for the action type.
                            rec[i].role = Globals.ConvertDataType<ROLE>( role );
                            rec[i].userID = Globals.ConvertDataType<int>( dst.Tables[0].Rows[i]["UserID"] );
                            // UserName comes straight from the join, so unlike the event history
                            // no per-row DALUser lookup is needed.
                            rec[i].userName = dst.Tables[0].Rows[i]["UserName"].ToString();
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                nRet = 0;
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
                throw;
            }

            return nRet;
        }

        #region Desc
        /// <summary>
        /// Get log user history by user name
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="rec"></param>
        /// <returns></returns>
        #endregion
        public int GetLogUserHistory( string userName, string startDate, string endDate, ref LOG_USER_REC[] rec )
        {
            int nRet = 0;

            try
            {
                DateTime sDate = Convert.ToDateTime( startDate );
                DateTime eDate = Convert.ToDateTime( endDate );

                string cmd = "Select tblUser.UserID, tblUser.UserName, tblLogUser.Role, tblLogUser.ActionType, tblLogUser.LogDate";
                cmd += " From tblLogUser Inner Join tblUser On tblLogUser.UserID = tblUser.UserID";
                // The user name is escaped and compared for equality. Every tblUser row with that
                // name contributes its log entries, and case sensitivity follows the database
                // collation.
                cmd += " Where tblUser.UserName = '" + escapeSql( userName ) + "'";
                cmd += " And tblLogUser.LogDate >= '" + sDate.ToString( "yyyy-MM-dd" ) + " 00:00:00'";
                cmd += " And tblLogUser.LogDate <= '" + eDate.ToString( "yyyy-MM-dd" ) + " 23:59:59'";
                cmd += " Order By tblLogUser.LogUserID Desc";

                using ( DataSet dst = DataSetFill( cmd, "getLoginhst" ) )
                {
                    if ( dst != null )
                    {
                        nRet = dst.Tables[0].Rows.Count;
                        // A new array replaces the caller's reference, even when no rows match.
                        rec = new LOG_USER_REC[nRet];
                        short actType = 0;
                        short role = 0;
                        for ( int i = 0; i < nRet; i++ )
                        {
                            actType = Globals.ConvertDataType<short>( dst.Tables[0].Rows[i]["ActionType"] );
                            role = Globals.ConvertDataType<short>( dst.Tables[0].Rows[i]["Role"] );
                            rec[i].actionType = Globals.ConvertDataType<EVENT_ACTION_TYPE>( actType );
                            rec[i].logDate = dst.Tables[0].Rows[i]["LogDate"].ToString();
                            // ROLE and EVENT_ACTION_TYPE values are produced the same way as in
                            // the other overload.
                            rec[i].role = Globals.ConvertDataType<ROLE>( role );
                            rec[i].userID = Globals.ConvertDataType<int>( dst.Tables[0].Rows[i]["UserID"] );
                            rec[i].userName = dst.Tables[0].Rows[i]["UserName"].ToString();
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                nRet = 0;
                Logger.WriteToLog( ex.ToString(), Logger.LogLevel.Error );
                // rec may already hold a partly filled array when this rethrow reaches the caller.
                throw;
            }
            return nRet;
        }
    }
}
