/*
 * Turns printer-name requests into calls on the data-access object held in _DAL. Most update
 * methods first resolve the name to a numeric printer ID and throw ArgumentException when that ID
 * is 0, and only then write status, version, media or network values. The media and network writes
 * first look for an existing record and then choose update or create. The list methods copy
 * DataSet rows into caller-supplied arrays and return the row count, and the group methods wrap
 * lookups by group name. Every method logs a caught exception and rethrows it, except the two
 * existence checks, which turn failures into false; after Dispose clears _DAL, further calls
 * throw.
 */
namespace GallaVo {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Text.RegularExpressions;
    using ObroRio;
    using DRAVIREX;
    using EVVIFEN;

    /// <summary>
    /// Represents BLLPrinter
    /// </summary>
    public partial class ZBRFW
    {
        /// <summary>
        /// Provides metods to access VELNOVO Printes
        /// </summary>
        public partial class BLLPrinter : IDisposable {

            #region private
            /// <summary>
            /// Enumeration typ
            /// </summary>
            private enum PRINT_COMPONENT_TYPES
            {
                /// <summary>
                /// Bit flags: each member after NA owns one distinct bit, 0x01 through 0x400, so
                /// getRibbonComponents can OR several together and a caller can test any one with a
                /// bitwise AND. NA is the empty value that the combination starts from.
                /// </summary>
                NA = 0,
                Color = 0x01,
                MonoUV = 0x02,
                MonoK = 0x04,
                Overlay = 0x08,
                GrayUV = 0x10,
                GrayDye = 0x20,
                Monok_NoPanels = 0x40,
                Inhibit = 0x80,
                Helper = 0x100,
                KDO = 0x200,
                KRO = 0x400
            }

