/*
 * Reads and writes printer data: tblPrinter, plus tblPrinterMedia and tblPrinterNet rows keyed by
 * PrinterID, plus tblPrinterGroup. Every statement is built as SQL text by concatenation, with
 * strings passed through escapeSql. Writes go through DoCmd, whose result the code treats as the
 * count of affected rows. Reads go through DataSetFill, and a non-null result is read from its
 * first table. Printers and groups are deleted softly by stamping DeleteDate, and most reads
 * filter on DeleteDate Is Null. New IDs come from the current maximum plus one. The media and
 * network update methods need rows created earlier by createPrinterMedia and createPrinterNet.
 * Failures are logged and rethrown, except in IsDriver, which logs and returns false.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Management;
using System.Globalization;

using GallaVo.ObroRio;


namespace DRAVIREX
{
    #region DALPrinter Class


    /// <summary>
    /// Holds no fields, so each call works only from its arguments and the database. The SQL date
    /// value used for CreateDate, UpdtDate, DeleteDate, JobDate and StatusDate always comes from
    /// GetDateTime and is placed in the statement without quotes.
    /// </summary>
    class DALPrinter : DRAVIREX
    {
        #region Methods

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' SQL literal: "Lab's" becomes
        /// "Lab''s". A null stays null. When callers concatenate that null between quotes, C# turns
        /// it into an empty string, so the column gets ''.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        } // escapeSql

        /// <summary>
        /// Prepares a value for a single-quoted WQL literal, as used by IsDriver. Backslashes are
        /// doubled before quotes are escaped. In the other order, the backslash added in front of
        /// each quote would itself be doubled. Example: P'1\x becomes P\'1\\x.
        /// </summary>
        private static string escapeWql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");
        } // escapeWql

        /// <summary>
        /// Inserts one tblPrinter row under a newly allocated ID and returns that ID. The int flags
        /// alertEnabled, mag, contact and contactless are stored exactly as given. fillPrinterRec
        /// later reads them back as booleans, and reads magType as a MAG_ENCODING_TYPE value.
        /// </summary>
        internal int createPrinter(string printerAlias, string printerName, string printerModel, int groupID, int alertContactID,
            int alertEnabled, string serialNumber, int mag, int magType, int contact, int contactless, int cardsPrinted, int cardsLaminated, int ram)
        {

            int retVal = 0;

            try
            {
                // The ID is allocated before the insert because PrinterID is written explicitly in
                // the column list. A result of 0 aborts the call before any row is written.
                retVal = this.getNextPrinterID();
                if (retVal == 0)
                {
                    throw new ArgumentException("Invalid Printer ID");
                }

                // The column list and the value list are positional, so any column added to or
                // moved in one list must be added to or moved in the other at the same place.
                int numRows =
                    DoCmd("Insert Into tblPrinter (PrinterID, PrinterAlias, PrinterName, Model, GroupID, AlertContactID," +
                    "AlertEnabled,SerialNumber, Mag, MagType, Contact, Contactless, CardsPrinted, CardsLaminated, RAM, CreateDate) Values (" +
                    retVal + ",'" + escapeSql(printerAlias) + "','" + escapeSql(printerName) + "','" + escapeSql(printerModel) + "'," + groupID + "," + alertContactID + "," +
                    alertEnabled + ",'" + escapeSql(serialNumber) + "'," + mag + "," + magType + "," + contact + "," + contactless + "," +
                    cardsPrinted + "," + cardsLaminated + "," + ram + "," + GetDateTime() + ")");

                // A zero count means no row was inserted. It becomes an exception, so a caller
                // never gets back an ID that has no row behind it.
                if (numRows == 0)
                {
                    throw new ArgumentException(string.Format("Printer {0} not added", printerAlias));
                }
            }
            catch (Exception e)
            {
                retVal = 0;
                // Failures are logged with the full exception text. They are then rethrown with
                // throw;, which keeps the original stack trace. The earlier assignment of 0
                // therefore never reaches a caller.
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // createPrinter

        /// <summary>
        /// Ribbon-only media insert. Only PrinterID, the three ribbon columns and UpdtDate are
        /// named, so the film and laminate columns get whatever the table gives unnamed columns.
        /// Returns DoCmd's row count (1 on success), not an ID, and throws when it is 0.
        /// </summary>
        internal int createPrinterMedia(int printerID, string ribDescr, int ribInitial, int ribRemaining)
        {

            int retVal = 0;

            try
            {
                retVal =
                    DoCmd("Insert Into tblPrinterMedia (PrinterID, RibbonDescr, RibbonPanelsInitial, RibbonPanelsRemaining, " +
                    "UpdtDate) Values (" + printerID + ",'" + escapeSql(ribDescr) + "'," + ribInitial + "," + ribRemaining + "," + GetDateTime() + ")");

                if (retVal == 0)
                {
                    throw new ArgumentException(string.Format("PrinterID {0} not added", printerID));
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // createPrinterMedia

        /// <summary>
        /// Adds the film columns to the ribbon insert. The temperatures are formatted with
        /// InvariantCulture so that 1.5 is written as 1.5. Under a culture with a comma decimal
        /// separator it would become 1,5, which the VALUES list would read as two values, shifting
        /// every column after it.
        /// </summary>
        internal int createPrinterMedia(int printerID, string ribDescr, int ribInitial, int ribRemaining, string filmDescr,
            int filmInitial, int filmRemaining, double filmTopTemp, double filmBotTemp)
        {

            int retVal = 0;

            try
            {
                retVal =
                    DoCmd("Insert Into tblPrinterMedia (PrinterID, RibbonDescr, RibbonPanelsInitial, RibbonPanelsRemaining, " +
                    "FilmDescr, FilmPanelsInitial, FilmPanelsRemaining,FilmTopTemp, FilmBottomTemp, UpdtDate) Values (" +
                    printerID + ",'" + escapeSql(ribDescr) + "'," + ribInitial + "," + ribRemaining + ",'" + escapeSql(filmDescr) + "'," + filmInitial + "," + 
                    filmRemaining + "," + filmTopTemp.ToString(CultureInfo.InvariantCulture) + "," + filmBotTemp.ToString(CultureInfo.InvariantCulture) + "," + GetDateTime() + ")");

                if (retVal == 0)
                {
                    throw new ArgumentException(string.Format("PrinterID {0} not added", printerID));
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // createPrinterMedia

        /// <summary>
        /// Full media insert covering ribbon, film, laminate top and laminate bottom. It follows
        /// the same rules as the shorter overloads: positional values, invariant-culture
        /// temperatures, and an exception when no row is written.
        /// </summary>
        internal int createPrinterMedia(int printerID, string ribDescr, int ribInitial, int ribRemaining, string filmDescr,
            int filmInitial, int filmRemaining, double filmTopTemp, double filmBotTemp, string lamTopDescr, int lamTopInitial,
            int lamTopRemaining, string lamBotDescr, int lamBotInitial, int lamBotRemaining)
        {

            int retVal = 0;

            try
            {
                retVal =
                    DoCmd("Insert Into tblPrinterMedia (PrinterID, RibbonDescr, RibbonPanelsInitial, RibbonPanelsRemaining, " +
                    "FilmDescr, FilmPanelsInitial, FilmPanelsRemaining,FilmTopTemp, FilmBottomTemp, LamTopDescr, LamTopPanelsInitial, " +
                    "LamTopPanelsRemaining, LamBotDescr, LamBotPanelsInitial, LamBotPanelsRemaining, UpdtDate) Values (" +
                    printerID + ",'" + escapeSql(ribDescr) + "'," + ribInitial + "," + ribRemaining + ",'" + escapeSql(filmDescr) + "'," + filmInitial + "," +
                        filmRemaining + "," + filmTopTemp.ToString(CultureInfo.InvariantCulture) + "," + filmBotTemp.ToString(CultureInfo.InvariantCulture) + ",'" + escapeSql(lamTopDescr) + "'," + lamTopInitial + "," + lamTopRemaining + ",'" +
                        escapeSql(lamBotDescr) + "'," + lamBotInitial + "," + lamBotRemaining + "," + GetDateTime() + ")");

                if (retVal == 0)
                {
                    throw new ArgumentException(string.Format("Printer {0} not added", printerID));
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // createPrinterMedia

        /// <summary>
        /// Inserts the tblPrinterNet row that UpdatePrinterNetParams and GetPrinterNetworkRec later
        /// work on. Address, gateway, mask and MAC are stored as quoted text. dhcp is stored as the
        /// int given, and fillPrinterNetworkRec reads it back as a bool.
        /// </summary>
        internal int createPrinterNet(int printerID, string ipAddr, string gateway, string submask, string macAddr, int dhcp)
        {

            int retVal = 0;

            try
            {
                retVal =
                    DoCmd("Insert Into tblPrinterNet (PrinterID, IPAddr, Gateway, Submask, MACAddr, DHCPEnabled, UpdtDate) Values (" +
                    printerID + ",'" + escapeSql(ipAddr) + "','" + escapeSql(gateway) + "','" + escapeSql(submask) + "','" + escapeSql(macAddr) + "'," + dhcp + "," + GetDateTime() + ")");

                if (retVal == 0)
                {
                    throw new ArgumentException(string.Format("PrinterID {0} not added", printerID));
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // createPrinterNet

        /// <summary>
        /// Picks the next PrinterID from two sources, the table maximum and DALID's "printer"
        /// value, then adds one. The method only reads: nothing here writes the chosen ID back
        /// anywhere, so the row inserted by createPrinter is what raises the table maximum for the
        /// next call.
        /// </summary>
        private int getNextPrinterID()
        {

            int printerMaxId = 0;

            try
            {
                // Max runs over all rows, soft-deleted ones included, because there is no
                // DeleteDate filter. The ID of a deleted printer is therefore never handed out
                // again.
                using (DataSet ds = DataSetFill("Select Max(PrinterID) As m From tblPrinter", "gnpid"))
                {
                    if (null != ds)
                    {
                        printerMaxId = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
                    }
                }

                int NextID = new DALID().GetID("printer");

                // Whichever source is higher wins, so the result is above both. Example: table max
                // 7 and GetID 10 give 11; table max 12 and GetID 10 give 13.
                printerMaxId = Math.Max(printerMaxId, NextID);

                printerMaxId++;		// next available
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return printerMaxId;

        } // getNextPrinterID

        /// <summary>
        /// Runs the same Max query as getNextPrinterID, but without the DALID value and without
        /// adding one. Right after createPrinter, with no other insert in between, it returns the
        /// ID just created, since that ID is above every earlier one.
        /// </summary>
        internal int GetLastPrinterID()
        {

            int lastID = 0;

            try
            {
                using (DataSet ds = DataSetFill("Select Max(PrinterID) As m From tblPrinter", "gnpid"))
                {
                    if (null != ds)
                    {
                        lastID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return lastID;

        } // GetLastPrinterID

        /// <summary>
        /// Soft delete: the row stays, QueueID is reset to 0 and DeleteDate is stamped. Every query
        /// filtering on DeleteDate Is Null then skips the printer. Calling it again on a deleted
        /// printer still matches the row and moves DeleteDate forward. An unknown ID matches
        /// nothing and throws.
        /// </summary>
        public void DeletePrinter(int printerID)
        {

            try
            {

                int numRows =
                    DoCmd("Update tblPrinter Set QueueID = 0, DeleteDate = " + GetDateTime() + " Where PrinterID = " + printerID);

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer not deleted");
                }

            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // DeletePrinter

        /// <summary>
        /// Reports whether a printer moved between "no error" and "some error" compared with its
        /// latest log entry. Both sides are compared as strings against "0". Example: last "0" and
        /// errorValue 5 give true; last "3" and errorValue 0 give true; last "3" and errorValue 5
        /// give false.
        /// </summary>
        public bool CheckForStatusChange(string printerAlias, int errorValue)
        {

            bool retVal = false;

            try
            {
                string lastError, pStatus;

                // get last error value from logs for printer
                string sqlStr1 = "Select Status From tblLogPrinter " +
                    "Where PrinterAlias = '" + escapeSql(printerAlias) + "' " +
                    "Order By tblLogPrinter.LogPrinterID Desc";


                // Only row 0 is read, which is the entry with the highest LogPrinterID for this
                // alias because of the descending order. A non-null result is taken to hold at
                // least one row.
                using (DataSet lastErrorVal = DataSetFill(sqlStr1, "clp"))
                {
                    if (null != lastErrorVal)
                    {
                        pStatus = lastErrorVal.Tables[0].Rows[0][0].ToString();
                    }
                    else
                    {
                        // With no DataSet the previous state counts as no error. A printer with no
                        // log entries therefore reports a change on its first non-zero errorValue,
                        // and no change while it stays at 0.
                        pStatus = "0";
                    }


                    // get new value
                    lastError = errorValue.ToString();


                    // Two non-zero values never count as a change, even when they differ, and
                    // neither do two zeros. The result stays false.
                    if (pStatus == "0" && lastError != "0")	// printer had no error before, now has one
                    {
                        retVal = true;
                    }
                    else if (pStatus != "0" && lastError == "0")	// printer had an error prior, now does not
                    {
                        retVal = true;
                    }

                }


            }
            catch (Exception e)
            {
                retVal = false;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // CheckForStatusChange

        /// <summary>
        /// Returns the alias of the live printer with the earliest StatusDate, or "" when
        /// DataSetFill returns null. SetStatusDate stamps the current date, so calling it after
        /// each poll moves that printer to the end of this order and lets the calls rotate through
        /// the printers.
        /// </summary>
        public string GetNextPrinterForStatus()
        {

            string prnName = "";

            try
            {

                string sqlStr1 = "Select PrinterAlias From tblPrinter Where DeleteDate Is Null Order By tblPrinter.StatusDate";


                using (DataSet lastErrorVal = DataSetFill(sqlStr1, "getnxtprn"))
                {
                    if (null != lastErrorVal)
                    {
                        prnName = lastErrorVal.Tables[0].Rows[0]["PrinterAlias"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog("DALPrinter:GetNextPrinterForStatus - Exception: " + e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return prnName;

        }// GetNextPrinterForStatus

        /// <summary>
        /// Fills alert contact details from the newest tblPrinter row, by CreateDate, whose
        /// AlertContact equals the argument. There is no DeleteDate filter, so deleted printers can
        /// supply the values.
        /// </summary>
        public void GetPrinterAlertRec(string alertContact, ref PRINTER_ALERT_REC rec)
        {

            try
            {
                // Only alertContact is cleared before the lookup. When nothing is found, the email
                // and phone fields keep whatever rec already held, so callers should test
                // alertContact for "" to detect a miss.
                rec.alertContact = "";

                string sqlStr1 = "Select AlertContact, AlertEmail, AlertPhone, AlertMobilePhone From tblPrinter " +
                    "Where AlertContact = '" + escapeSql(alertContact) + "' Order By tblPrinter.CreateDate Desc";

                using (DataSet printer = DataSetFill(sqlStr1, "getprnalertrec"))
                {
                    if (null != printer)
                    {
                        rec.alertContact = printer.Tables[0].Rows[0]["AlertContact"].ToString();
                        rec.alertEmail = printer.Tables[0].Rows[0]["AlertEmail"].ToString();
                        rec.alertMobilePhone = printer.Tables[0].Rows[0]["AlertMobilePhone"].ToString();
                        rec.alertPhone = printer.Tables[0].Rows[0]["AlertPhone"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
        } // GetPrinterAlertRec

        /// <summary>
        /// Counts printers whose DeleteDate is null. The catch rethrows without logging, unlike the
        /// other methods here, so failures from this method reach the log only if a caller writes
        /// them.
        /// </summary>
        public int GetPrinterCount()
        {

            int cnt = 0;

            try
            {
                string sqlStr1 = "Select Count(*) As cnt From tblPrinter Where DeleteDate Is Null";

                using (DataSet printer = DataSetFill(sqlStr1, "getprncount"))
                {
                    if (null != printer && null != printer.Tables[0].Rows[0]["cnt"])
                    {
                        // The count is read through ToString and then Convert.ToInt32, so it works
                        // whatever numeric type the provider returns for Count(*).
                        cnt = Convert.ToInt32(printer.Tables[0].Rows[0]["cnt"].ToString());
                    }
                }
            }
            catch
            {
                cnt = 0;
                throw;
            }

            return cnt;

        } // GetPrinterCount

        /// <summary>
        /// Loads one printer by ID into rec. There is no DeleteDate filter, so a deleted printer is
        /// returned too, with a non-empty deleteDate.
        /// </summary>
        public void GetPrinterRec(int printerID, ref PRINTER_REC rec)
        {

            try
            {
                // printerID is cleared first and acts as the not-found marker. If DataSetFill
                // returns null, no other field changes and the caller sees 0. On a hit,
                // fillPrinterRec overwrites it from the row.
                rec.printerID = 0;

                string sqlStr1 = "Select * From tblPrinter Where PrinterID = " + printerID;

                using (DataSet printer = DataSetFill(sqlStr1, "getprnrec"))
                {
                    if (null != printer)
                    {
                        this.fillPrinterRec(printer, 0, ref rec);
                    }

                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
        } // GetPrinterRec

        /// <summary>
        /// Copies one row of ds, chosen by rowIndex, into rec. GetPrinterRec uses it with row 0 and
        /// PrinterList with each row in turn. Each call also runs two more lookups, the group name
        /// and the queue name, so filling N printers costs 2N extra queries. An exception from
        /// either lookup propagates out of this method.
        /// </summary>
        private void fillPrinterRec(DataSet ds, int rowIndex, ref PRINTER_REC rec)
        {


            rec.queueID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["QueueID"]);
            rec.printerAlias = ds.Tables[0].Rows[rowIndex]["PrinterAlias"].ToString();
            rec.printerName = ds.Tables[0].Rows[rowIndex]["PrinterName"].ToString();
            rec.model = ds.Tables[0].Rows[rowIndex]["Model"].ToString();
            rec.groupID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["GroupID"]);
            // The group name is derived from groupID through PrinterGroupGetName. A group that is
            // missing or soft-deleted gives "Not Assigned", provided DataSetFill returns null for
            // it.
            rec.printerGroup = PrinterGroupGetName(rec.groupID);
            rec.serialNumber = ds.Tables[0].Rows[rowIndex]["SerialNumber"].ToString();
            rec.mag = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[rowIndex]["Mag"]);
            // magType is set only when mag is true. Otherwise rec keeps whatever magType it
            // already had, which is null for a fresh array element. Enum.GetName returns null for
            // a number that is not a defined MAG_ENCODING_TYPE member.
            if (rec.mag)
            {
                rec.magType = Enum.GetName(typeof(MAG_ENCODING_TYPE), Globals.ConvertDataType<MAG_ENCODING_TYPE>(ds.Tables[0].Rows[rowIndex]["MagType"]));
            }
            rec.contact = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[rowIndex]["Contact"]);
            rec.contactless = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[rowIndex]["Contactless"]);
            // jobsPending, jobsActive and alarmValue are read as Int16, matching the Int16
            // parameters UpdatePrinterStatus writes them from. jobsComplete, jobsTotal and
            // errorValue are read as int.
            rec.jobsPending = Globals.ConvertDataType<Int16>(ds.Tables[0].Rows[rowIndex]["JobsPending"]);
            rec.jobsActive = Globals.ConvertDataType<Int16>(ds.Tables[0].Rows[rowIndex]["JobsActive"]);
            rec.jobsComplete = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["JobsComplete"]);
            rec.jobsTotal = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["JobsTotal"]);
            rec.alarmValue = Globals.ConvertDataType<Int16>(ds.Tables[0].Rows[rowIndex]["AlarmValue"]);
            rec.errorValue = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["ErrorValue"]);
            rec.status = Globals.ConvertDataType<string>(ds.Tables[0].Rows[rowIndex]["Status"]);
            rec.alertEnabled = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[rowIndex]["AlertEnabled"]);
            // A null Nullable<DateTime> gives "" from ToString, so an unset date becomes an empty
            // string rather than an exception. Set dates are formatted with the current culture.
            rec.createDate = Globals.ConvertDataType<Nullable<DateTime>>(ds.Tables[0].Rows[rowIndex]["CreateDate"]).ToString();
            rec.updtDate = Globals.ConvertDataType<Nullable<DateTime>>(ds.Tables[0].Rows[rowIndex]["UpdtDate"]).ToString();
            rec.deleteDate = Globals.ConvertDataType<Nullable<DateTime>>(ds.Tables[0].Rows[rowIndex]["DeleteDate"]).ToString();
            rec.statusDate = Globals.ConvertDataType<Nullable<DateTime>>(ds.Tables[0].Rows[rowIndex]["StatusDate"]).ToString();
            rec.printerID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["PrinterID"]);
            rec.alertContactID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["AlertContactID"]);
            rec.online = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[rowIndex]["Online"]);
            rec.laminatorStatus = ds.Tables[0].Rows[rowIndex]["LaminatorStatus"].ToString();
            rec.cardsLaminated = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["CardsLaminated"]);
            rec.cardsPrinted = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["CardsPrinted"]);
            rec.firmwareVersion = Globals.ConvertDataType<string>(ds.Tables[0].Rows[rowIndex]["FirmwareVersion"]);
            rec.hcbVersion = Globals.ConvertDataType<string>(ds.Tables[0].Rows[rowIndex]["HCBVersion"]);
            rec.mabVersion = Globals.ConvertDataType<string>(ds.Tables[0].Rows[rowIndex]["MABVersion"]);
            rec.laminatorVersion = Globals.ConvertDataType<string>(ds.Tables[0].Rows[rowIndex]["LaminatorVersion"]);
            rec.laminatorMABVersion = Globals.ConvertDataType<string>(ds.Tables[0].Rows[rowIndex]["LaminatorMABVersion"]);
            // LaminatorStatus is read a second time here, through ConvertDataType<string>. This
            // later value is the one rec keeps.
            rec.laminatorStatus = Globals.ConvertDataType<string>(ds.Tables[0].Rows[rowIndex]["LaminatorStatus"]);
            rec.ram = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["RAM"]);

            // A DALQueue is created and disposed for each row, only to turn queueID into a name. A
            // printer detached by DeletePrinter has queueID 0.
            using (DALQueue dQueue = new DALQueue())
            {
                rec.queueName = dQueue.GetQueueName(rec.queueID);
            }

        } // fillPrinterRec

        /// <summary>
        /// Loads the media row for one printer. As in GetPrinterRec, printerID is cleared first, so
        /// 0 after the call means no DataSet came back.
        /// </summary>
        public void GetPrinterMediaRec(int printerID, ref PRINTER_MEDIA_REC rec)
        {

            try
            {
                rec.printerID = 0;

                string sqlStr1 = "Select * From tblPrinterMedia Where PrinterID = " + printerID;

                using (DataSet media = DataSetFill(sqlStr1, "getprnmedrec"))
                {
                    if (null != media)
                    {
                        this.fillPrinterMediaRec(media, 0, ref rec);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
        } // GetPrinterMediaRec

        /// <summary>
        /// Copies the ribbon, film and laminate columns of one tblPrinterMedia row into rec. The
        /// film temperatures come back as double, and UpdtDate becomes "" when it is null.
        /// </summary>
        private void fillPrinterMediaRec(DataSet ds, int rowIndex, ref PRINTER_MEDIA_REC rec)
        {

            rec.printerID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["PrinterID"]);
            rec.ribbonDescr = ds.Tables[0].Rows[rowIndex]["RibbonDescr"].ToString();
            rec.ribbonPanelsInitial = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["RibbonPanelsInitial"]);
            rec.ribbonPanelsRemaining = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["RibbonPanelsRemaining"]);
            rec.filmDescr = ds.Tables[0].Rows[rowIndex]["FilmDescr"].ToString();
            rec.filmPanelsInitial = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["FilmPanelsInitial"]);
            rec.filmPanelsRemaining = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["FilmPanelsRemaining"]);
            rec.filmTopTemp = Globals.ConvertDataType<double>(ds.Tables[0].Rows[rowIndex]["FilmTopTemp"]);
            rec.filmBottomTemp = Globals.ConvertDataType<double>(ds.Tables[0].Rows[rowIndex]["FilmBottomTemp"]);
            rec.lamTopDescr = ds.Tables[0].Rows[rowIndex]["LamTopDescr"].ToString();
            rec.lamTopPanelsInitial = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["LamTopPanelsInitial"]);
            rec.lamTopPanelsRemaining = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["LamTopPanelsRemaining"]);
            rec.lamBotDescr = ds.Tables[0].Rows[rowIndex]["LamBotDescr"].ToString();
            rec.lamBotPanelsInitial = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["LamBotPanelsInitial"]);
            rec.lamBotPanelsRemaining = Globals.ConvertDataType<int>(ds.Tables[0].Rows[rowIndex]["LamBotPanelsRemaining"]);
            rec.updtDate = Globals.ConvertDataType<Nullable<DateTime>>(ds.Tables[0].Rows[rowIndex]["UpdtDate"]).ToString();
        } // fillPrinterMediaRec

        /// <summary>
        /// Loads the network row for one printer. printerID is cleared first and is filled again
        /// only when a DataSet is returned.
        /// </summary>
        public void GetPrinterNetworkRec(int printerID, ref PRINTER_NETWORK_REC rec)
        {

            try
            {
                rec.printerID = 0;

                string sqlStr1 = "Select * From tblPrinterNet Where PrinterID = " + printerID;

                using (DataSet net = DataSetFill(sqlStr1, "getprnnetrec"))
                {
                    if (null != net)
                    {
                        this.fillPrinterNetworkRec(net, ref rec);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
        } // GetPrinterNetworkRec

        /// <summary>
        /// Always reads row 0, so only one tblPrinterNet row per printer is ever used.
        /// createPrinterNet is what adds that row.
        /// </summary>
        private void fillPrinterNetworkRec(DataSet ds, ref PRINTER_NETWORK_REC rec)
        {

            rec.printerID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["PrinterID"]);
            rec.ipAddress = ds.Tables[0].Rows[0]["IPAddr"].ToString();
            rec.gateway = ds.Tables[0].Rows[0]["Gateway"].ToString();
            rec.submask = ds.Tables[0].Rows[0]["Submask"].ToString();
            rec.macAddress = ds.Tables[0].Rows[0]["MACAddr"].ToString();
            rec.dhcpEnabled = Globals.ConvertDataType<bool>(ds.Tables[0].Rows[0]["DHCPEnabled"]);
            rec.updtDate = Globals.ConvertDataType<Nullable<DateTime>>(ds.Tables[0].Rows[0]["UpdtDate"]).ToString();
        } // fillPrinterNetworkRec

        /// <summary>
        /// Resolves a printer ID from a single string. An IP address string or a Windows printer
        /// device ID is matched against PrinterAlias. Anything else is matched against PrinterName.
        /// Returns 0 when DataSetFill returns null.
        /// </summary>
        public int GetPrinterID(string arg, bool useDeleteDate = true)
        {

            int printerID = 0;

            try
            {
                StringBuilder sql = new StringBuilder();

                // || short-circuits, so the WMI lookup in IsDriver runs only when the argument is
                // not an IP address string. IsDriver returns false rather than throwing when WMI
                // fails, which sends the lookup to PrinterName.
                if (Globals.IsIPAddr(arg) || IsDriver(arg))
                {
                    sql.Append("Select PrinterID From tblPrinter");
                    sql.Append(string.Format(" Where PrinterAlias = '{0}'", escapeSql(arg)));
                    // With useDeleteDate false, deleted rows are searched too. If several rows
                    // match, row 0 of the result is taken, and the query gives no order to choose
                    // among them.
                    if (useDeleteDate)
                    {
                        sql.Append(" And DeleteDate Is Null");
                    }
                }
                else
                {
                    sql.Append("Select PrinterID From tblPrinter");
                    sql.Append(string.Format(" Where PrinterName = '{0}'", escapeSql(arg)));
                    if (useDeleteDate)
                    {
                        sql.Append(" And DeleteDate Is Null");
                    }
                }

                using (DataSet getprnid = DataSetFill(sql.ToString(), "getprnid"))
                {
                    if (null != getprnid)
                    {
                        printerID = Globals.ConvertDataType<int>(getprnid.Tables[0].Rows[0][0]);
                    }
                }
            }
            catch (Exception e)
            {
                printerID = 0;
                string error = string.Format("DALPrinter:GetPrinterID - arg:{0}, Exception:{1}", arg, e.ToString());
                Logger.WriteToLog(error, Logger.LogLevel.Error);
                throw;
            }

            return printerID;

        } // GetPrinterID   

        /// <summary>
        /// Looks up an ID by an explicit field, always among live printers only. Only PrinterAlias
        /// and PrinterName are handled. For any other PRINTER_FIELD value the SQL stays empty, no
        /// query runs, and 0 is returned.
        /// </summary>
        public int GetPrinterID(string arg, PRINTER_FIELD field)
        {

            int printerID = 0;

            try
            {
                string sql = "";

                if (field == PRINTER_FIELD.PrinterAlias)
                {
                    sql = "Select PrinterID From tblPrinter Where PrinterAlias = '" + escapeSql(arg) + "' And DeleteDate Is Null";
                }
                else if (field == PRINTER_FIELD.PrinterName)
                {
                    sql = "Select PrinterID From tblPrinter Where PrinterName = '" + escapeSql(arg) + "' And DeleteDate Is Null";
                }

                if (!string.IsNullOrEmpty(sql))
                {
                    using (DataSet prnID = DataSetFill(sql, "getprnid"))
                    {
                        if (null != prnID)
                        {
                            printerID = Globals.ConvertDataType<int>(prnID.Tables[0].Rows[0][0]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                printerID = 0;
                string error = string.Format("BLLPrinter:GetPrinterID - arg:{0}, field:{1}, Exception:{2}", arg, field, e.ToString());
                Logger.WriteToLog(error, Logger.LogLevel.Error);
                throw;
            }

            return printerID;

        } // GetPrinterID 

        /// <summary>
        /// Sets one tblPrinter column, named by the PRINTER_FIELD member's name, so each member
        /// used here must match a column exactly. UpdtDate is always stamped as well. Returns the
        /// affected row count. Unlike most setters here, 0 does not throw.
        /// </summary>
        public int UpdateField(int printerID, PRINTER_FIELD field, object value)
        {
            int retVal = 0;

            try
            {
                // A null value is rejected up front, because value.GetType() below would otherwise
                // throw NullReferenceException.
                if (value == null)
                {
                    throw new ArgumentException("Invalid Value");
                }

                string sqlStr2 = "Update tblPrinter Set " + field.ToString() + " = ";
                // The literal's form depends on the runtime type name. Strings are quoted and
                // escaped, bools become 1 or 0, and anything else is written with ToString().
                // Example: Status set to "Ready" on printer 4 gives "Update tblPrinter Set Status
                // = 'Ready', UpdtDate = … Where PrinterID = 4".
                switch (value.GetType().ToString())
                {
                    case "System.String":
                        sqlStr2 = sqlStr2 + "'" + escapeSql(value.ToString()) + "',";
                        break;
                    case "System.Boolean":
                        if (value.Equals(true))
                            sqlStr2 = sqlStr2 + "1,";
                        else
                            sqlStr2 = sqlStr2 + "0,";
                        break;
                    default:
                        sqlStr2 = sqlStr2 + value.ToString() + ",";
                        break;
                }

                // Each branch above ends its literal with a comma so that UpdtDate can follow as
                // the last item before Where.
                sqlStr2 = sqlStr2 + " UpdtDate = " + GetDateTime() + " Where PrinterID = " + printerID;

                retVal = DoCmd(sqlStr2);
            }
            catch (Exception e)
            {
                string error = string.Format("DALPrinter:SetField - printerID:{0}, field:{1}, value:{2}, Exception:{3}",
                    printerID, field, value, e.ToString());
                Logger.WriteToLog(error, Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // UpdateField

        /// <summary>
        /// Renames the alias of every live printer whose PrinterName matches. If no printer
        /// matches, nothing changes and 0 is returned without an error, so callers must check the
        /// count themselves.
        /// </summary>
        public int UpdatePrinterAlias(string printerName, string printerAlias)
        {

            int retVal = 0;

            try
            {

                string sqlStr2 = "Update tblPrinter Set PrinterAlias = '" + escapeSql(printerAlias) + "', UpdtDate = " + GetDateTime() +
                    " Where PrinterName = '" + escapeSql(printerName) + "' And DeleteDate Is Null";

                retVal = DoCmd(sqlStr2);
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // UpdatePrinterAlias

        /// <summary>
        /// Writes the Online flag and UpdtDate. Returns the affected row count, without throwing on
        /// 0. IsPrinterOnline and fillPrinterRec read the flag back as a bool.
        /// </summary>
        public int UpdatePrinterOnline(int printerID, int online)
        {

            int retVal = 0;

            try
            {
                string sqlStr2 = "Update tblPrinter Set Online = " + online + ", UpdtDate = " + GetDateTime() + " Where PrinterID = " + printerID;

                retVal = DoCmd(sqlStr2);
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // UpdatePrinterOnline

        /// <summary>
        /// Stamps JobDate with the current SQL date, and throws when the ID matches no row.
        /// dsPrinterList and its variants can order by this column. UpdtDate is not touched.
        /// </summary>
        public void SetJobDate(int printerID)
        {

            try
            {
                int numRows =
                    DoCmd("Update tblPrinter Set JobDate = " + GetDateTime() + " Where PrinterID = " + printerID);

                if (numRows == 0)
                {
                    throw new ArgumentException("Alert not set");
                }

            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // SetJobDate

        /// <summary>
        /// Stamps StatusDate, which GetNextPrinterForStatus sorts on ascending. Calling this after
        /// a status poll sends the printer to the back of that order. Throws when the ID matches no
        /// row.
        /// </summary>
        public void SetStatusDate(int printerID)
        {

            try
            {
                int numRows =
                    DoCmd("Update tblPrinter Set StatusDate = " + GetDateTime() + " Where PrinterID = " + printerID);

                if (numRows == 0)
                {
                    throw new ArgumentException("Alert not set");
                }

            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // SetStatusDate

        /// <summary>
        /// Sets the date column named by the JOB_DATE member's name to NULL. For a member named
        /// StatusDate and printer 5, the text would be "Update tblPrinter SET StatusDate = NULL
        /// WHERE PrinterID = 5". UpdtDate is left unchanged.
        /// </summary>
        public void ClearDate(int printerID, JOB_DATE jobDate)
        {

            try
            {
                StringBuilder sql = new StringBuilder();
                sql.Append(string.Format("Update tblPrinter SET {0}", jobDate.ToString()));
                sql.Append(string.Format(" = NULL WHERE PrinterID = {0}", printerID.ToString()));

                int numRows = DoCmd(sql.ToString());

                if (numRows == 0)
                {
                    throw new ArgumentException("Date not cleared");
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // ClearDate

        /// <summary>
        /// Returns true when any printer has the given name or the given alias. With useDeleteDate
        /// true, only live printers count.
        /// </summary>
        public bool IsPrinterInUse(string printerName, string printerAlias, bool useDeleteDate = true)
        {

            bool retVal = false;

            try
            {
                StringBuilder sql = new StringBuilder();

                sql.Append("Select PrinterName, PrinterAlias, DeleteDate From tblPrinter");
                sql.Append(string.Format(" Where (PrinterName = '{0}'", escapeSql(printerName)));
                // The parentheses around the Or matter. And binds tighter than Or, so without them
                // the DeleteDate filter would apply only to the alias test, and a deleted printer
                // with a matching name would still count as in use.
                sql.Append(string.Format(" Or PrinterAlias = '{0}')", escapeSql(printerAlias)));

                if (useDeleteDate)
                {
                    sql.Append(" And DeleteDate Is Null");
                }

                using (DataSet inuse = DataSetFill(sql.ToString(), "isprnaliasinuse"))
                {

                    if (null != inuse && inuse.Tables[0].Rows.Count > 0)
                    {
                        retVal = true;
                    }

                }
            }
            catch (Exception e)
            {
                retVal = false;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // IsPrinterInUse

        /// <summary>
        /// Same check as IsPrinterInUse but on PrinterName alone. Here useDeleteDate has no
        /// default, so callers must choose whether deleted printers block a name.
        /// </summary>
        public bool IsPrinterNameInUse(string printerName, bool useDeleteDate)
        {

            bool retVal = false;

            try
            {
                StringBuilder sql = new StringBuilder();

                sql.Append("Select PrinterName From tblPrinter");
                sql.Append(string.Format(" Where PrinterName = '{0}'", escapeSql(printerName)));
                if (useDeleteDate)
                {
                    sql.Append(" And DeleteDate Is Null");
                }

                using (DataSet inuse = DataSetFill(sql.ToString(), "isprn"))
                {

                    if (null != inuse && inuse.Tables[0].Rows.Count > 0)
                    {
                        retVal = true;
                    }

                }
            }
            catch (Exception e)
            {
                retVal = false;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // IsPrinterNameInUse

        /// <summary>
        /// Reads the Online flag of the live printer with this alias, from row 0. Returns false
        /// when DataSetFill returns null.
        /// </summary>
        public bool IsPrinterOnline(string printerAlias)
        {

            bool retval = false;
            try
            {
                string sql = "";
                sql = "Select Online From tblPrinter Where PrinterAlias = '" + escapeSql(printerAlias) + "' And DeleteDate Is Null";
                if (!string.IsNullOrEmpty(sql))
                {
                    using (DataSet online = DataSetFill(sql, "getprnonline"))
                    {
                        if (null != online)
                        {
                            retval = Globals.ConvertDataType<bool>(online.Tables[0].Rows[0][0]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retval;

        }// IsPrinterOnline

        /// <summary>
        /// Sets both alert columns together and stamps UpdtDate. Throws when the ID matches no row.
        /// alertEnabled is written as the int given, and fillPrinterRec reads it back as a bool.
        /// </summary>
        public void UpdateAlert(int printerID, int alertContactID, int alertEnabled)
        {

            try
            {
                int numRows =
                    DoCmd("Update tblPrinter Set AlertContactID = " + alertContactID + ", AlertEnabled = " + alertEnabled + ", " +
                    "UpdtDate = " + GetDateTime() + " Where PrinterID = " + printerID);

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer alert not updated");
                }

            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // UpdateAlert

        /// <summary>
        /// Rewrites the hardware detail columns of one printer in a single statement. Every Set
        /// item ends with a comma except UpdtDate, which is appended last so the list is still
        /// valid just before Where.
        /// </summary>
        public void UpdatePrinterDetail(int printerID, string model, string serialNumber, int mag, int magType, int contact, int contactless,
            int cardsPrinted, int cardsLaminated, int ram)
        {

            try
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("Update tblPrinter Set");
                sql.Append(" Model = '" + escapeSql(model) + "',");
                sql.Append(" SerialNumber = '" + escapeSql(serialNumber) + "',");
                sql.Append(" Mag = " + mag + ",");
                sql.Append(" MagType = " + magType + ",");
                sql.Append(" Contact = " + contact + ",");
                sql.Append(" Contactless = " + contactless + ",");
                sql.Append(" CardsPrinted = " + cardsPrinted + ",");
                sql.Append(" CardsLaminated = " + cardsLaminated + ",");
                sql.Append(" RAM = " + ram + ",");
                sql.Append(" UpdtDate = " + GetDateTime());
                sql.Append(" Where PrinterID = " + printerID);

                int numRows = DoCmd(sql.ToString());

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer detail not updated");
                }

            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // UpdatePrinterDetail

        /// <summary>
        /// Firmware and MAB version overload. The HCB and laminator version columns are left as
        /// they are.
        /// </summary>
        public void UpdatePrinterVersionInfo(int printerID, string firmwareVer, string mabVer)
        {

            try
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("Update tblPrinter Set");
                sql.Append(" FirmwareVersion = '" + escapeSql(firmwareVer) + "',");
                sql.Append(" MABVersion = '" + escapeSql(mabVer) + "',");
                sql.Append(" UpdtDate = " + GetDateTime());
                sql.Append(" Where PrinterID = " + printerID);

                int numRows = DoCmd(sql.ToString());

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer version info not updated");
                }

            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // UpdatePrinterVersionInfo

        /// <summary>
        /// Adds the HCB version to the firmware and MAB versions. The laminator version columns are
        /// still left unchanged.
        /// </summary>
        public void UpdatePrinterVersionInfo(int printerID, string firmwareVer, string hcbVer, string mabVer)
        {

            try
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("Update tblPrinter Set");
                sql.Append(" FirmwareVersion = '" + escapeSql(firmwareVer) + "',");
                sql.Append(" HCBVersion = '" + escapeSql(hcbVer) + "',");
                sql.Append(" MABVersion = '" + escapeSql(mabVer) + "',");
                sql.Append(" UpdtDate = " + GetDateTime());
                sql.Append(" Where PrinterID = " + printerID);

                int numRows = DoCmd(sql.ToString());

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer version info not updated");
                }

            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // UpdatePrinterVersionInfo

        /// <summary>
        /// Writes all five version columns. Each is quoted and escaped, so a null argument is
        /// stored as ''.
        /// </summary>
        public void UpdatePrinterVersionInfo(int printerID, string firmwareVer, string hcbVer, string mabVer, string lamVer, string lamMABVer)
        {

            try
            {

                StringBuilder sql = new StringBuilder();
                sql.Append("Update tblPrinter Set");
                sql.Append(" FirmwareVersion = '" + escapeSql(firmwareVer) + "',");
                sql.Append(" HCBVersion = '" + escapeSql(hcbVer) + "',");
                sql.Append(" MABVersion = '" + escapeSql(mabVer) + "',");
                sql.Append(" LaminatorVersion = '" + escapeSql(lamVer) + "',");
                sql.Append(" LaminatorMABVersion = '" + escapeSql(lamMABVer) + "',");
                sql.Append(" UpdtDate = " + GetDateTime());
                sql.Append(" Where PrinterID = " + printerID);

                int numRows = DoCmd(sql.ToString());

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer version info not updated");
                }

            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // UpdatePrinterVersionInfo

        /// <summary>
        /// Writes name, group and model unconditionally, so an empty argument blanks that column.
        /// Compare this with the three-argument overload, which skips empty values.
        /// </summary>
        public void UpdatePrinterHeader(int printerID, string printerName, string printerModel, int groupID)
        {

            try
            {
                int numRows =
                    DoCmd("Update tblPrinter Set PrinterName = '" + escapeSql(printerName) + "', GroupID = " + groupID + ", " +
                    "Model = '" + escapeSql(printerModel) + "', UpdtDate = " + GetDateTime() + " Where PrinterID = " + printerID);

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer detail not updated");
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
        } // UpdatePrinterHeader

        /// <summary>
        /// Only non-empty arguments are written, so passing "" or null keeps the stored value.
        /// UpdtDate is always appended, so the Set list is valid even when both arguments are
        /// skipped. Example: name "P1" and model "" on printer 3 give "Update tblPrinter Set
        /// PrinterName = 'P1', UpdtDate = … Where PrinterID = 3".
        /// </summary>
        public void UpdatePrinterHeader(int printerID, string printerName, string printerModel)
        {

            try
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("Update tblPrinter Set");

                if (!string.IsNullOrEmpty(printerName))
                {
                    sql.Append(string.Format(" PrinterName = '{0}',", escapeSql(printerName)));
                }
                if (!string.IsNullOrEmpty(printerModel))
                {
                    sql.Append(string.Format(" Model = '{0}',", escapeSql(printerModel)));
                }
                sql.Append(string.Format(" UpdtDate = {0}", GetDateTime()));

                sql.Append(string.Format(" Where PrinterID = {0}", printerID.ToString()));

                int numRows = DoCmd(sql.ToString());

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer detail not updated");
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }
        } // UpdatePrinterHeader

        /// <summary>
        /// Writes the job counters, alarm, error and status. LaminatorStatus is written only when
        /// it is non-empty, so printers without one keep the stored value.
        /// </summary>
        public void UpdatePrinterStatus(int printerID, Int16 jobsPending, Int16 jobsActive, int jobsComplete, int jobsTotal, Int16 alarm,
          int errorValue, string status, string laminatorStatus)
        {

            try
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("Update tblPrinter Set");
                sql.Append(" JobsPending = " + jobsPending + ",");
                sql.Append(" JobsActive = " + jobsActive + ",");
                sql.Append(" JobsComplete = " + jobsComplete + ",");
                sql.Append(" JobsTotal = " + jobsTotal + ",");
                sql.Append(" AlarmValue = " + alarm + ",");
                sql.Append(" ErrorValue = " + errorValue + ",");
                sql.Append(" Status = '" + escapeSql(status) + "',");
                if (!string.IsNullOrEmpty(laminatorStatus))
                {
                    sql.Append(" LaminatorStatus = '" + escapeSql(laminatorStatus) + "',");
                }
                sql.Append(" UpdtDate = " + GetDateTime());
                sql.Append(" Where PrinterID = " + printerID);

                int numRows = DoCmd(sql.ToString());

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer detail not updated");
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // UpdatePrinterStatus

        /// <summary>
        /// Same as the overload above but also writes Online, and always writes LaminatorStatus,
        /// storing '' when it is empty or null.
        /// </summary>
        public void UpdatePrinterStatus(int printerID, Int16 jobsPending, Int16 jobsActive, int jobsComplete, int jobsTotal, Int16 alarm,
          int errorValue, string status, string laminatorStatus, int online)
        {

            try
            {
                int numRows = DoCmd("Update tblPrinter Set JobsPending = " + jobsPending + ", JobsActive = " + jobsActive + ", JobsComplete = " +
                    jobsComplete + ", JobsTotal = " + jobsTotal + ", AlarmValue = " + alarm + ", ErrorValue = " + errorValue + ", Status = '" + escapeSql(status) +
                    "', LaminatorStatus = '" + escapeSql(laminatorStatus) + "', Online = " + online + ", UpdtDate = " + GetDateTime() + " Where PrinterID = " +
                    printerID);

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer detail not updated");
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // UpdatePrinterStatus

        /// <summary>
        /// Minimal status update: only AlarmValue, ErrorValue, Status and UpdtDate change, and the
        /// job counters are left as they were.
        /// </summary>
        public void UpdatePrinterStatus(int printerID, Int16 alarm,
          int errorValue, string status)
        {

            try
            {
                int numRows = DoCmd("Update tblPrinter Set AlarmValue = " + alarm + ", ErrorValue = " + errorValue + ", Status = '" + escapeSql(status) +
                    "', UpdtDate = " + GetDateTime() + " Where PrinterID = " + printerID);

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer detail not updated");
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // UpdatePrinterStatus

        /// <summary>
        /// Updates the ribbon columns of an existing media row. createPrinterMedia must have run
        /// for this printer first, otherwise no row matches and this throws. The film and laminate
        /// columns stay unchanged.
        /// </summary>
        public void UpdatePrinterMedia(int printerID, string ribbonDescr, int ribbonPanelsInitial, int ribbonpanelsRemaining)
        {

            try
            {
                int numRows = DoCmd("Update tblPrinterMedia Set RibbonDescr = '" + escapeSql(ribbonDescr) + "', RibbonPanelsInitial = " + ribbonPanelsInitial +
                    ", RibbonPanelsRemaining = " + ribbonpanelsRemaining + ", UpdtDate = " + GetDateTime() + " Where PrinterID = " + printerID);

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer media not updated");
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // UpdatePrinterMedia

        /// <summary>
        /// Ribbon plus film update. The temperatures use InvariantCulture for the same reason as in
        /// the inserts: a comma decimal separator would break the Set list.
        /// </summary>
        public void UpdatePrinterMedia(int printerID, string ribbonDescr, int ribbonPanelsInitial, int ribbonpanelsRemaining,
            string filmDescr, int filmPanelsInitial, int filmPanelsRemaining, double filmTopTemp, double filmBotTemp)
        {

            try
            {
                int numRows = DoCmd("Update tblPrinterMedia Set RibbonDescr = '" + escapeSql(ribbonDescr) + "', RibbonPanelsInitial = " + ribbonPanelsInitial +
                    ", RibbonPanelsRemaining = " + ribbonpanelsRemaining + ", FilmDescr = '" + escapeSql(filmDescr) + "', FilmPanelsInitial = " + filmPanelsInitial +
                    ", FilmPanelsRemaining = " + filmPanelsRemaining + ", FilmTopTemp = " + filmTopTemp.ToString(CultureInfo.InvariantCulture) +
                    ", FilmBottomTemp = " + filmBotTemp.ToString(CultureInfo.InvariantCulture) + ", UpdtDate = " + GetDateTime() + " Where PrinterID = " + printerID);

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer media not updated");
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // UpdatePrinterMedia

        /// <summary>
        /// Full media update, mirroring the largest createPrinterMedia overload column for column.
        /// It needs the same existing media row and throws when none matches.
        /// </summary>
        public void UpdatePrinterMedia(int printerID, string ribbonDescr, int ribbonPanelsInitial, int ribbonpanelsRemaining,
            string filmDescr, int filmPanelsInitial, int filmPanelsRemaining, double filmTopTemp, double filmBotTemp,
            string lamTopDescr, int lamTopPanelsInitial, int lamTopPanelsRemaining, string lamBotDescr,
            int lamBotPanelsInitial, int lamBotPanelsRemaining)
        {

            try
            {
                int numRows = DoCmd("Update tblPrinterMedia Set RibbonDescr = '" + escapeSql(ribbonDescr) + "', RibbonPanelsInitial = " + ribbonPanelsInitial +
                    ", RibbonPanelsRemaining = " + ribbonpanelsRemaining + ", FilmDescr = '" + escapeSql(filmDescr) + "', FilmPanelsInitial = " + filmPanelsInitial +
                    ", FilmPanelsRemaining = " + filmPanelsRemaining + ", FilmTopTemp = " + filmTopTemp.ToString(CultureInfo.InvariantCulture) + ", FilmBottomTemp = " + filmBotTemp.ToString(CultureInfo.InvariantCulture) +
                    ", LamTopDescr = '" + escapeSql(lamTopDescr) + "', LamTopPanelsInitial = " + lamTopPanelsInitial + ", LamTopPanelsRemaining = " +
                    lamTopPanelsRemaining + ", LamBotDescr = '" + escapeSql(lamBotDescr) + "', LamBotPanelsInitial = " + lamBotPanelsInitial +
                    ", LamBotPanelsRemaining = " + lamBotPanelsRemaining + ", UpdtDate = " + GetDateTime() + " Where PrinterID = " + printerID);

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer media not updated");
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // UpdatePrinterMedia

        /*************************************************************************

            PrinterNet

        **************************************************************************/

        public void UpdatePrinterNetParams(int printerID, string ipAddr, string gateway, string submask,
          string macAddr, int dhcpEnabled)
        {

            try
            {


                // Rewrites the whole tblPrinterNet row for this printer. The row must already
                // exist through createPrinterNet, because a zero count raises an exception.
                int numRows = DoCmd("Update tblPrinterNet Set IPAddr = '" + escapeSql(ipAddr) + "', Gateway = '" + escapeSql(gateway) + "', Submask = '" + escapeSql(submask) + "', " +
                    "MACAddr = '" + escapeSql(macAddr) + "', DHCPEnabled = " + dhcpEnabled + ", UpdtDate = " + GetDateTime() + " Where PrinterID = " + printerID);

                if (numRows == 0)
                {
                    throw new ArgumentException("Printer network parameters not updated");
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // UpdatePrinterNetParams

        /***********************************************************************************

            PrinterList

        ***********************************************************************************/

        // Get the list of printers used for the Assignment dialog
        public DataSet dsPrinterList(PRINTER_ORDER_BY orderBy, ORDER_TYPE orderType)
        {
            // The DataSet returned by this method is not disposed here, so the caller owns it and
            // must dispose it.
            DataSet retVal = null;

            try
            {
                // The LEFT JOINs keep printers that have no matching group or queue row. For those
                // printers, GroupName and QueueName come back as NULL instead of the printer being
                // dropped.
                string sqlStr1 = @"Select PrinterID, tblPrinter.QueueID, PrinterName, PrinterAlias, tblPrinter.GroupID, tblPrinter.Model, " +
                    "tblPrinterGroup.GroupName, tblQueue.QueueName FROM (tblPrinter LEFT JOIN tblPrinterGroup ON tblPrinter.GroupID = " +
                    "tblPrinterGroup.GroupID) LEFT JOIN tblQueue ON tblPrinter.QueueID = tblQueue.QueueID Where tblPrinter.DeleteDate Is Null ";

                // This overload alone supports the Group and Queue keys, which sort on the joined
                // names. Ribbon sorts on tblPrinter.RibbonDescr.
                switch (orderBy)
                {
                    case PRINTER_ORDER_BY.PrinterAlias:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.PrinterAlias";
                        break;
                    case PRINTER_ORDER_BY.JobDate:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.JobDate";
                        break;
                    case PRINTER_ORDER_BY.Model:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.Model";
                        break;
                    case PRINTER_ORDER_BY.PrinterName:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.PrinterName";
                        break;
                    case PRINTER_ORDER_BY.Ribbon:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.RibbonDescr";
                        break;
                    case PRINTER_ORDER_BY.StatusDate:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.StatusDate";
                        break;
                    case PRINTER_ORDER_BY.Group:
                        sqlStr1 = sqlStr1 + "Order By tblPrinterGroup.GroupName";
                        break;
                    case PRINTER_ORDER_BY.Queue:
                        sqlStr1 = sqlStr1 + "Order By tblQueue.QueueName";
                        break;
                }

                // DESC is appended after whatever Order By clause the switch produced. ORDER_TYPE
                // values other than Descending leave the default ascending order.
                if (orderType == ORDER_TYPE.Descending)
                {
                    sqlStr1 = sqlStr1 + " DESC";
                }

                retVal = DataSetFill(sqlStr1, "getprinterlist");
            }
            catch (Exception e)
            {
                if (null != retVal)
                {
                    retVal.Dispose();
                    retVal = null;
                }

                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // dsPrinterList

        // Get the list of printers used for the drop down combo boxes
        public DataSet dsPrinterList(PRINTER_ORDER_BY orderBy, ORDER_TYPE orderType, int groupID)
        {
            // Printers of one group for combo boxes, with no joins, so only IDs and plain
            // tblPrinter columns come back. The Ribbon, Group and Queue keys add no Order By here.
            DataSet retVal = null;

            try
            {
                string sqlStr1 = "Select PrinterID, QueueID, PrinterName, PrinterAlias, GroupID, Model From tblPrinter Where GroupID = " +
                    groupID + " And DeleteDate Is Null ";

                switch (orderBy)
                {
                    case PRINTER_ORDER_BY.PrinterAlias:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.PrinterAlias";
                        break;
                    case PRINTER_ORDER_BY.JobDate:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.JobDate";
                        break;
                    case PRINTER_ORDER_BY.Model:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.Model";
                        break;
                    case PRINTER_ORDER_BY.PrinterName:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.PrinterName";
                        break;
                    case PRINTER_ORDER_BY.StatusDate:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.StatusDate";
                        break;
                }

                if (orderType == ORDER_TYPE.Descending)
                {
                    sqlStr1 = sqlStr1 + " DESC";
                }

                retVal = DataSetFill(sqlStr1, "getprinterlist");
            }
            catch (Exception e)
            {
                if (null != retVal)
                {
                    retVal.Dispose();
                    retVal = null;
                }

                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // dsPrinterList

        /// <summary>
        /// Fills rec with one PRINTER_REC per live printer and returns the count. rec is replaced
        /// only when DataSetFill returns a DataSet. Otherwise the caller's array is left as it was
        /// and 0 is returned.
        /// </summary>
        public int PrinterList(PRINTER_ORDER_BY orderBy, ORDER_TYPE orderType, ref PRINTER_REC[] rec)
        {

            int cntRecs = 0;

            try
            {
                string sqlStr1 = "Select * From tblPrinter Where DeleteDate Is Null ";

                switch (orderBy)
                {
                    case PRINTER_ORDER_BY.PrinterAlias:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.PrinterAlias";
                        break;
                    case PRINTER_ORDER_BY.JobDate:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.JobDate";
                        break;
                    case PRINTER_ORDER_BY.Model:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.Model";
                        break;
                    case PRINTER_ORDER_BY.PrinterName:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.PrinterName";
                        break;
                    case PRINTER_ORDER_BY.StatusDate:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.StatusDate";
                        break;
                }

                if (orderType == ORDER_TYPE.Descending)
                {
                    sqlStr1 = sqlStr1 + " DESC";
                }

                using (DataSet printers = DataSetFill(sqlStr1, "getprinterlist"))
                {
                    if (null != printers)
                    {
                        cntRecs = printers.Tables[0].Rows.Count;

                        rec = new PRINTER_REC[cntRecs];

                        for (int i = 0; i < cntRecs; i++)
                        {
                            // Each element goes through fillPrinterRec, so every printer also
                            // triggers a group lookup and a queue lookup.
                            this.fillPrinterRec(printers, i, ref rec[i]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return cntRecs;

        } // PrinterList

        /// <summary>
        /// Reads every tblPrinterMedia row into rec, with no DeleteDate filter, so deleted
        /// printers' media rows are included. No Order By clause is built.
        /// </summary>
        public int PrinterMediaList(ORDER_TYPE orderType, ref PRINTER_MEDIA_REC[] rec)
        {

            int cntRecs = 0;

            try
            {
                string sql = "Select * From tblPrinterMedia";

                if (orderType == ORDER_TYPE.Descending)
                {
                    sql = sql + " DESC";
                }

                using (DataSet media = DataSetFill(sql, "getprnmedrec"))
                {
                    if (null != media)
                    {
                        cntRecs = media.Tables[0].Rows.Count;

                        rec = new PRINTER_MEDIA_REC[cntRecs];

                        for (int i = 0; i < cntRecs; i++)
                        {
                            this.fillPrinterMediaRec(media, i, ref rec[i]);
                        }
                    }

                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return cntRecs;

        } // PrinterMediaList

        // Get the list of printers used for the Queue Assignment dialog
        public DataSet dsPrinterListNotAttached(PRINTER_ORDER_BY orderBy, ORDER_TYPE orderType)
        {
            // Live printers with QueueID 0, meaning printers not attached to any queue.
            // DeletePrinter also sets QueueID to 0, but it stamps DeleteDate too, so deleted
            // printers are excluded here.
            DataSet retVal = null;

            try
            {
                string sqlStr1 = "Select PrinterID, QueueID, PrinterName, PrinterAlias, Model, Mag, Contact, Contactless From tblPrinter " +
                    "Where QueueID = 0 And DeleteDate Is Null ";

                switch (orderBy)
                {
                    case PRINTER_ORDER_BY.PrinterAlias:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.PrinterAlias";
                        break;
                    case PRINTER_ORDER_BY.JobDate:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.JobDate";
                        break;
                    case PRINTER_ORDER_BY.Model:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.Model";
                        break;
                    case PRINTER_ORDER_BY.PrinterName:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.PrinterName";
                        break;
                    case PRINTER_ORDER_BY.StatusDate:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.StatusDate";
                        break;
                }

                if (orderType == ORDER_TYPE.Descending)
                {
                    sqlStr1 = sqlStr1 + " DESC";
                }

                retVal = DataSetFill(sqlStr1, "getprinterlist");
            }
            catch (Exception e)
            {
                if (null != retVal)
                {
                    retVal.Dispose();
                    retVal = null;
                }

                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // dsPrinterListNotAttached


        /***********************************************************************************

            PrinterListByQueue

        ***********************************************************************************/
        public DataSet dsPrinterListByQueue(int queueID, PRINTER_ORDER_BY orderBy, ORDER_TYPE orderType)
        {

            // Live printers attached to the given queue. The query returns the same columns as
            // dsPrinterListNotAttached, including the Mag, Contact and Contactless flags, and
            // accepts the same five order keys.
            DataSet retVal = null;

            try
            {
                string sqlStr1 = "Select PrinterID, QueueID, PrinterName, PrinterAlias, Model, Mag, Contact, Contactless From tblPrinter " +
                    "Where QueueID = " + queueID + " And DeleteDate Is Null ";

                switch (orderBy)
                {
                    case PRINTER_ORDER_BY.PrinterAlias:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.PrinterAlias";
                        break;
                    case PRINTER_ORDER_BY.JobDate:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.JobDate";
                        break;
                    case PRINTER_ORDER_BY.Model:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.Model";
                        break;
                    case PRINTER_ORDER_BY.PrinterName:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.PrinterName";
                        break;
                    case PRINTER_ORDER_BY.StatusDate:
                        sqlStr1 = sqlStr1 + "Order By tblPrinter.StatusDate";
                        break;
                }

                if (orderType == ORDER_TYPE.Descending)
                {
                    sqlStr1 = sqlStr1 + " DESC";
                }

                retVal = DataSetFill(sqlStr1, "getprinterlist");
            }
            catch (Exception e)
            {
                if (null != retVal)
                {
                    retVal.Dispose();
                    retVal = null;
                }

                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // dsPrinterListByQueue

        /// <summary>
        /// Asks WMI whether a local Win32_Printer has a DeviceID equal to arg. Any exception, for
        /// example from WMI, is logged and swallowed, and false is returned, unlike the other
        /// methods here, which rethrow.
        /// </summary>
        public bool IsDriver(string arg)
        {
            bool retVal = false;

            try
            {
                string sql = string.Format("SELECT * FROM Win32_Printer WHERE DeviceId = '{0}'", escapeWql(arg));
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(sql))
                {
                    using (ManagementObjectCollection prnJobCollection = searcher.Get())
                    {
                        foreach (ManagementObject prnJob in prnJobCollection)
                        {
                            // The loop compares again with string.Equals, which is ordinal and
                            // case-sensitive, so only a DeviceID with the same case as arg counts
                            // as a match.
                            if (prnJob["DeviceID"].ToString().Equals(arg))
                            {
                                retVal = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
            }

            return retVal;
        }

        #region Printer Group Methods

        /// <summary>
        /// Creates a group under the next ID from PrinterGroupGetNextID. Returns true on success
        /// and throws on any failure, so false is never actually returned to a caller.
        /// </summary>
        public bool CreatePrinterGroup(string groupName, string groupType)
        {

            bool retVal = false;

            try
            {
                int groupID = this.PrinterGroupGetNextID();
                if (groupID == 0)
                {
                    throw new ArgumentException("Invalid PrinterGroup ID");
                }

                int retvalId =
                    DoCmd("Insert Into tblPrinterGroup (GroupID, GroupName, GroupType, CreateDate) Values (" + groupID + ",'" + escapeSql(groupName) +
                    "','" + escapeSql(groupType) + "'," + GetDateTime() + ")");

                if (retvalId == 0)
                {
                    throw new ArgumentException("PrinterGroup not added [" + groupName + "]");
                }

                retVal = true;
            }
            catch (Exception e)
            {
                retVal = false;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // CreatePrinterGroup

        /// <summary>
        /// Soft-deletes the group, then moves its printers to GroupID 0. The row counts are not
        /// checked, so an unknown groupID does nothing and raises no error.
        /// </summary>
        public void DeletePrinterGroup(int groupID)
        {

            try
            {
                // delete the group
                DoCmd("Update tblPrinterGroup Set DeleteDate = " + GetDateTime() + " Where GroupID = " + groupID);
                // now update the printers that used this GroupID
                DoCmd("Update tblPrinter Set GroupID = 0 Where GroupID = " + groupID);
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

        } // DeletePrinterGroup

        /// <summary>
        /// Sets the type of the live group with this name and returns the affected row count. 0
        /// means no live group matched and is not treated as an error.
        /// </summary>
        public int SetType(string groupName, string groupType)
        {

            int retVal = 0;

            try
            {

                string sqlStr2 = "Update tblPrinterGroup Set GroupType = '" + escapeSql(groupType) + "', UpdtDate = " + GetDateTime() + " Where GroupName = '" +
                     escapeSql(groupName) + "' And DeleteDate Is Null";

                retVal = DoCmd(sqlStr2);
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // SetType

        /// <summary>
        /// True when any live printer has GroupID 0, the value DeletePrinterGroup assigns to
        /// printers whose group was removed.
        /// </summary>
        public bool DefaultGroupInUse()
        {
            bool retVal = false;

            try
            {
                string sql = "Select GroupID From tblPrinter Where GroupID == 0 And tblPrinter.DeleteDate Is Null";

                using (DataSet result = DataSetFill(sql, "defaultgroupinuse"))
                {
                    if (null != result && result.Tables[0].Rows.Count > 0)
                    {
                        retVal = true;
                    }

                }
            }
            catch (Exception e)
            {
                retVal = false;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // DefaultGroupInUse

        /// <summary>
        /// Returns false only when DataSetFill returns null and true otherwise. The return inside
        /// the using block still disposes the DataSet before the method exits.
        /// </summary>
        public bool PrinterGroupExists(string GroupName)
        {
            try
            {
                string sqlStr1 = "Select GroupName From tblPrinterGroup Where GroupName = '" + escapeSql(GroupName) + "' And DeleteDate Is Null";

                using (DataSet dsGroup = DataSetFill(sqlStr1, "GroupNameCheck"))
                {
                    if (null == dsGroup)
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return true;

        } // PrinterGroupExists

        // Get the next unused GroupID field
        private int PrinterGroupGetNextID()
        {
            // Next GroupID is the maximum over all groups plus one, deleted groups included, so an
            // ID is not reused. Example: max 4 gives 5. There is no second source as there is for
            // printers.
            int retVal = 0;

            try
            {
                using (DataSet ds = DataSetFill("Select Max(GroupID) As m From tblPrinterGroup", "gnpid"))
                {
                    if (null != ds)
                    {
                        retVal = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
                    }
                }

                retVal = retVal + 1;            // next available
            }
            catch (Exception e)
            {
                retVal = 0;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // PrinterGroupGetNextID

        /// <summary>
        /// Looks up the ID of a live group by name, reading row 0. Returns 0 when DataSetFill
        /// returns null.
        /// </summary>
        public int PrinterGroupGetID(string groupName)
        {

            int groupID = 0;

            try
            {
                string sqlStr1 = "Select GroupID From tblPrinterGroup Where GroupName = '" + escapeSql(groupName) + "' And DeleteDate Is Null";

                using (DataSet printerID = DataSetFill(sqlStr1, "getprnid"))
                {
                    if (null != printerID)
                    {
                        groupID = Globals.ConvertDataType<int>(printerID.Tables[0].Rows[0][0]);
                    }
                }
            }
            catch (Exception e)
            {
                groupID = 0;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return groupID;

        } // PrinterGroupGetID

        /// <summary>
        /// Returns the type of a live group, or "" when DataSetFill returns null.
        /// </summary>
        public string PrinterGroupGetType(int groupID)
        {

            string groupType = "";

            try
            {
                string sqlStr1 = "Select GroupType From tblPrinterGroup Where GroupID = " + groupID + " And DeleteDate Is Null";

                using (DataSet dsType = DataSetFill(sqlStr1, "getgrptype"))
                {
                    if (null != dsType)
                    {
                        groupType = Globals.ConvertDataType<string>(dsType.Tables[0].Rows[0][0]);
                    }
                }
            }
            catch (Exception e)
            {
                groupType = string.Empty;
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return groupType;

        } // PrinterGroupGetType

        /// <summary>
        /// Starts from "Not Assigned" and keeps it when DataSetFill returns null, which is how
        /// fillPrinterRec shows printers with GroupID 0 or with a deleted group.
        /// </summary>
        public string PrinterGroupGetName(int groupID)
        {

            string groupName = "Not Assigned";

            try
            {
                string sqlStr1 = "Select GroupName From tblPrinterGroup Where GroupID = " + groupID + " And DeleteDate Is Null";

                using (DataSet dsType = DataSetFill(sqlStr1, "getprnname"))
                {
                    if (null != dsType)
                    {
                        groupName = Globals.ConvertDataType<string>(dsType.Tables[0].Rows[0][0]);
                    }
                }
            }
            catch (Exception e)
            {
                groupName = "Not Assigned";
                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return groupName;

        } // PrinterGroupGetName

        /// <summary>
        /// All live groups ordered by name ascending. The returned DataSet belongs to the caller,
        /// who must dispose it.
        /// </summary>
        public DataSet dsPrinterGroupList()
        {
            DataSet retVal = null;

            try
            {
                string sqlStr1 = "Select GroupID, GroupName, GroupType From tblPrinterGroup Where DeleteDate Is Null ";

                sqlStr1 = sqlStr1 + "Order By tblPrinterGroup.GroupName";

                retVal = DataSetFill(sqlStr1, "getprintergrouplist");
            }
            catch (Exception e)
            {
                if (null != retVal)
                {
                    retVal.Dispose();
                    retVal = null;
                }

                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // dsPrinterGroupList

        /// <summary>
        /// Distinct names of live groups that have at least one live printer. The inner join drops
        /// groups with no such printer, and the order is always descending by name.
        /// </summary>
        public DataSet dsPrinterGroupListInUse()
        {
            DataSet retVal = null;

            try
            {
                string sqlStr1 = "Select Distinct(GroupName) From tblPrinterGroup Inner Join tblPrinter On " +
                    "tblPrinterGroup.GroupID = tblPrinter.GroupID Where tblPrinter.DeleteDate Is Null And tblPrinterGroup.DeleteDate " +
                    "Is Null Order By tblPrinterGroup.GroupName";

                sqlStr1 = sqlStr1 + " DESC";

                retVal = DataSetFill(sqlStr1, "getprintergrouplistinuse");
            }
            catch (Exception e)
            {
                if (null != retVal)
                {
                    retVal.Dispose();
                    retVal = null;
                }

                Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                throw;
            }

            return retVal;

        } // dsPrinterGroupListInUse
        #endregion

        #endregion



    } // class DALPrinter

    #endregion

} // namespace
