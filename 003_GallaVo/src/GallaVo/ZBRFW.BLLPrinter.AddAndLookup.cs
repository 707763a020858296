/*
 * Business-logic layer for printer records: it registers a card printer by connecting to it
 * through a model-specific SDK wrapper. It reads the printer's device, version, status, media and
 * network data and writes them through DALPrinter inside one transaction, and it also offers
 * lookups and field updates on the stored records. Add validates its input, connects, then either
 * creates the printer row or reuses a matching existing one; the media and network rows are
 * created or updated depending on whether a stored row for that printer ID is found. Most methods
 * share the single _DAL instance, while a few open their own DALPrinter, DALQueue, DALAlert or
 * DALMedia for one call and dispose it afterwards. Lookups take a printer name, an alias or, for
 * GetRec and its two siblings, a numeric ID, and an ID of 0 from the DAL is treated as not found.
 * Most public methods log an exception and rethrow it, but PrinterAliasExists and GetPrinterCount
 * swallow failures and return false or 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

using GallaVo.ObroRio;

using DRAVIREX;
using EVVIFEN;
using static EVVIFEN.MELVARIO;

namespace GallaVo
{
    [ClassInterface(ClassInterfaceType.None)]
    [Browsable(false)]
    public partial class ZBRFW
    {
        public partial class BLLPrinterOps : IDisposable
        {
            /// <summary>
            /// Explicit IDisposable implementation, so disposing through the interface (for example
            /// at the end of a using block) reaches the class's own Dispose method. Suppressing
            /// finalization afterwards tells the garbage collector not to queue the object for
            /// finalization once it has been disposed.
            /// </summary>
            void IDisposable.Dispose()
            {
                this.Dispose();
                GC.SuppressFinalize(this);
            }
        }

        public partial class BLLPrinter : IDisposable
        {
            #region Private Fields
            /// <summary>
            /// Data-access object for printer rows, created once per instance in the constructor
            /// and shared by most methods here. It also carries the transaction that Add opens,
            /// tests with IsTransactionValid, and then commits or rolls back, so calls on it inside
            /// Add belong to that transaction.
            /// </summary>
            private DALPrinter _DAL;
            private IZBRSDK _sdk;
            #endregion Private Fields

            #region CTor/DTor
            /// <summary>
            /// Logging is set up before the DAL is created, and the methods below report their
            /// failures through Logger before rethrowing.
            /// </summary>
            public BLLPrinter()
            {
                InitLogger.Init();
                _DAL = new DALPrinter();
            }

            /// <summary>
            /// Finalizer that calls Dispose when an instance is collected without having been
            /// disposed explicitly.
            /// </summary>
            ~BLLPrinter()
            {
                Dispose();
            }
            #endregion CTor/DTor


            #region Public Methods

            /// <summary>
            /// Updates existing printer records of the first available printer record.
            /// </summary>
            /// <param name="printerAlias"></param>
            public void Status(out string printerAlias)
            {
                // Assigned up front so the caller gets an empty alias when the DAL has no printer
                // due for a status refresh.
                printerAlias = "";
                try
                {
                    // The DAL decides which printer is next for a status pass, and that alias is
                    // handed back to the caller through the out parameter.
                    printerAlias = _DAL.GetNextPrinterForStatus();

                    int printerID = _DAL.GetPrinterID(printerAlias);
                    // An empty alias means no printer is due, and no record is read or written.
                    if (printerAlias != "")
                    {
                        PRINTER_REC prec = new PRINTER_REC();
                        _DAL.GetPrinterRec(printerID, ref prec);

                        // The values passed on come from the stored printer record, not from a
                        // live SDK query made in this method.
                        UpdatePrinterStatus(printerAlias,
                            prec.jobsPending,
                            prec.jobsActive,
                            prec.jobsComplete,
                            prec.jobsTotal,
                            prec.alarmValue,
                            prec.errorValue,
                            prec.status);

                        // The status date is stamped only after UpdatePrinterStatus returns. If
                        // that call throws, the date stays as it was and the exception is logged
                        // and rethrown.
                        _DAL.SetStatusDate(printerID);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged with the full exception text and rethrown unchanged, the
                    // pattern most public methods in this class follow.
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Adds/updates printer records
            /// </summary>
            /// <param name="printerAlias"></param>
            /// <param name="printerName"></param>
            /// <param name="printerModel"></param>
            public void Add(string printerAlias, string printerName, string printerModel)
            {
                // Convenience overload that registers a printer with no group name, no alert
                // contact and alerts disabled, passing string.Empty for both names to the full
                // overload.
                Add(printerAlias, printerName, printerModel, string.Empty, string.Empty, false);
            }

            /// <summary>
            /// Adds/updates printer records
            /// </summary>
            /// <param name="printerAlias"></param>
            /// <param name="printerName"></param>
            /// <param name="printerModel"></param>
            /// <param name="groupName"></param>
            /// <param name="alertContact"></param>
            /// <param name="alertEnabled"></param>
            public void Add(string printerAlias, string printerName, string printerModel, string groupName, string alertContact, bool alertEnabled)
            {
                // Declared outside the try so the finally block can dispose whichever SDK wrapper
                // was created, even when a later step throws.
                IZBRSDK sdk = null;
                try
                {
                    // Only the exact empty string is rejected here. Each of these checks throws
                    // before any printer connection or database write happens.
                    if (printerAlias == string.Empty)
                    {
                        throw new ArgumentException("Printer Alias is empty");
                    }

                    if (printerName == string.Empty)
                    {
                        throw new ArgumentException("PrinterName is empty");
                    }

                    // Rejects the name/alias pair when the DAL reports it as in use. The same
                    // default-argument check is exposed publicly as PrinterAliasExists.
                    if (_DAL.IsPrinterInUse(printerName, printerAlias))
                    {
                        throw new ArgumentException(string.Format("Printer Name [{0}] and/or printer alias [{1}] already in use", printerName, printerAlias));
                    }

                    // Model selection is an exact, case-sensitive comparison. Only the text "ZXP
                    // Series 3" gets the Z3SDK wrapper; every other model text, including "zxp
                    // series 3", "ZXP Series 7" or an empty string, gets Z8SDK.
                    if (printerModel == "ZXP Series 3")
                    {
                        sdk = new Z3SDK();
                    }
                    else
                    {
                        sdk = new Z8SDK();
                    }

                    // The alias is the connection target passed to the SDK, which is why
                    // addPrinterNetwork later stores the alias in the IP field. A failed connect
                    // throws before any transaction is begun.
                    if (!sdk.Connect(printerAlias, 10f))
                    {
                        throw new ArgumentException("Unable to connect to printer [" + printerAlias + "]");
                    }

                    // Integer form of the alert flag for the create path; the update path below
                    // computes the same 1/0 inline.
                    int alertEnabledValue = alertEnabled ? 1 : 0;

                    int alertContactID = 0;
                    // Group and alert contact IDs are resolved from their names before any write.
                    // With the short Add overload both names are empty strings, and whatever ID
                    // the DAL returns for them is stored as is.
                    int printerGroupID = _DAL.PrinterGroupGetID(groupName);

                    // Get Alert Contact ID
                    using (DALAlert dalAlert = new DALAlert())
                        alertContactID = dalAlert.GetAlertContactID(alertContact);

                    // A transaction is begun only when none is open on _DAL. The commit further
                    // down then commits whichever transaction is open, so the header, version,
                    // status, media and network writes for this printer are applied together.
                    if (!_DAL.IsTransactionValid())
                    {
                        _DAL.BeginTransaction();
                    }
                    {
                        // The bare braces only limit the scope of printerID and update.
                        int printerID = 0;
                        bool update = false;

                        // This second in-use check passes false as the third argument. A match
                        // found here is one the earlier check did not report, because that check
                        // would already have thrown, so such a record is reused instead of a new
                        // one being created.
                        if (_DAL.IsPrinterInUse(printerName, printerAlias, false))
                        {
                            //  record exists -- Update record
                            printerID = _DAL.GetPrinterID(printerAlias, false);
                            // Clears the reused record's DeleteDate before its header and alert
                            // fields are overwritten with the values from this call.
                            _DAL.ClearDate(printerID, JOB_DATE.DeleteDate);
                            _DAL.UpdatePrinterHeader(printerID, printerName, printerModel, printerGroupID);
                            _DAL.UpdateAlert(printerID, alertContactID, alertEnabled ? 1 : 0);

                            // The update flag selects update over create for the media and network
                            // rows, and it skips the BLLID step after the commit.
                            update = true;
                        }
                        else
                        {
                            // New printer: the record is built from a live read of device,
                            // card-encoder, counter and memory data. The ID returned by the DAL
                            // drives every later write in this method.
                            printerID = addPrinterDetail(sdk, printerAlias, printerName, printerModel, printerGroupID, alertContactID, alertEnabledValue);
                        }

                        // Version and status are written on both paths. These helpers always call
                        // update-style DAL methods with the printer ID rather than choosing
                        // between create and update.
                        addPrinterVersion(sdk, printerID);
                        addPrinterStatus(sdk, printerID);

                        {
                            // Starts from the outer update flag. The stored media record can only
                            // turn it into a create and never turns a new printer into an update.
                            bool media_update = update;
                            PRINTER_MEDIA_REC media_rec = new PRINTER_MEDIA_REC();
                            try
                            {
                                // A failed read is logged and swallowed, so a printer with no
                                // media row can still be registered.
                                _DAL.GetPrinterMediaRec(printerID, ref media_rec);
                            }
                            catch (Exception ex)
                            {
                                ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                                // do nothing 
                            }
                            finally
                            {
                                // unable to get message from DAL will be treated as a new record to add 
                                if (media_rec.printerID != printerID)
                                {
                                    media_update = false;
                                }

                                // Because this call sits in finally, it runs whether the read
                                // succeeded or threw. An exception from addPrinterMedia itself is
                                // not caught here; it reaches the outer catch, which rolls the
                                // transaction back.
                                addPrinterMedia(sdk, printerID, printerModel, media_update);
                            }
                        }
                        {
                            // Same read-then-decide pattern as the media block, applied to the
                            // printer's network row.
                            bool net_update = update;
                            PRINTER_NETWORK_REC net_rec = new PRINTER_NETWORK_REC();
                            try
                            {
                                _DAL.GetPrinterNetworkRec(printerID, ref net_rec);
                            }
                            catch (Exception ex)
                            {
                                ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                                // do nothing, not an error 
                            }
                            finally
                            {
                                // unable to get printer net rec will be treated as a new record to add 
                                if (net_rec.printerID != printerID)
                                {
                                    net_update = false;
                                }

                                // Runs after the network read whether or not that read threw,
                                // using the flag as corrected just above.
                                addPrinterNetwork(sdk, printerID, net_update);
                            }
                        }
                        // Commits only while IsTransactionValid reports an open transaction on
                        // _DAL.
                        if (_DAL.IsTransactionValid())
                        {
                            _DAL.CommitTransaction();
                            // Only a newly created printer triggers BLLID.UpdatePrinterID. It runs
                            // after the commit, so if it fails, the catch below logs and rethrows
                            // the error while the printer rows have already been committed.
                            if (!update)
                            { 
                                using (ZBRFW.BLLID id = new ZBRFW.BLLID())
                                    id.UpdatePrinterID();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A rollback is attempted only while a transaction is open. Failures in
                    // validation, connect or the ID lookups happen before BeginTransaction is
                    // reached.
                    if (_DAL.IsTransactionValid())
                    {
                        _DAL.RollbackTransaction();
                    }

                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    // The SDK wrapper is disposed on every exit, success or failure, so each call
                    // to Add opens and releases its own printer connection.
                    if (sdk != null)
                    {
                        sdk.Dispose();
                        sdk = null;
                    }
                }
            }
            /// <summary>
            /// Reads the data for a new printer row from the connected SDK: device info, smart-card
            /// and magnetic encoder configuration, card counters and memory. It then creates the
            /// row and returns the ID that createPrinter gives back. Any SDK or DAL failure is
            /// logged and rethrown, which makes Add roll back its transaction.
            /// </summary>
            private int addPrinterDetail(IZBRSDK sdk,
                                         string printerAlias,
                                         string printerName,
                                         string printerModel,
                                         int groupID,
                                         int alertContactID,
                                         int alertEnabled)
            {
                int printerID = 0;

                try
                {
                    DeviceInfoStruct deviceInfo = new DeviceInfoStruct();
                    sdk.GetDeviceInfo(ref deviceInfo);

                    SmartCardConfigStruct scs = new SmartCardConfigStruct();
                    sdk.GetSmartCardConfiguration(ref scs);

                    // An encoder counts as present when its reported string is non-empty. For
                    // example, contact "" gives 0 and any text gives 1.
                    int contactEnabled = scs.contact == string.Empty ? 0 : 1;
                    int contactlessEnabled = scs.contactless == string.Empty ? 0 : 1;

                    MagConfigStruct mcs = new MagConfigStruct();
                    sdk.GetMagneticEncoderConfiguration(ref mcs);

                    // Lowercasing makes the comparison case-insensitive: "None" or "NONE" gives
                    // headPresent 0, and any other text gives 1.
                    int headPresent = mcs.headType.ToLower() == "none" ? 0 : 1;
                    int headType = 0;
                    // Enum.IsDefined with a string compares member names exactly and
                    // case-sensitively. headType is therefore set only when mcs.headType spells a
                    // MAG_ENCODING_TYPE name exactly, and any other text leaves it at 0 without
                    // calling Enum.Parse.
                    if (Enum.IsDefined(typeof(MAG_ENCODING_TYPE), mcs.headType))
                    {
                        headType = (int)Enum.Parse(typeof(MAG_ENCODING_TYPE), mcs.headType, true);
                    }

                    int cardsPrinted = sdk.GetTotalCardCount();

                    // -1 marks a printer without a laminator, which keeps it apart from a real
                    // laminated-card count of 0.
                    int cardsLaminated = -1;
                    // no sdk support for non laminator printers
                    if (sdk.HasLaminator)
                    {
                        cardsLaminated = sdk.GetCardsLaminated();
                    }

                    int availableMemory = 0;
                    int totalMemory = 0;
                    sdk.GetAvailableMemory(out availableMemory, out totalMemory);

                    // The serial number comes from the device info read above. Group, alert and
                    // model values are the ones Add already resolved or received.
                    printerID = _DAL.createPrinter(printerAlias,
                                                   printerName,
                                                   printerModel,
                                                   groupID,
                                                   alertContactID,
                                                   alertEnabled,
                                                   deviceInfo.serialNumber,
                                                   headPresent,
                                                   headType,
                                                   contactEnabled,
                                                   contactlessEnabled,
                                                   cardsPrinted,
                                                   cardsLaminated,
                                                   availableMemory);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return printerID;
            }
            /// <summary>
            /// Writes version strings using a DAL overload chosen by SDK type and laminator
            /// presence. A Z8 with a laminator sends five values, a Z8 without one sends firmware,
            /// heater and media versions, and a Z3 sends only firmware and media versions. Types
            /// are compared exactly with GetType, so an SDK object of any other type writes
            /// nothing.
            /// </summary>
            private void addPrinterVersion(IZBRSDK sdk, int printerID)
            {
                DeviceInfoStruct dis = new DeviceInfoStruct();
                sdk.GetDeviceInfo(ref dis);

                LAMINATOR_PARAMS lp = new LAMINATOR_PARAMS();
                if (sdk.HasLaminator)
                {
                    // lp stays as constructed when there is no laminator. It is read only in the
                    // Z8-with-laminator branch, so its unfilled fields are never written.
                    sdk.GetLaminatorFirmware(ref lp);
                }

                if (sdk.GetType() == typeof(Z8SDK))
                {
                    if (sdk.HasLaminator)
                    {
                        _DAL.UpdatePrinterVersionInfo(printerID,
                                                      dis.fwVersion,
                                                      dis.heaterVersion,
                                                      dis.mediaVersion,
                                                      lp.firmWareVersion,
                                                      lp.mediaVersion);
                    }
                    else
                    {
                        _DAL.UpdatePrinterVersionInfo(printerID,
                                                      dis.fwVersion,
                                                      dis.heaterVersion,
                                                      dis.mediaVersion);
                    }
                }
                else if (sdk.GetType() == typeof(Z3SDK))
                {
                    _DAL.UpdatePrinterVersionInfo(printerID,
                                                  dis.fwVersion,
                                                  dis.mediaVersion);
                }
            }
            /// <summary>
            /// Reads live job counts, error and status values from the SDK, plus the laminator
            /// status text, and writes them for the printer. The alarm value is taken from the
            /// SDK's alarm property rather than from the status struct.
            /// </summary>
            private void addPrinterStatus(IZBRSDK sdk, int printerID)
            {
                try
                {
                    PrinterStatusStruct ps = new PrinterStatusStruct();
                    sdk.GetPrinterStatus(ref ps);

                    // Printers without a laminator get an empty laminator status string written.
                    string laminatorStatus = string.Empty;
                    if (sdk.HasLaminator)
                    {
                        sdk.GetLaminatorStatus(out laminatorStatus);
                    }

                    // The DAL takes short for the pending and active counts. Unless the build
                    // enables overflow checking, the explicit cast wraps values above 32767; for
                    // example, 40000 would be written as -25536.
                    _DAL.UpdatePrinterStatus(printerID,
                                             (short)ps.jobsPending,
                                             (short)ps.jobsActive,
                                             ps.jobsComplete,
                                             ps.jobsTotal,
                                             sdk.alarm,
                                             ps.error,
                                             ps.status,
                                             laminatorStatus);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            /// <summary>
            /// Reads ribbon, film and laminate parameters as far as the printer supports them and
            /// creates or updates the media row. The DAL overload depends on exact SDK type and
            /// laminator presence, and the update flag picks between create and update with
            /// identical arguments. A Z3 stores ribbon data only, a Z8 adds film, and a Z8 with a
            /// laminator also adds top and bottom laminate.
            /// </summary>
            private void addPrinterMedia(IZBRSDK sdk, int printerID, string printerModel, bool update)
            {
                try
                {
                    RIBBON_PARAMS ribbonParams = new RIBBON_PARAMS();
                    sdk.GetRibbonParameters(ref ribbonParams);

                    // z8 non-laminator printer doesn't support FilmParameters
                    // check for any 8 model printers
                    FILM_PARAMS filmParams = new FILM_PARAMS();
                    // Film parameters are read only for a Z8SDK whose model text contains the
                    // character 8 anywhere. "ZXP Series 7", which also gets a Z8SDK in Add, skips
                    // the read and sends a freshly constructed FILM_PARAMS to the DAL.
                    if (sdk.GetType() == typeof(Z8SDK) &&
                        Regex.IsMatch(printerModel, "8"))
                    {
                        sdk.GetFilmParameters(ref filmParams);
                    }

                    // Both laminate structs stay freshly constructed unless a laminator is
                    // present. They are passed to the DAL only in the Z8-with-laminator branch.
                    LAMINATE_PARAMS laminateTop = new LAMINATE_PARAMS();
                    LAMINATE_PARAMS laminateBottom = new LAMINATE_PARAMS();

                    bool hasLaminator = sdk.HasLaminator;
                    // severe bug in Z8 SDK for non-laminator printers -- 
                    // GetLaminateParameters crashes the SDK with an invalid memory reference
                    if (hasLaminator)
                    {
                        // true fills laminateTop and false fills laminateBottom, and each struct
                        // is sent to the DAL in the matching top or bottom arguments.
                        sdk.GetLaminateParameters(true, ref laminateTop);
                        sdk.GetLaminateParameters(false, ref laminateBottom);
                    }

                    if (sdk.GetType() == typeof(Z8SDK))
                    {
                        if (hasLaminator)
                        {
                            if (!update)
                            {
                                _DAL.createPrinterMedia(printerID,
                                                    ribbonParams.description,
                                                    ribbonParams.initialSize,
                                                    ribbonParams.panelsRemaining,
                                                    filmParams.description,
                                                    filmParams.initialSize,
                                                    filmParams.panelsRemaining,
                                                    filmParams.topTemp,
                                                    filmParams.bottomTemp,
                                                    laminateTop.description,
                                                    laminateTop.initialSize,
                                                    laminateTop.panelsRemaining,
                                                    laminateBottom.description,
                                                    laminateBottom.initialSize,
                                                    laminateBottom.panelsRemaining);
                            }
                            else
                            {
                                _DAL.UpdatePrinterMedia(printerID,
                                                        ribbonParams.description,
                                                        ribbonParams.initialSize,
                                                        ribbonParams.panelsRemaining,
                                                        filmParams.description,
                                                        filmParams.initialSize,
                                                        filmParams.panelsRemaining,
                                                        filmParams.topTemp,
                                                        filmParams.bottomTemp,
                                                        laminateTop.description,
                                                        laminateTop.initialSize,
                                                        laminateTop.panelsRemaining,
                                                        laminateBottom.description,
                                                        laminateBottom.initialSize,
                                                        laminateBottom.panelsRemaining);
                            }
                        }
                        else
                        {
                            // Z8 without a laminator: ribbon and film values only.
                            if (!update)
                            {
                                _DAL.createPrinterMedia(printerID,
                                                        ribbonParams.description,
                                                        ribbonParams.initialSize,
                                                        ribbonParams.panelsRemaining,
                                                        filmParams.description,
                                                        filmParams.initialSize,
                                                        filmParams.panelsRemaining,
                                                        filmParams.topTemp,
                                                        filmParams.bottomTemp);
                            }
                            else
                            {
                                _DAL.UpdatePrinterMedia(printerID,
                                                        ribbonParams.description,
                                                        ribbonParams.initialSize,
                                                        ribbonParams.panelsRemaining,
                                                        filmParams.description,
                                                        filmParams.initialSize,
                                                        filmParams.panelsRemaining,
                                                        filmParams.topTemp,
                                                        filmParams.bottomTemp);
                            }
                        }
                    }
                    else if (sdk.GetType() == typeof(Z3SDK))
                    {
                        // Z3: ribbon values only, so film and laminate data are never stored for
                        // this type.
                        if (!update)
                        {
                            _DAL.createPrinterMedia(printerID,
                                                    ribbonParams.description,
                                                    ribbonParams.initialSize,
                                                    ribbonParams.panelsRemaining);
                        }
                        else
                        {
                            _DAL.UpdatePrinterMedia(printerID,
                                                    ribbonParams.description,
                                                    ribbonParams.initialSize,
                                                    ribbonParams.panelsRemaining);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            /// <summary>
            /// Reads gateway, subnet mask, MAC and DHCP flag from the SDK and writes them with the
            /// printer's alias in the IP field. The update flag decides whether the network row is
            /// created or updated.
            /// </summary>
            private void addPrinterNetwork(IZBRSDK sdk, int printerID, bool update)
            {
                try
                {
                    NETWORK_PARAMS networkParams = new NETWORK_PARAMS();
                    sdk.GetNetworkParameters(ref networkParams);

                    // The alias is read back through _DAL from the printer row written earlier in
                    // the same Add. Because Add connected to the printer by this alias, it is
                    // stored as the address. GetPrinterAlias throws for ID 0.
                    string ip = GetPrinterAlias(printerID);
                    // DHCP is stored as 1 or 0, like the other flags in this class.
                    int dhcpEnabled = networkParams.dhcpEnabled ? 1 : 0;

                    if (!update)
                    {
                        _DAL.createPrinterNet(printerID,
                                            ip,
                                            networkParams.gateway,
                                            networkParams.submask,
                                            networkParams.mac,
                                            dhcpEnabled);
                    }
                    else
                    {
                        _DAL.UpdatePrinterNetParams(printerID,
                                                    ip,
                                                    networkParams.gateway,
                                                    networkParams.submask,
                                                    networkParams.mac,
                                                    dhcpEnabled);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Deletes the printer from the db
            /// </summary>
            /// <param name="printerName"></param>
            public void Delete(string printerName)
            {
                try
                {
                    // The argument is matched against the PrinterName field only, so passing an
                    // alias will not find the printer. A DAL result of 0 is reported as not found.
                    int printerID = _DAL.GetPrinterID(printerName, PRINTER_FIELD.PrinterName);
                    if (printerID == 0)
                    {
                        throw new ArgumentException("Printer [" + printerName + "] not found");
                    }

                    _DAL.DeletePrinter(printerID);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            /// <summary>
            /// Assigns a printer, found by name, to a queue, also found by name, by writing the
            /// queue ID into the printer's QueueID field. The printer is checked first, so DALQueue
            /// is created only once the printer exists, and it is disposed in finally on every path
            /// after that.
            /// </summary>
            public void UpdateQueue(string printerName, string queueName)
            {
                DALQueue dalQueue = null;
                try
                {
                    int printerID = _DAL.GetPrinterID(printerName, PRINTER_FIELD.PrinterName);
                    if (printerID == 0)
                    {
                        throw new ArgumentException("Printer [" + printerName + "] not found");
                    }

                    dalQueue = new DALQueue();
                    int queueID = dalQueue.GetQueueID(queueName);
                    if (queueID == 0)
                    {
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    }

                    _DAL.UpdateField(printerID, PRINTER_FIELD.QueueID, queueID);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    if (dalQueue != null)
                    {
                        dalQueue.Dispose();
                        dalQueue = null;
                    }
                }
            }
            /// <summary>
            /// Sets a printer's alert contact and enabled flag. Only the printer lookup is checked
            /// for 0; the contact ID is passed to UpdateAlert exactly as GetAlertContactID returns
            /// it.
            /// </summary>
            public void UpdateAlert(string printerName, string alertContact, bool alertEnabled)
            {
                DALAlert dalAlert = null;
                try
                {
                    int alert = alertEnabled ? 1 : 0;

                    dalAlert = new DALAlert();
                    int alertID = dalAlert.GetAlertContactID(alertContact);

                    int printerID = _DAL.GetPrinterID(printerName, PRINTER_FIELD.PrinterName);
                    if (printerID == 0)
                    {
                        throw new ArgumentException("Printer [" + printerName + "] not found");
                    }

                    _DAL.UpdateAlert(printerID, alertID, alert);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    if (dalAlert != null)
                    {
                        dalAlert.Dispose();
                        dalAlert = null;
                    }
                }
            }

            /// <summary>
            /// Overwrites the stored hardware details of one printer with values supplied by the
            /// caller, instead of reading them from the printer as Add does. arg goes through the
            /// single-argument GetPrinterID overload, booleans become 1 or 0, and magType becomes
            /// its enum's integer value.
            /// </summary>
            public void UpdateDetail(string arg,
                                     string model,
                                     string serialNumber,
                                     bool mag,
                                     MAG_ENCODING_TYPE magType,
                                     bool contact,
                                     bool contactless,
                                     int cardsPrinted,
                                     int cardsLaminated,
                                     int ram)
            {
                try
                {
                    int printerID = _DAL.GetPrinterID(arg);
                    if (printerID == 0)
                    {
                        throw new ArgumentException("Printer [" + arg + "] not found");
                    }

                    int magEnabled = mag ? 1 : 0;
                    int contactEnabled = contact ? 1 : 0;
                    int contactlessEnabled = contactless ? 1 : 0;

                    _DAL.UpdatePrinterDetail(printerID,
                                             model,
                                             serialNumber,
                                             magEnabled,
                                             (int)magType,
                                             contactEnabled,
                                             contactlessEnabled,
                                             cardsPrinted,
                                             cardsLaminated,
                                             ram);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            /// <summary>
            /// Changes the name, model and group of an existing printer. The group name is
            /// converted to an ID with PrinterGroupGetID, the same lookup Add uses.
            /// </summary>
            public void UpdateHeader(string arg, string printerName, string printerModel, string printerGroup)
            {
                try
                {
                    int printerID = _DAL.GetPrinterID(arg);
                    if (printerID == 0)
                    {
                        throw new ArgumentException("Printer [" + arg + "] not found");
                    }

                    int printerGroupID = _DAL.PrinterGroupGetID(printerGroup);

                    _DAL.UpdatePrinterHeader(printerID, printerName, printerModel, printerGroupID);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Overload without a group: it calls the DAL's three-value UpdatePrinterHeader, which
            /// takes no group ID.
            /// </summary>
            public void UpdateHeader(string arg, string printerName, string printerModel)
            {
                try
                {
                    int printerID = _DAL.GetPrinterID(arg);
                    if (printerID == 0)
                    {
                        throw new ArgumentException("Printer [" + arg + "] not found");
                    }

                    _DAL.UpdatePrinterHeader(printerID, printerName, printerModel);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            /// <summary>
            /// Existence is checked through _DAL, but the update runs on a separate DALPrinter that
            /// is disposed at the end of the using block. That update is keyed by printerName
            /// rather than by the ID just found, and a return of 0 from it is turned into an
            /// ArgumentException.
            /// </summary>
            public void UpdatePrinterAlias(string printerName, string printerAlias)
            {
                try
                {
                    using (DALPrinter dalPrinter = new DALPrinter())
                    {
                        int printerID = _DAL.GetPrinterID(printerName);
                        if (printerID == 0)
                        {
                            throw new ArgumentException("Printer [" + printerName + "] not found");
                        }

                        int retval = dalPrinter.UpdatePrinterAlias(printerName, printerAlias);

                        if (retval == 0)
                        {
                            throw new ArgumentException("Update Printer Alias Failed");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Same shape as UpdatePrinterAlias, except that the separate DALPrinter is given the
            /// printer ID found through _DAL. The flag is stored as 1 or 0, and a return of 0 is
            /// treated as a failure.
            /// </summary>
            public void UpdatePrinterOnline(string arg, bool online)
            {
                try
                {
                    using (DALPrinter dalPrinter = new DALPrinter())
                    {
                        int printerID = _DAL.GetPrinterID(arg);
                        if (printerID == 0)
                        {
                            throw new ArgumentException("Printer [" + arg + "] not found");
                        }

                        int enabled = online ? 1 : 0;
                        int retval = dalPrinter.UpdatePrinterOnline(printerID, enabled);

                        if (retval == 0)
                        {
                            throw new ArgumentException("Set Printer Online Failed");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            /// <summary>
            /// Runs the same in-use check Add uses to reject duplicates, on its own DALPrinter. Any
            /// exception is swallowed without logging and reported as false, so a database failure
            /// looks the same as "not in use".
            /// </summary>
            public bool PrinterAliasExists(string printerName, string printerAlias)
            {
                bool retVal = false;
                try
                {
                    using (DALPrinter dalPrinter = new DALPrinter())
                    {
                        retVal = dalPrinter.IsPrinterInUse(printerName, printerAlias);
                    }
                }
                catch
                {
                    retVal = false;
                }
                return retVal;
            }
            /// <summary>
            /// Maps the stored model text of a printer, found by alias, to a short code. There are
            /// three kinds of result: "Unknown" when no printer matches, the stored value itself
            /// when it is null or empty, and otherwise one of the codes below, or string.Empty when
            /// no pattern fits.
            /// </summary>
            public string GetModel(string printerAlias)
            {
                string retVal = "Unknown";
                try
                {
                    int printerID = _DAL.GetPrinterID(printerAlias, PRINTER_FIELD.PrinterAlias);
                    if (printerID != 0)
                    {
                        PRINTER_REC rec = new PRINTER_REC();
                        _DAL.GetPrinterRec(printerID, ref rec);
                        retVal = rec.model;

                        if (!string.IsNullOrEmpty(retVal))
                        {
                            // Case is lowered and spaces are removed before matching, so "ZXP
                            // Series 8" becomes "zxpseries8" and matches series8.
                            retVal = rec.model.ToLower().Replace(" ", "");
                            // The tests run in order (series7, series8, the three Series 3
                            // spellings, then zpl), and the first match wins. For example, "ZXP3"
                            // becomes "zxp3", fails the first two tests and yields ZXP_SERIES_3.
                            if (Regex.IsMatch(retVal, @"(series7)", RegexOptions.IgnoreCase))
                            {
                                retVal = "ZXP_SERIES_7";
                            }
                            else if (Regex.IsMatch(retVal, @"(series8)", RegexOptions.IgnoreCase))
                            {
                                retVal = "ZXP_SERIES_8";
                            }
                            else if (Regex.IsMatch(retVal, @"(zxp3|zep3|series3)", RegexOptions.IgnoreCase))
                            {
                                retVal = "ZXP_SERIES_3";
                            }
                            else if (Regex.IsMatch(retVal, @"zpl", RegexOptions.IgnoreCase))
                            {
                                retVal = "ZPL";
                            }
                            else
                            {
                                // Non-empty model text that fits none of the patterns yields an
                                // empty string, which is distinct from the "Unknown" returned for
                                // a missing printer.
                                retVal = string.Empty;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    retVal = string.Empty;
                    // The log entry includes the alias that was requested, and the exception is
                    // then rethrown.
                    string msg = string.Format("Get Printer Model - (arg:{0}), Exception: {1}", printerAlias, ex.ToString());
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    throw;
                }

                return retVal;
            }
            /// <summary>
            /// Finds the printer by its PrinterName field and returns the alias from its record. An
            /// unknown name throws an ArgumentException, which is logged like any other failure.
            /// </summary>
            public string GetPrinterAlias(string printerName)
            {
                string printerAlias = "";
                try
                {
                    int printerID = 0;
                    printerID = _DAL.GetPrinterID(printerName, PRINTER_FIELD.PrinterName);
                    if (printerID == 0)
                    {
                        throw new ArgumentException("Printer [" + printerName + "] not found");
                    }

                    PRINTER_REC rec = new PRINTER_REC();
                    _DAL.GetPrinterRec(printerID, ref rec);
                    printerAlias = rec.printerAlias;
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return printerAlias;
            }
            /// <summary>
            /// ID overload, used by addPrinterNetwork. It rejects only 0 and leaves any other
            /// unknown ID to GetPrinterRec.
            /// </summary>
            public string GetPrinterAlias(int printerID)
            {
                string printerAlias = "";
                try
                {
                    if (printerID == 0)
                    {
                        throw new ArgumentException("Invalid printerID [" + printerID + "]");
                    }

                    PRINTER_REC rec = new PRINTER_REC();
                    _DAL.GetPrinterRec(printerID, ref rec);
                    printerAlias = rec.printerAlias;
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return printerAlias;
            }

            /// <summary>
            /// Reverse of GetPrinterAlias: finds the printer by its PrinterAlias field and returns
            /// the stored name.
            /// </summary>
            public string GetPrinterName(string printerAlias)
            {
                string printerName = string.Empty;
                try
                {
                    int printerID = _DAL.GetPrinterID(printerAlias, PRINTER_FIELD.PrinterAlias);
                    if (printerID == 0)
                    {
                        throw new ArgumentException("Printer [" + printerAlias + "] not found");
                    }

                    PRINTER_REC rec = new PRINTER_REC();
                    _DAL.GetPrinterRec(printerID, ref rec);
                    printerName = rec.printerName;
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return printerName;
            }

            /// <summary>
            /// A failing count query is swallowed without logging and reported as 0, the same value
            /// as when no printers are stored.
            /// </summary>
            public int GetPrinterCount()
            {
                int count = 0;
                try
                {
                    count = _DAL.GetPrinterCount();
                }
                catch
                {
                    count = 0;
                }

                return count;
            }
            /// <summary>
            /// arg may be a numeric printer ID or a name or alias. When Globals.IsInteger accepts
            /// it, for example "42", it is used directly as the ID with no lookup; otherwise it is
            /// resolved with the single-argument GetPrinterID. A printer whose name or alias
            /// IsInteger accepts is therefore read by ID, not by name.
            /// </summary>
            public void GetRec(string arg, ref PRINTER_REC rec)
            {
                try
                {
                    int printerID = 0;
                    if (Globals.IsInteger(arg))
                    {
                        printerID = System.Convert.ToInt32(arg);
                    }
                    else
                    {
                        printerID = _DAL.GetPrinterID(arg);
                    }

                    // A lookup result of 0, or the argument "0", is reported as not found.
                    if (printerID == 0)
                    {
                        throw new ArgumentException("Printer [" + arg + "] not found");
                    }

                    _DAL.GetPrinterRec(printerID, ref rec);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Same ID-or-name resolution as GetRec, reading the printer's media record instead.
            /// </summary>
            public void GetMediaRec(string arg, ref PRINTER_MEDIA_REC rec)
            {
                try
                {
                    int printerID = 0;
                    if (Globals.IsInteger(arg))
                    {
                        printerID = System.Convert.ToInt32(arg);
                    }
                    else
                    {
                        printerID = _DAL.GetPrinterID(arg);
                    }

                    if (printerID == 0)
                    {
                        throw new ArgumentException("Printer [" + arg + "] not found");
                    }

                    _DAL.GetPrinterMediaRec(printerID, ref rec);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            /// <summary>
            /// Same ID-or-name resolution as GetRec, reading the printer's network record instead.
            /// </summary>
            public void GetNetworkRec(string arg, ref PRINTER_NETWORK_REC rec)
            {
                try
                {
                    int printerID = 0;
                    if (Globals.IsInteger(arg))
                    {
                        printerID = System.Convert.ToInt32(arg);
                    }
                    else
                    {
                        printerID = _DAL.GetPrinterID(arg);
                    }

                    if (printerID == 0)
                    {
                        throw new ArgumentException("Printer [" + arg + "] not found");
                    }

                    _DAL.GetPrinterNetworkRec(printerID, ref rec);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// The answer comes from the DAL's stored state for the alias; no SDK call is made
            /// here.
            /// </summary>
            public bool IsPrinterOnline(string printerAlias)
            {
                bool retval = false;
                try
                {
                    retval = _DAL.IsPrinterOnline(printerAlias);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                return retval;
            }

            /// <summary>
            /// Hands the comparison of newErrorValue against stored state to CheckForStatusChange.
            /// A failure is logged and rethrown rather than reported as "no change".
            /// </summary>
            public bool StatusChanged(string printerAlias, int newErrorValue)
            {
                bool retval = false;
                try
                {
                    retval = _DAL.CheckForStatusChange(printerAlias, newErrorValue);
                }
                catch (Exception ex)
                {
                    retval = false;
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return retval;
            }
            /// <summary>
            /// Decides whether a printer may serve a queue by comparing the printer's record and
            /// media with the queue's model, ribbon, laminate and encoder settings. The result
            /// starts as true and only the checks below can make it false. An unknown printer or
            /// queue raises an exception rather than returning false.
            /// </summary>
            public bool MatchesQueueConfig(string arg, string queueName)
            {
                bool retValue = true;
                try
                {
                    // Get Printer Rec
                    PRINTER_REC prec = new PRINTER_REC();
                    // Both reads use the same ID-or-name resolution and throw for an unknown
                    // printer.
                    GetRec(arg, ref prec);

                    // Get Media Rec
                    PRINTER_MEDIA_REC mrec = new PRINTER_MEDIA_REC();
                    GetMediaRec(arg, ref mrec);

                    QUEUE_REC qRec = null;
                    using (DALQueue dalQ = new DALQueue())
                    {
                        int queueID = dalQ.GetQueueID(queueName);
                        // An unknown queue name throws, which the catch below logs and rethrows.
                        if (queueID == 0)
                        {
                            throw new ArgumentException("Invalid Queue");
                        }

                        qRec = new QUEUE_REC();
                        dalQ.GetQueueRec(queueID, ref qRec);
                    }
                    {
                        // The nested braces only limit the scope of the three description strings.
                        string ribbonDescr = string.Empty;
                        {
                            string bottomLaminateDescr = string.Empty;
                            {
                                string topLaminateDescr = string.Empty;
                                // The queue stores media as IDs, so they are converted to
                                // description text for comparison with the descriptions the
                                // printer reported in its media record.
                                using (DALMedia dalMedia = new DALMedia())
                                {
                                    ribbonDescr = dalMedia.GetMediaDescr(qRec.ribbonTypeID);
                                    bottomLaminateDescr = dalMedia.GetMediaDescr(qRec.lamBotID);
                                    topLaminateDescr = dalMedia.GetMediaDescr(qRec.lamTopID);
                                }

                                // The checks apply only to printers whose queueID is 0. A printer
                                // assigned to any other queue returns true with no model, media or
                                // feature comparison.
                                if (prec.queueID == 0)
                                {
                                    // Auto Configuring Printers get added to queue '0'
                                    // It's possible for an auto configuring printer's media fields to be populated with invalid data
                                    // (foreign keys).  We don't want those printers used in fulfilling custom card orders outside the
                                    // BSM.  

                                    // 1) ribbon descriptions from the printer generally won't match the validation set
                                    // 2) validation set would have 'mag','contact','contactless' features set, and the
                                    //    printer reports (properly) when false, causing validation to fail
                                    if (prec.model != qRec.model)
                                    {
                                        // The model text must match exactly, case included. The
                                        // first failing check in this chain sets false and skips
                                        // the rest.
                                        retValue = false;
                                    }
                                    else if (!validateRibbon(ribbonDescr, mrec.ribbonDescr, qRec.strict))
                                    {
                                        // validateRibbon also fails when either description is
                                        // empty, so a queue whose ribbon type resolves to no
                                        // description rejects every printer checked here.
                                        retValue = false;
                                    }
                                    else if (!string.IsNullOrEmpty(bottomLaminateDescr) && bottomLaminateDescr != mrec.lamBotDescr)
                                    {
                                        // Laminate checks are skipped when the queue's laminate ID
                                        // resolves to an empty description. Otherwise the
                                        // printer's reported description must be identical, case
                                        // included.
                                        retValue = false;
                                    }
                                    else if (!string.IsNullOrEmpty(topLaminateDescr) && topLaminateDescr != mrec.lamTopDescr)
                                    {
                                        retValue = false;
                                    }
                                    else if (qRec.mag && qRec.mag != prec.mag)
                                    {
                                        // Feature checks are one-way. A queue that requires mag
                                        // rejects a printer without it, but a printer with mag
                                        // passes a queue that does not require it. Contact and
                                        // contactless follow the same rule.
                                        retValue = false;
                                    }
                                    else if (qRec.contact && qRec.contact != prec.contact)
                                    {
                                        retValue = false;
                                    }
                                    else if (qRec.contactless && qRec.contactless != prec.contactless)
                                    {
                                        retValue = false;
                                    }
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

                return retValue;
            }
            /// <summary>
            /// Returns whether a queue ribbon (qRibDesc) matches what's loaded on the printer (prnRibDesc)
            /// </summary>
            /// <param name="qRibDesc"></param>
            /// <param name="prnRibDesc"></param>
            /// <param name="strict"></param>
            /// <returns></returns>
            private bool validateRibbon(string qRibDesc, string prnRibDesc, bool strict)
            {
                // Starts false, so a null or empty description on either side never matches.
                bool retValue = false;

                if (!string.IsNullOrEmpty(qRibDesc) && !string.IsNullOrEmpty(prnRibDesc))
                {
                    if (strict)
                    {
                        // Strict mode is a whole-string, case-insensitive match. The printer's
                        // ribbon description is escaped before use as the pattern, so any regex
                        // metacharacters in it are matched as literal text.
                        if (Regex.IsMatch(qRibDesc, string.Format(@"^{0}$", Regex.Escape(prnRibDesc)), RegexOptions.IgnoreCase))
                        {
                            retValue = true;
                        }
                    }
                    else
                    {
                        // Non-strict mode compares sets of printed components rather than text;
                        // getRibbonComponents turns each description into PRINT_COMPONENT_TYPES
                        // flags.
                        PRINT_COMPONENT_TYPES qResult = getRibbonComponents(qRibDesc);
                        PRINT_COMPONENT_TYPES prnResult = getRibbonComponents(prnRibDesc);
                        // printer ribbon (prnRibDesc) has a superset of the printed components required for this queue ribbon (qRibDesc)
                        // X & Y = X, this AND's the printer printed components and removes any extra.  Equality means success.
                        if (!strict && (qResult & prnResult) == qResult)
                        {
                            // For example, queue flags 5 (0101) and printer flags 7 (0111) give 5
                            // & 7 = 5, which is a match. Queue flags 9 (1001) with printer flags 7
                            // give 1, which is not 9, so the check fails. A queue description that
                            // yields 0 passes with any non-empty printer ribbon.
                            retValue = true;
                        }
                    }
                }

                return retValue;
            }
            #endregion Public Methods
        }
    }
}