            /// <summary>
            /// Checks ribbon description and returns printer components type
            /// </summary>
            /// <param name="ribbonDesc"></param>
            /// <returns></returns>
            private PRINT_COMPONENT_TYPES getRibbonComponents(string ribbonDesc)
            {
                // Starts from NA, so a description that matches none of the patterns below,
                // including the empty string, returns 0. A null description makes Regex.IsMatch
                // throw ArgumentNullException, so callers must pass a string. Each test below is a
                // case-insensitive substring match and runs independently of the others, so one
                // description can set many flags.
                PRINT_COMPONENT_TYPES rt = PRINT_COMPONENT_TYPES.NA;

                // Worked example: "YMCKO" contains ymc, ymck and ymcko but not uv, i, kdo or kro,
                // so the result is Color|MonoK|Monok_NoPanels|GrayDye|Overlay =
                // 0x01|0x04|0x40|0x20|0x08 = 0x6D.
                if (Regex.IsMatch(ribbonDesc, "ymc", RegexOptions.IgnoreCase))
                    rt |= PRINT_COMPONENT_TYPES.Color;
                // Any description containing uv sets both UV bits together, 0x02|0x10 = 0x12. For
                // example "YMCUVK" gets these and also Color from the ymc test above, because it
                // contains that substring too.
                if (Regex.IsMatch(ribbonDesc, "uv", RegexOptions.IgnoreCase))
                    rt |= PRINT_COMPONENT_TYPES.MonoUV | PRINT_COMPONENT_TYPES.GrayUV;
                // ymcuvk needs its own test because that string does not contain the substring
                // ymck, so a YMCUVK ribbon would otherwise miss these three bits. Each colour word
                // in the list sets exactly the same three bits as ymck, 0x04|0x40|0x20 = 0x64.
                if (Regex.IsMatch(ribbonDesc, "ymck", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(ribbonDesc, "ymcuvk", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(ribbonDesc, "mono", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(ribbonDesc, "black", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(ribbonDesc, "white", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(ribbonDesc, "red", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(ribbonDesc, "blue", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(ribbonDesc, "silver", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(ribbonDesc, "gold", RegexOptions.IgnoreCase))
                    rt |= PRINT_COMPONENT_TYPES.MonoK | PRINT_COMPONENT_TYPES.Monok_NoPanels | PRINT_COMPONENT_TYPES.GrayDye;
                // Overlay needs the exact substring ymcko, so "YMCK" alone leaves the bit clear
                // while "YMCKO" sets it.
                if (Regex.IsMatch(ribbonDesc, "ymcko", RegexOptions.IgnoreCase))
                    rt |= PRINT_COMPONENT_TYPES.Overlay;
                // This single-letter pattern sets Inhibit whenever the letter i appears anywhere
                // in the description, whatever word it is part of.
                if (Regex.IsMatch(ribbonDesc, "i", RegexOptions.IgnoreCase))
                    rt |= PRINT_COMPONENT_TYPES.Inhibit;
                // ymcuvkh is tested separately because it does not contain ymckh; either form sets
                // Helper, 0x100.
                if (Regex.IsMatch(ribbonDesc, "ymckh", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(ribbonDesc, "ymcuvkh", RegexOptions.IgnoreCase))
                    rt |= PRINT_COMPONENT_TYPES.Helper;
                // KDO and KRO are tested on their own, so a description carrying both substrings
                // gets both bits, 0x200|0x400 = 0x600, on top of whatever the earlier tests set.
                if (Regex.IsMatch(ribbonDesc, "kdo", RegexOptions.IgnoreCase))
                    rt |= PRINT_COMPONENT_TYPES.KDO;
                if (Regex.IsMatch(ribbonDesc, "kro", RegexOptions.IgnoreCase))
                    rt |= PRINT_COMPONENT_TYPES.KRO;

                // The result is usually a combination of flags rather than a single enum member,
                // so callers must test bits with AND rather than compare for equality.
                return rt;
            }
            #endregion



            /// <summary>
            /// Updates the printer status
            /// </summary>
            /// <param name="arg">printer name</param>
            /// <param name="jobsPending">number of jobs pending</param>
            /// <param name="jobsActive">number of active jobs</param>
            /// <param name="jobsComplete">number of completed jobs</param>
            /// <param name="jobsTotal">total number of jobs</param>
            /// <param name="alarm">printer status</param>
            /// <param name="errorValue">printer error value</param>
            /// <param name="status">printer status</param>
            public void UpdatePrinterStatus(string arg, short jobsPending, short jobsActive, int jobsComplete, int jobsTotal, short alarm, int errorValue, string status)
            {
                // Stays 0 until the lookup succeeds; a lookup result of 0 is what signals an
                // unknown printer.
                int printerID = 0;
                try
                {
                    // Resolves the printer name to its database ID, passing true as the second
                    // argument, as every name-based update in this class except UpdatePrinterGroup
                    // does.
                    printerID = _DAL.GetPrinterID(arg, true);
                    // An ID of 0 means no such printer. Throwing inside the try sends the error
                    // through the catch below, so it is logged once and then still reaches the
                    // caller.
                    if (printerID == 0)
                        throw new ArgumentException ("Printer [" + arg + "] not found");

                    // This overload passes null as the final argument to the data layer, while the
                    // longer overload passes laminator status and an online flag in those places.
                    _DAL.UpdatePrinterStatus (printerID, jobsPending, jobsActive, jobsComplete
                        , jobsTotal, alarm, errorValue, status, null);

                }
                catch (Exception ex) {
                    // Logs the full exception text, stack included, at Error level before handing
                    // it on.
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    // A bare throw keeps the original stack trace, so the caller sees the same
                    // exception, for example the ArgumentException raised for an unknown name.
                    throw;
                }
            }

            /// <summary>
            /// Updates the printer status
            /// </summary>
            /// <param name="arg"></param>
            /// <param name="jobsPending"></param>
            /// <param name="jobsActive"></param>
            /// <param name="jobsComplete"></param>
            /// <param name="jobsTotal"></param>
            /// <param name="alarm"></param>
            /// <param name="errorValue"></param>
            /// <param name="status"></param>
            /// <param name="laminatorStatus"></param>
            /// <param name="online"></param>
            public void UpdatePrinterStatus(string arg ,short jobsPending, short jobsActive, int jobsComplete, int jobsTotal
                , short alarm, int errorValue, string status, string laminatorStatus, bool online)
            {
                int printerID = 0;
                try
                {

                    // Same name-to-ID lookup and zero check as the shorter overload; no status
                    // value is written when the printer is unknown.
                    printerID = _DAL.GetPrinterID(arg, true);
                    if (printerID == 0)
                        throw new ArgumentException ("Printer [" + arg + "] not found");

                    // The data layer takes the online flag as an integer, 1 for true and 0 for
                    // false.
                    int nOnline = online ? 1 : 0;

                    // Writes job counters, alarm, error value, status text, laminator status and
                    // the online integer for the resolved ID in a single call.
                    _DAL.UpdatePrinterStatus (printerID, jobsPending, jobsActive, jobsComplete
                        , jobsTotal, alarm, errorValue, status, laminatorStatus, nOnline);
                }
                catch (Exception ex) {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Updates the printer status
            /// </summary>
            /// <param name="arg"></param> 
            /// <param name="alarm"></param>
            /// <param name="errorValue"></param>
            /// <param name="status"></param>
            public void UpdatePrinterStatus(string arg, short alarm, int errorValue, string status)
            {
                int printerID = 0;
                try
                {
                    // The lookup runs before any write, so an unknown name never reaches the data
                    // layer's status update.
                    printerID = _DAL.GetPrinterID(arg, true);
                    if (printerID == 0)
                        throw new ArgumentException ("Printer [" + arg + "] not found");

                    // This four-value overload passes no job counts to the data layer, only alarm,
                    // error value and status.
                    _DAL.UpdatePrinterStatus (printerID, alarm, errorValue, status);
                }
                catch (Exception ex) {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Updates the version info for the printer
            /// </summary>
            /// <param name="arg">printer name</param>
            /// <param name="firmwareVer">firmware version</param>
            /// <param name="mabVer">MAB version</param>
            public void UpdatePrinterVersionInfo(string arg, string firmwareVer, string mabVer)
            {
                int printerID = 0;
                try
                {
                    // Resolves the name to an ID; 0 stops the call with an ArgumentException
                    // before any version string is written.
                    printerID = _DAL.GetPrinterID(arg, true);
                    if (printerID == 0)
                        throw new ArgumentException ("Printer [" + arg + "] not found");

                    // Passes only firmware and MAB versions; the longer overloads add further
                    // version strings to the same kind of call.
                    _DAL.UpdatePrinterVersionInfo (printerID, firmwareVer, mabVer);
                }
                catch (Exception ex) {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Updates the version info for the printer
            /// </summary>
            /// <param name="arg"></param>
            /// <param name="firmwareVer"></param>
            /// <param name="hcbVer"></param>
            /// <param name="mabVer"></param>
            public void UpdatePrinterVersionInfo(string arg, string firmwareVer, string hcbVer, string mabVer)
            {
                int printerID = 0;
                try
                {
                    // Same lookup and zero check as the other version overloads.
                    printerID = _DAL.GetPrinterID(arg, true);
                    if (printerID == 0)
                        throw new ArgumentException ("Printer [" + arg + "] not found");

                    // Adds the hcbVer string between firmware and MAB versions.
                    _DAL.UpdatePrinterVersionInfo (printerID, firmwareVer, hcbVer, mabVer);
                }
                catch (Exception ex) {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Updates the version info for the printer
            /// </summary>
            /// <param name="arg"></param>
            /// <param name="firmwareVer"></param>
            /// <param name="hcbVer"></param>
            /// <param name="mabVer"></param>
            /// <param name="lamVer"></param>
            /// <param name="lamMABVer"></param>
            public void UpdatePrinterVersionInfo(string arg, string firmwareVer, string hcbVer, string mabVer, string lamVer, string lamMABVer)
            {
                int printerID = 0;
                try
                {
                    printerID = _DAL.GetPrinterID(arg, true);
                    // An unknown printer stops here, before any of the five version strings is
                    // written.
                    if (printerID == 0)
                        throw new ArgumentException ("Printer [" + arg + "] not found");

                    // Writes all five version strings, including the two laminator ones, for the
                    // resolved ID in one call.
                    _DAL.UpdatePrinterVersionInfo (printerID, firmwareVer, hcbVer, mabVer, lamVer, lamMABVer);
                }
                catch (Exception ex) {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Updates the database with printer media stats
            /// </summary>
            /// <param name="arg"></param>
            /// <param name="ribbonDesc"></param>
            /// <param name="ribbonPanelsInitial"></param>
            /// <param name="ribbonpanelsRemaining"></param>
            public void UpdatePrinterMedia(string arg, string ribbonDesc, int ribbonPanelsInitial, int ribbonpanelsRemaining)
            {
                int printerID = 0;

                try
                {
                    // The ID from this lookup is the one used for the write below.
                    printerID = _DAL.GetPrinterID(arg, true);
                    if (printerID == 0)
                        throw new ArgumentException ("Printer [" + arg + "] not found");

                    // A freshly created rec starts with printerID 0, so it only turns positive if
                    // GetMediaRec fills it from a stored media record.
                    GallaVo.ObroRio.PRINTER_MEDIA_REC rec = new PRINTER_MEDIA_REC();
                    // Looks the record up by printer name, not by the ID found above.
                    GetMediaRec(arg, ref rec);

                    // Chooses update when a media record was found and create otherwise. The write
                    // always uses printerID from the name lookup, never rec.printerID.
                    if (rec.printerID > 0)
                        _DAL.UpdatePrinterMedia(printerID, ribbonDesc, ribbonPanelsInitial, ribbonpanelsRemaining);
                    else
                        _DAL.createPrinterMedia(printerID, ribbonDesc, ribbonPanelsInitial, ribbonpanelsRemaining);
                    
                }
                catch (Exception ex) {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Updates the database with printer media stats
            /// </summary>
            /// <param name="arg"></param>
            /// <param name="ribbonDesc"></param>
            /// <param name="ribbonPanelsInitial"></param>
            /// <param name="ribbonpanelsRemaining"></param>
            /// <param name="filmDesc"></param>
            /// <param name="filmPanelsInitial"></param>
            /// <param name="filmPanelsRemaining"></param>
            /// <param name="filmTopTemp"></param>
            /// <param name="filmBotTemp"></param>
            public void UpdatePrinterMedia(string arg, string ribbonDesc, int ribbonPanelsInitial, int ribbonpanelsRemaining
                , string filmDesc, int filmPanelsInitial, int filmPanelsRemaining, double filmTopTemp, double filmBotTemp)
            {
                int printerID = 0;
                try
                {
                    // Same ID lookup and zero check as the ribbon-only overload.
                    printerID = _DAL.GetPrinterID(arg, true);
                    if (printerID == 0)
                        throw new ArgumentException ("Printer [" + arg + "] not found");

                    // Same record lookup as the shorter overload; a positive printerID after
                    // GetMediaRec selects the update path.
                    GallaVo.ObroRio.PRINTER_MEDIA_REC rec = new PRINTER_MEDIA_REC();
                    GetMediaRec(arg, ref rec);
                    
                    // Ribbon and film values, including both film temperatures, go to the data
                    // layer together in either the update or the create call.
                    if (rec.printerID > 0)
                        _DAL.UpdatePrinterMedia(printerID, ribbonDesc, ribbonPanelsInitial, ribbonpanelsRemaining, filmDesc
                            , filmPanelsInitial, filmPanelsRemaining, filmTopTemp, filmBotTemp);
                    else
                        _DAL.createPrinterMedia (printerID, ribbonDesc, ribbonPanelsInitial, ribbonpanelsRemaining, filmDesc
                            , filmPanelsInitial, filmPanelsRemaining, filmTopTemp, filmBotTemp);
                    
                }
                catch (Exception ex) {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Updates the database with printer media stats
            /// </summary>
            /// <param name="arg"></param>
            /// <param name="ribbonDesc"></param>
            /// <param name="ribbonPanelsInitial"></param>
            /// <param name="ribbonpanelsRemaining"></param>
            /// <param name="filmDesc"></param>
            /// <param name="filmPanelsInitial"></param>
            /// <param name="filmPanelsRemaining"></param>
            /// <param name="filmTopTemp"></param>
            /// <param name="filmBotTemp"></param>
            /// <param name="lamTopDesc"></param>
            /// <param name="lamTopPanelsInitial"></param>
            /// <param name="lamTopPanelsRemaining"></param>
            /// <param name="lamBotDesc"></param>
            /// <param name="lamBotPanelsInitial"></param>
            /// <param name="lamBotPanelsRemaining"></param>
            public void UpdatePrinterMedia(string arg, string ribbonDesc, int ribbonPanelsInitial, int ribbonpanelsRemaining
                , string filmDesc, int filmPanelsInitial, int filmPanelsRemaining, double filmTopTemp, double filmBotTemp, string lamTopDesc, int lamTopPanelsInitial, int lamTopPanelsRemaining
                , string lamBotDesc, int lamBotPanelsInitial, int lamBotPanelsRemaining)
            {
                int printerID = 0;
                try
                {
                    // An unknown printer stops here, so no media record is created for it.
                    printerID = _DAL.GetPrinterID(arg, true);
                    if (printerID == 0)
                        throw new ArgumentException ("Printer [" + arg + "] not found");

                    // The existence check runs the same way for all three media overloads.
                    GallaVo.ObroRio.PRINTER_MEDIA_REC rec = new PRINTER_MEDIA_REC();
                    GetMediaRec(arg, ref rec);

                    // All fifteen values pass straight through: ribbon, film and both laminate
                    // sides are written in one update or create call.
                    if (rec.printerID > 0)
                        _DAL.UpdatePrinterMedia(printerID, ribbonDesc, ribbonPanelsInitial, ribbonpanelsRemaining, filmDesc
                            , filmPanelsInitial, filmPanelsRemaining, filmTopTemp, filmBotTemp, lamTopDesc, lamTopPanelsInitial, lamTopPanelsRemaining
                            , lamBotDesc, lamBotPanelsInitial, lamBotPanelsRemaining);
                    else
                        _DAL.createPrinterMedia(printerID, ribbonDesc, ribbonPanelsInitial, ribbonpanelsRemaining, filmDesc
                            , filmPanelsInitial, filmPanelsRemaining, filmTopTemp, filmBotTemp, lamTopDesc, lamTopPanelsInitial, lamTopPanelsRemaining
                            , lamBotDesc, lamBotPanelsInitial, lamBotPanelsRemaining);

                }
                catch (Exception ex) {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Updates the Printer model to have a new network property setting
            /// </summary>
            /// <param name="arg"></param>
            /// <param name="gateway"></param>
            /// <param name="submask"></param>
            /// <param name="macAddr"></param>
            /// <param name="dhcpEnabled"></param>
            public void UpdatePrinterNetParams(string arg, string gateway, string submask, string macAddr, bool dhcpEnabled)
            {
                int printerID = 0;
                try
                {
                    // The network settings are written only for a printer that resolves to a
                    // non-zero ID.
                    printerID = _DAL.GetPrinterID(arg, true);
                    if (printerID == 0)
                        throw new ArgumentException ("Printer [" + arg + "] not found");

                    // Reads the stored alias for this printer so the network write carries it
                    // along with the new settings.
                    string printerAlias = GetPrinterAlias(printerID);

                    // The data layer takes the DHCP flag as an integer, 1 for true and 0 for
                    // false.
                    int nDhcpEnabled = dhcpEnabled ? 1 : 0;
                    // rec starts with printerID 0, and GetNetworkRec is expected to fill it when a
                    // network record exists for this name.
                    GallaVo.ObroRio.PRINTER_NETWORK_REC rec = new PRINTER_NETWORK_REC();
                    GetNetworkRec(arg, ref rec);

                    // Updates an existing network record or creates one, in both cases keyed by
                    // the ID from the name lookup.
                    if (rec.printerID > 0)
                        _DAL.UpdatePrinterNetParams(printerID, printerAlias, gateway, submask, macAddr, nDhcpEnabled);
                    else
                        _DAL.createPrinterNet(printerID, printerAlias, gateway, submask, macAddr, nDhcpEnabled);

                }
                catch (Exception ex) {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }
            
            /// <summary>
            /// Updates the Printer model to assign the printer to a new PrinterGroup
            /// </summary>
            /// <param name="printerName"></param>
            /// <param name="groupName"></param>
            public void UpdatePrinterGroup(string printerName, string groupName)
            {
                try
                {
                    // Unlike the update methods above, this lookup uses the overload keyed by
                    // PRINTER_FIELD.PrinterName.
                    int printerID = _DAL.GetPrinterID (printerName, ObroRio.PRINTER_FIELD.PrinterName);
                    if (printerID == 0)
                        throw new ArgumentException ("Printer [" + printerName + "] not found");
                    // Resolves the group name to an ID, and the value returned here is written to
                    // the printer's GroupID field unchanged.
                    int groupID = _DAL.PrinterGroupGetID (groupName);
                    // Changes only the GroupID field of the printer row.
                    _DAL.UpdateField (printerID, PRINTER_FIELD.GroupID, groupID);

                }
                catch (Exception ex) {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }
            
            /// <summary>
            /// Gets the list of printers in the given order
            /// </summary>
            /// <param name="orderBy">field to order by</param>
            /// <param name="orderType">ascending or descending</param>
            /// <param name="printerList">reference variable</param>
            /// <returns>number of printers</returns>
            public int List(PRINTER_ORDER_BY orderBy, ObroRio.ORDER_TYPE orderType, ref ObroRio.PRINTER_LIST[] printerList)
            {
                int count = 0;
                try
                {
                    // The DataSet is disposed when this block ends, after every row has been
                    // copied out.
                    using (DataSet ds = _DAL.dsPrinterList(orderBy, orderType))
                    {
                        // When the data layer returns null, printerList keeps whatever the caller
                        // passed and the method returns 0.
                        if (ds != null)
                        {
                            // Only the first table of the DataSet is read.
                            count = ds.Tables[0].Rows.Count;
                            // Replaces the caller's array; with zero rows the caller gets an empty
                            // array and a count of 0.
                            printerList = new GallaVo.ObroRio.PRINTER_LIST[count];
                            for (int i = 0; i < count; i++)
                            {
                                printerList[i].printerID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[i]["PrinterID"]);
                                printerList[i].printerName = ds.Tables[0].Rows[i]["PrinterName"].ToString();
                                printerList[i].printerAlias = ds.Tables[0].Rows[i]["PrinterAlias"].ToString();
                                printerList[i].model = ds.Tables[0].Rows[i]["Model"].ToString();
                                // The queue name is not in the row, so it is derived from the
                                // queue ID.
                                printerList[i].queueID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[i]["QueueID"]);
                                // A new DALQueue is created and disposed for each row, so a list
                                // of n printers costs n queue-name lookups plus n group-name
                                // lookups.
                                using (DALQueue queue = new DALQueue())
                                {
                                    printerList[i].queueName = queue.GetQueueName(printerList[i].queueID);
                                }
                                printerList[i].groupID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[i]["GroupID"]);
                                // Group names are fetched one at a time through the data layer,
                                // per row.
                                printerList[i].groupName = _DAL.PrinterGroupGetName(printerList[i].groupID);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    count = 0;
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
                return count;
            }

            /// <summary>
            /// Gets the list of printers of a printer group in the given order
            /// </summary>
            /// <param name="orderBy">field to order by</param>
            /// <param name="orderType">ascending or descending</param>
            /// <param name="groupName">printer group name</param>
            /// <param name="printerList">reference variable</param>
            /// <returns>number of printers</returns>
            public int List(PRINTER_ORDER_BY orderBy, ObroRio.ORDER_TYPE orderType, string groupName, ref ObroRio.PRINTER_LIST[] printerList)
            {
                int count = 0;
                try
                {
                    // The group name is turned into an ID first, and the filtered list is then
                    // fetched by that ID.
                    int groupID = _DAL.PrinterGroupGetID(groupName);
                    using (DataSet ds = _DAL.dsPrinterList(orderBy, orderType, groupID))
                    {
                        if (ds != null)
                        {
                            count = ds.Tables[0].Rows.Count;
                            printerList = new GallaVo.ObroRio.PRINTER_LIST[count];
                            for (int i = 0; i < count; i++)
                            {
                                printerList[i].printerID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[i]["PrinterID"]);
                                printerList[i].printerName = ds.Tables[0].Rows[i]["PrinterName"].ToString();
                                printerList[i].printerAlias = ds.Tables[0].Rows[i]["PrinterAlias"].ToString();
                                printerList[i].model = ds.Tables[0].Rows[i]["Model"].ToString();
                                // This overload fills queueName from the groupName argument, so
                                // every row carries the same value and no queue lookup is made.
                                printerList[i].queueName = groupName;
                                printerList[i].groupID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[i]["GroupID"]);
                                // The group name is still read back from each row's GroupID rather
                                // than copied from the argument.
                                printerList[i].groupName = _DAL.PrinterGroupGetName(printerList[i].groupID);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    count = 0;
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
                return count;
            }

            /// <summary>
            /// Gets the list of printer records in the given order
            /// </summary>
            /// <param name="orderBy">field to order by</param>
            /// <param name="orderType">ascending or descending</param>
            /// <param name="printerList">reference variable</param>
            /// <returns>number of printers</returns>
            public int List(PRINTER_ORDER_BY orderBy, ObroRio.ORDER_TYPE orderType, ref ObroRio.PRINTER_REC[] printerList)
            {
                int count = 0;
                try
                {
                    // Delegates fully to the data layer, which fills printerList and returns the
                    // count; this method only adds logging.
                    count = _DAL.PrinterList(orderBy, orderType, ref printerList);
                }
                catch (Exception ex)
                {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
                return count;
            }

            /// <summary>
            /// Gets the list of printer media records
            /// </summary>
            /// <param name="orderType">ascending or descending</param>
            /// <param name="rec">reference variable</param>
            /// <returns>number of records</returns>
            public int MediaList(ObroRio.ORDER_TYPE orderType, ref ObroRio.PRINTER_MEDIA_REC[] rec)
            {
                int count = 0;
                try
                {
                    // Same pattern: the data layer fills rec and returns the count, and errors are
                    // logged and rethrown.
                    count = _DAL.PrinterMediaList(orderType, ref rec);
                }
                catch (Exception ex)
                {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
                return count;
            }
            
            /// <summary>
            /// Gets the list of printers that are not attached
            /// </summary>
            /// <param name="orderBy">field to order by</param>
            /// <param name="orderType">ascending or descending</param>
            /// <param name="printerList">reference variable</param>
            /// <returns>number of printers</returns>
            public int ListAvailable(PRINTER_ORDER_BY orderBy, ObroRio.ORDER_TYPE orderType, ref ObroRio.PRINTER_LIST[] printerList)
            {
                int count = 0;
                try
                {
                    // Fetches only printers the data layer reports as not attached, in the
                    // requested order.
                    using (DataSet ds = _DAL.dsPrinterListNotAttached(orderBy, orderType))
                    {
                        if (ds != null)
                        {
                            // The array is sized to the row count up front. count advances
                            // together with i, so on success it equals the number of rows.
                            printerList = new GallaVo.ObroRio.PRINTER_LIST[ds.Tables[0].Rows.Count];
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                printerList[count].printerID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[i]["PrinterID"]);
                                printerList[count].printerName = ds.Tables[0].Rows[i]["PrinterName"].ToString();
                                printerList[count].printerAlias = ds.Tables[0].Rows[i]["PrinterAlias"].ToString();
                                // count is both the write index and the return value, so it must
                                // be incremented after the three fields are filled.
                                ++count;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    count = 0;
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
                return count;
            }
            
            /// <summary>
            /// Adds new printer group if it does not exist
            /// </summary>
            /// <param name="groupName"></param>
            /// <param name="groupType"></param>
            public void PrinterGroupAdd(string groupName, string groupType)
            {
                try
                {
                    // Only the exact empty string is rejected here; any other value goes on to the
                    // existence check.
                    if (groupName == "")
                        throw new ArgumentException ("Group Name is empty");
                    // PrinterGroupExists returns false when its lookup throws, so a failed lookup
                    // lets the add go ahead to the create call.
                    if (PrinterGroupExists (groupName))
                        throw new ArgumentException ("Group Name [" + groupName + "] already in use");
                    // The create call reports failure through its bool result, and false is turned
                    // into an exception so callers see a single error path.
                    if (!_DAL.CreatePrinterGroup(groupName, groupType))
                        throw new ArgumentException ("Add Group Failed");
                        
                }
                catch (Exception ex)
                {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Deletes printer group
            /// </summary>
            /// <param name="groupName"></param>
            public void PrinterGroupDelete(string groupName)
            {
                try
                {
                    // A result of 0 means the name matched no group.
                    int groupID = _DAL.PrinterGroupGetID(groupName);
                    if (groupID == 0)
                        throw new ArgumentException (groupName + " not found");
                    // Deletes by ID, only after the name has resolved to a non-zero ID.
                    _DAL.DeletePrinterGroup (groupID);
                }
                catch (Exception ex)
                {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Checks to see if a particular group name exists
            /// </summary>
            /// <param name="groupName"></param>
            /// <returns>true/ false depending on group name existing</returns>
            public bool PrinterGroupExists(string groupName)
            {
                bool exists = false;

                try
                {
                    // Forwards to the data layer's own existence check.
                    exists = _DAL.PrinterGroupExists(groupName);
                }
                catch
                {
                    // Any exception from the data layer is swallowed and reported as false without
                    // logging, so callers cannot tell a missing group from a failed lookup.
                    exists = false;
                }
                return exists;
            }

            /// <summary>
            /// Set GroupType for a printer group.
            /// </summary>
            /// <param name="groupName">The group name</param>
            /// <param name="groupType">The GroupType for the printer group</param>
            /// <returns>True if successful false otherwise.</returns>
            public bool PrinterGroupSetType(string groupName, string groupType)
            {
                bool retval = false;

                try
                {
                    // Returns true only when the data layer's result is above zero. A result of 0
                    // gives false without an exception, while a thrown exception is logged and
                    // rethrown.
                    if (_DAL.SetType(groupName, groupType) > 0)
                        retval = true;
                }
                catch (Exception ex)
                {
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }

                return retval;
            }

            /// <summary>
            /// Get GroupType for a printer group.
            /// </summary>
            /// <param name="groupName">The group name</param>
            /// <returns>The GroupType for the printer group.</returns>
            public string PrinterGroupGetType(string groupName)
            {
                string retval = "";
                try
                {
                    // The name must resolve to a non-zero ID before the type is read.
                    int groupID = _DAL.PrinterGroupGetID(groupName);
                    if (groupID == 0)
                        throw new ArgumentException("Printer Group [" + groupName + "] not found");
                    // Reads the stored type string by group ID.
                    retval = _DAL.PrinterGroupGetType(groupID);
                }
                catch (Exception ex)
                {
                    retval = "";
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }

                return retval;
            }

            /// <summary>
            /// Checks to see if the default group is in use
            /// </summary>
            /// <returns>true/ false depending on the default group being in use</returns>
            public bool DefaultGroupInUse()
            {
                bool retval = false;
                try
                {
                    // Forwards to the data layer; the catch below maps any exception to false
                    // without logging.
                    retval = _DAL.DefaultGroupInUse();
                }
                catch
                {
                    retval = false;
                }
                return retval;
            }
           
            /// <summary>
            /// Returns all printer groups.
            /// </summary>
            /// <param name="orderType">unimplemented</param>
            /// <param name="groupList">ref PRINTERGROUP_LIST[]</param>
            /// <returns>the number of groups</returns>
            public int PrinterGroupList(ObroRio.ORDER_TYPE orderType, ref ObroRio.PRINTERGROUP_LIST[] groupList)
            {
                int retval = 0;
                try
                {
                    // orderType is not passed on, so the order is whatever the data layer returns.
                    using (DataSet ds = _DAL.dsPrinterGroupList())
                    {
                        if (ds != null)
                        {
                            retval = ds.Tables[0].Rows.Count;
                            // The array is allocated only when there is at least one row. With
                            // zero rows the caller's array is left untouched and 0 is returned.
                            if (retval > 0)
                                groupList = new GallaVo.ObroRio.PRINTERGROUP_LIST[retval];
                            for (int i = 0; i < retval; ++i)
                            {
                                // Each row supplies ID, name and type, converted field by field.
                                groupList[i].groupID = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[i]["GroupID"]);
                                groupList[i].groupName = ds.Tables[0].Rows[i]["GroupName"].ToString();
                                groupList[i].groupType = ds.Tables[0].Rows[i]["GroupType"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    retval = 0;
                    // groupList is a ref parameter, so setting it to null here is visible to the
                    // caller even though the exception is rethrown.
                    groupList = null;
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
                return retval;
            }

            /// <summary>
            /// Gets all in use printer groups
            /// </summary>
            /// <param name="list">out ArrayList with resutls</param>
            /// <returns>number of results</returns>
            public int PrinterGroupListInUse(out ArrayList list)
            {
                int count = 0;
                // The list is created before the query, so a null DataSet or zero rows gives an
                // empty list and a return of 0.
                list = new ArrayList ();
                try
                {
                    using (DataSet ds = _DAL.dsPrinterGroupListInUse())
                    {
                        if (ds != null)
                        {
                            count = ds.Tables[0].Rows.Count;
                            for (int i = 0; i < count; ++i)
                            {
                                // Only group names are collected, as strings, in row order.
                                list.Add (ds.Tables[0].Rows[i]["GroupName"].ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    count = 0;
                    // On failure the out list is set to null before the rethrow.
                    list = null;
                    GallaVo.ObroRio.Logger.WriteToLog(ex.ToString(), GallaVo.ObroRio.Logger.LogLevel.Error);
                    throw;
                }
                return count;
            }

            /// <summary>
            /// Dispose any created objects.
            /// </summary>
            public void Dispose()
            {
                // Both references are checked for null and cleared after release, so a second
                // Dispose does not disconnect or dispose again.
                if (_sdk != null)
                {
                    // Disconnects before the reference is dropped.
                    _sdk.Disconnect();
                    _sdk = null;
                }
                if (_DAL != null)
                {
                    // Disposes the data-access object; any later call on this instance finds _DAL
                    // null and throws.
                    _DAL.Dispose();
                    _DAL = null;
                }

                // Tells the runtime not to run a finalizer for this object, since its resources
                // are released here.
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Disposes BLLPrinter
            /// </summary>
            void IDisposable.Dispose()
            {
                // Calls through IDisposable, such as a using block, reach this explicit
                // implementation, which forwards to the public Dispose so both paths release the
                // same resources.
                this.Dispose();
                GC.SuppressFinalize(this);
            }
        }
    }
}
