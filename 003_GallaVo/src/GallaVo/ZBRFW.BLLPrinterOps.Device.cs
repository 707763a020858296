/*
 * Wraps one card-printer SDK object (_sdk) behind a uniform set of device operations: reading
 * status, configuration, media and sensor data, printing with optional magnetic encoding,
 * resetting, upgrading firmware and disposing the connection. Most public methods follow the same
 * path: call Connect, throw if it fails, delegate to _sdk, and copy any SDK struct into this
 * class's own struct. Every failure is written to the log, and most methods then rethrow it. Some
 * operations run only for a particular SDK runtime type (Z3SDK or Z8SDK) and skip or vary the
 * connect step otherwise. The print methods call setImageParameters before building graphic
 * layers, so stored per-printer image settings reach _sdk before any layer is built. Shared state
 * includes _sdk, _printerAlias, _alarm, _alarmDescr, _isConnected and _isBusy.
 */
using System;
using System.Collections;
using System.Management;

using ZMTGraphics;
using EVVIFEN;
using static EVVIFEN.MELVARIO;

using GallaVo;
using GallaVo.ObroRio;

using log4net;
using System.Drawing;

namespace GallaVo
{
    // *****************************************************************************************************
    public partial class ZBRFW
    {
        // *****************************************************************************************************
        public partial class BLLPrinterOps : IDisposable
        {
            // *****************************************************************************************************
            public void GetCleaningIntervals(out CLEANING_INTERVALS intervals)
            {
                // Assigned before the try so the out parameter is definitely assigned on every
                // normal return path, as C# requires.
                intervals = new CLEANING_INTERVALS();

                try
                {
                    // Connect must succeed before any SDK call; a failed connection becomes an
                    // exception whose message names the printer alias.
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The SDK writes straight into the three fields of the struct created above,
                    // so no copying step is needed.
                    _sdk.GetCleaningIntervals(out intervals.feederPath, out intervals.atmPath, out intervals.transferPath);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    // A bare throw rethrows the caught exception with its original stack trace
                    // after it has been logged.
                    throw;
                }
            }


            // *****************************************************************************************************
            public void GetConfiguration(out string xmlConfiguration)
            {
                // Starts as an empty string, so the out value is assigned even though the SDK call
                // below overwrites it.
                xmlConfiguration = "";

                try
                {
                    // Same connect gate as the other operations; the XML is requested only on a
                    // live connection.
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The configuration XML is passed back exactly as the SDK returns it; nothing
                    // here parses or checks it.
                    _sdk.GetConfiguration(out xmlConfiguration);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void SetConfiguration(string xmlConfiguration)
            {
                // Any failure, including a rejected configuration, is logged and then rethrown to
                // the caller.
                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The XML string goes to the SDK unchanged; this layer does no validation, so
                    // a malformed document only fails inside the SDK.
                    _sdk.SetConfiguration(xmlConfiguration);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void GetCapabilities(out string xmlCapabilities)
            {
                // Empty default so the out parameter is assigned before the SDK call can fail.
                xmlCapabilities = "";

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // Capabilities come back as an XML string, passed on without parsing.
                    _sdk.GetCapabilities(out xmlCapabilities);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public bool GetPreFeedState()
            {
                // Stays false and is returned as such whenever _sdk is not a Z3SDK.
                bool isEnabled = false;

                try
                {
                    // Only a Z3SDK instance is queried. Because GetType is called directly, _sdk
                    // must already exist; a null _sdk raises an exception that is logged and
                    // rethrown.
                    if (_sdk.GetType() == typeof(Z3SDK))
                    {
                        if (!Connect())
                        {
                            throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                        }

                        // The connection is opened only inside the Z3SDK branch, so other SDK
                        // types never trigger a connect from this method.
                        isEnabled = _sdk.GetPreFeedState();
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return isEnabled;
            }


            // *****************************************************************************************************
            public void SetPreFeedState(bool enable)
            {
                try
                {
                    // For any SDK type other than Z3SDK the request is ignored without error, and
                    // the caller gets no sign that nothing changed.
                    if (_sdk.GetType() == typeof(Z3SDK))
                    {
                        if (!Connect())
                        {
                            throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                        }

                        // Applied only after a successful connect inside the Z3SDK branch.
                        _sdk.SetPreFeedState(enable);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public ArrayList GetJobList()
            {
                // The SDK returns the job list as an untyped object that is unpacked below.
                object cardTypes = null;

                // Returned even when the SDK gives back null, so callers get an empty list rather
                // than null.
                ArrayList arrCardTypes = new ArrayList();

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // Skip the unpacking when the SDK reports no jobs; the empty list is then
                    // returned.
                    _sdk.GetJobList(out cardTypes);
                    if (cardTypes != null)
                    {
                        // The result is treated as an Array and walked along dimension 0 only; for
                        // example a three-element array yields an ArrayList of three strings in
                        // the same order.
                        Array array = (Array)cardTypes;
                        for (int i = 0; i < array.GetLength(0); i++)
                        {
                            // Each element is cast to string; a non-string element throws
                            // InvalidCastException, which is logged and rethrown.
                            arrCardTypes.Add((string)array.GetValue(i));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return arrCardTypes;
            }


            // *****************************************************************************************************
            public void GetJobStatus(int actionID, out JOB_STATUS status)
            {
                // Created first so the out parameter is assigned even if the SDK call fails.
                status = new JOB_STATUS();

                try
                {
                    // A connection is required only when _sdk is null or is a Z8SDK; for any other
                    // SDK type the status is read without calling Connect here.
                    if ( (_sdk == null) ||  (_sdk.GetType() == typeof(Z8SDK)))
                    {
                        if (!Connect())
                        {
                            throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                        }
                    }

                    // The SDK fills its own struct by ref, and the fields are copied across into
                    // the caller's JOB_STATUS below.
                    JobStatusStruct jobStatus = new JobStatusStruct();

                    _sdk.GetJobStatus(actionID, ref jobStatus);

                    status.cardPosition = jobStatus.cardPosition;
                    status.contactlessStatus = jobStatus.contactlessStatus;
                    status.contactStatus = jobStatus.contactStatus;
                    // The copy counts are narrowed to short to match the JOB_STATUS fields, so the
                    // SDK values must fit in the short range.
                    status.copiesCompleted = (short)jobStatus.copiesCompleted;
                    status.copiesRequested = (short)jobStatus.copiesRequested;
                    status.errorCode = jobStatus.errorCode;
                    status.magStatus = jobStatus.magStatus;
                    status.printingStatus = jobStatus.printingStatus;
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void GetLaminatorFirmware(out LAMINATOR_PARAMS laminatorParams)
            {
                // Every laminator field starts as "Not Installed" so a printer without a laminator
                // still gets readable text.
                laminatorParams = new LAMINATOR_PARAMS();

                laminatorParams.firmWareVersion = "Not Installed";
                laminatorParams.mediaVersion = "Not Installed";
                laminatorParams.serialNumber = "Not Installed";

                try
                {
                    // The firmware is read only when LaminatorInstalled reports true;
                    // LaminatorInstalled may itself connect and rethrows its own failures.
                    if (LaminatorInstalled())
                    {
                        if (!Connect())
                        {
                            throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                        }

                        // Passed by ref, so the SDK overwrites the "Not Installed" defaults only
                        // for the fields it sets.
                        _sdk.GetLaminatorFirmware(ref laminatorParams);
                    }
                }
                catch (ArgumentNullException ex)
                {
                    // Only ArgumentNullException, the type raised on a failed connect here or in
                    // LaminatorInstalled, reaches the caller.
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other exception is logged and not rethrown, so the caller receives
                    // whatever laminatorParams holds at that point.
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }
            }


            // *****************************************************************************************************
            public void GetLaminateParameters(bool topLaminator, out LAMINATE_PARAMS laminateParams)
            {
                // Text fields default to "Not Installed" and counters to 0, which is what callers
                // see when no laminator is fitted.
                laminateParams = new LAMINATE_PARAMS();

                laminateParams.description = "Not Installed";
                laminateParams.oemCode = "Not Installed";
                laminateParams.partNumber = "Not Installed";
                laminateParams.type = 0;
                laminateParams.panelsRemaining = 0;
                laminateParams.initialSize = 0;

                try
                {
                    // Parameters are fetched only when a laminator is reported; otherwise the
                    // defaults above are returned without an SDK call.
                    if (LaminatorInstalled())
                    {
                        if (!Connect())
                        {
                            throw new ArgumentException("Unable to connect to: " + _printerAlias);
                        }

                        // topLaminator tells the SDK which laminator to read; the struct is filled
                        // by ref over the defaults.
                        _sdk.GetLaminateParameters(topLaminator, ref laminateParams);
                    }
                }
                catch (ArgumentNullException ex)
                {
                    // ArgumentNullException is logged and rethrown to the caller.
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                catch (Exception ex)
                {
                    // Every other exception is logged and swallowed, leaving laminateParams as
                    // last written.
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }
            }


            // *****************************************************************************************************
            public bool LaminatorInstalled()
            {
                // Returned as false only if the SDK reports no laminator; every failure is
                // rethrown rather than mapped to false.
                bool isInstalled = false;

                try
                {
                    // Connect is called only when _sdk is null or a Z8SDK; other SDK types are
                    // asked directly.
                    if ( (_sdk == null) || (_sdk.GetType() == typeof(Z8SDK)))
                    {
                        if (!Connect())
                        {
                            throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                        }
                    }

                    // The answer comes from the SDK's HasLaminator property.
                    isInstalled = _sdk.HasLaminator;
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return isInstalled;
            }


            // *****************************************************************************************************
            public void GetNetworkParameters(out NETWORK_PARAMS networkParams)
            {
                // Assigned before the try so the out parameter is always set.
                networkParams = new NETWORK_PARAMS();

                try
                {
                    // Same type gate as GetJobStatus: only a null _sdk or a Z8SDK goes through
                    // Connect first.
                    if ((_sdk == null) || (_sdk.GetType() == typeof(Z8SDK)))
                    {
                        if (!Connect())
                        {
                            throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                        }
                    }

                    // The SDK fills the wired network settings by ref.
                    _sdk.GetNetworkParameters(ref networkParams);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void GetWirelessNetworkParameters(out WIRELESS_PARAMS networkParams)
            {
                // The out parameter is named networkParams but receives wireless settings.
                networkParams = new WIRELESS_PARAMS();

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // Unlike GetNetworkParameters, this always connects first, whatever the SDK
                    // type.
                    _sdk.GetWirelessParameters(ref networkParams);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public string GetStatusMessageString(int alarm)
            {
                // "Unknown" is the value held before the SDK lookup; every failure is rethrown, so
                // it is never returned from a failed lookup.
                string retStatus = "Unknown";

                try
                {
                    // The int alarm code is converted to ushort before lookup because the SDK
                    // takes a ushort; a conversion failure is logged and rethrown.
                    ushort convertedStatus = Globals.ConvertDataType<ushort>(alarm);

                    // No connection is opened here, so _sdk must already exist for the lookup to
                    // run.
                    retStatus = _sdk.GetStatusMessageString(convertedStatus);
                }
                catch (Exception ex)
                {
                    retStatus = "Unknown";
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return retStatus;
            }


            // *****************************************************************************************************
            public void GetDeviceInfo(out DEVICE_INFO devInfo)
            {
                // Created first so the out value is assigned on every normal return.
                devInfo = new DEVICE_INFO();

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The SDK fills its own DeviceInfoStruct, and each field is copied one by one
                    // into DEVICE_INFO below; a new SDK field needs a matching copy line here.
                    DeviceInfoStruct sdkDevInfo = new DeviceInfoStruct();

                    _sdk.GetDeviceInfo(ref sdkDevInfo);

                    devInfo.fwVersion = sdkDevInfo.fwVersion;
                    devInfo.headSerialNumber = sdkDevInfo.headSerialNumber;
                    devInfo.heaterVersion = sdkDevInfo.heaterVersion;
                    devInfo.mac = sdkDevInfo.mac;
                    devInfo.mediaVersion = sdkDevInfo.mediaVersion;
                    devInfo.model = sdkDevInfo.model;
                    devInfo.oemCode = sdkDevInfo.oemCode;
                    devInfo.serialNumber = sdkDevInfo.serialNumber;
                    devInfo.vendor = sdkDevInfo.vendor;
                    devInfo.zmotifVersion = sdkDevInfo.zmotifVersion;
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void GetPrinterStatus(out PRINTER_STATUS status)
            {
                // Assigned before the try so the out parameter is always set.
                status = new PRINTER_STATUS();

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The SDK status struct is filled first and mapped to PRINTER_STATUS after the
                    // alarm values are cached.
                    PrinterStatusStruct printStatus = new PrinterStatusStruct();

                    _sdk.GetPrinterStatus(ref printStatus);
                    // The alarm code and its description are kept in _alarm and _alarmDescr as a
                    // side effect, so they are refreshed only when this method runs.
                    _alarm = _sdk.alarm;
                    _alarmDescr = _sdk.alarmDescr;

                    // The job counters and status fields are copied field by field into the
                    // caller's struct.
                    status.error = printStatus.error;
                    status.jobErrors = printStatus.jobErrors;
                    status.jobsActive = printStatus.jobsActive;
                    status.jobsComplete = printStatus.jobsComplete;
                    status.jobsPending = printStatus.jobsPending;
                    status.jobsTotal = printStatus.jobsTotal;
                    status.nextActionID = printStatus.nextActionID;
                    status.status = printStatus.status;
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void GetRibbonParameters(out RIBBON_PARAMS ribbonParams)
            {
                // Assigned before the try so the out parameter is always set.
                ribbonParams = new RIBBON_PARAMS();

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // Ribbon data is written straight into the caller's struct by ref.
                    _sdk.GetRibbonParameters(ref ribbonParams);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void SetPanelPowerLevels(PANEL_POWER_LEVELS levels)
            {
                // The levels are passed to the SDK as given, with no range check at this layer.
                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // Sent only after a successful connect.
                    _sdk.SetPanelPowerLevels(levels);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void GetPanelPowerLevels(out PANEL_POWER_LEVELS panelLevels)
            {
                // Created first so the out parameter is assigned before the SDK call.
                panelLevels = new PANEL_POWER_LEVELS();

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The SDK fills the power levels by ref, the mirror of SetPanelPowerLevels.
                    _sdk.GetPanelPowerLevels(ref panelLevels);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void GetFilmParameters(out FILM_PARAMS filmParams)
            {
                // Assigned before the try so the out parameter is always set.
                filmParams = new FILM_PARAMS();

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // Film data is written straight into the caller's struct by ref.
                    _sdk.GetFilmParameters(ref filmParams);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void SetTransferTempOffset(int topSingleOffset, int botSingleOffset, int topDoubleOffset, int botDoubleOffset)
            {
                // The four offsets cover the top and bottom sides in single and double modes, and
                // are sent to the SDK in that order.
                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The argument order must match GetTransferTempOffsets so that values read
                    // back can be written back unchanged.
                    _sdk.SetTransferTempOffset(topSingleOffset, botSingleOffset, topDoubleOffset, botDoubleOffset);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void GetTransferTempOffsets(out int topSingleOffset, out int botSingleOffset, out int topDoubleOffset, out int botDoubleOffset)
            {
                // A chained assignment sets all four out values to 0 before the try, so each one
                // is assigned on every normal return.
                topSingleOffset = botSingleOffset = topDoubleOffset = botDoubleOffset = 0;

                try
                {
                    // This connect failure raises ArgumentException, not the ArgumentNullException
                    // used elsewhere; either way it is logged and rethrown.
                    if (!Connect())
                    {
                        throw new ArgumentException("Unable to connect to: " + _printerAlias);
                    }

                    _sdk.GetTransferTempOffsets(out topSingleOffset, out botSingleOffset, out topDoubleOffset, out botDoubleOffset);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void GetSensorStates(out object sensorStates)
            {
                // The SDK returns sensor states as an untyped object, so the caller must know its
                // real type and cast it.
                sensorStates = null;

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The value is passed on unchanged, with no unpacking here, unlike GetJobList.
                    _sdk.GetSensorStates(out sensorStates);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void GetSensorValues(out object sensorValues)
            {
                // null until the SDK supplies a value; the caller must cast the returned object.
                sensorValues = null;

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The value is passed through exactly as the SDK returns it.
                    _sdk.GetSensorValues(out sensorValues);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void Print(int copies, string cardType, PRINT_TYPE printType, byte[] bmp, out int actionID)
            {
                // Stays 0 when validation or connection fails, because the exception leaves before
                // the SDK sets a real job id.
                actionID = 0;

                try
                {
                    // The image is checked before connecting, so a missing image never opens a
                    // connection.
                    if (bmp == null)
                    {
                        throw new ArgumentException("No Front Side Image");
                    }

                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // Stored image settings for this printer alias must reach _sdk before the
                    // layer is built.
                    setImageParameters();

                    // The single image is placed on layer 0, the front side, using the requested
                    // print type.
                    _sdk.BuildGraphicLayer(0, (short)printType, 0, 0, 0, -1, 0, bmp, 0, 0);

                    // actionID receives the SDK's job id, which can later be passed to
                    // GetJobStatus.
                    _sdk.Print(copies, out actionID);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void Print(int copies, string cardType, PRINT_TYPE printTypeFront, byte[] bmpFront,
                PRINT_TYPE printTypeBack, byte[] bmpBack, out int actionID)
            {
                // Stays 0 if any check or the connection fails.
                actionID = 0;

                try
                {
                    // Both images are checked before connecting, front first, so the message names
                    // the first missing side.
                    if (bmpFront == null)
                    {
                        throw new ArgumentException("No Front Side Image");
                    }

                    if (bmpBack == null)
                    {
                        throw new ArgumentException("No Back Side Image");
                    }

                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // Image settings are loaded before either layer is built.
                    setImageParameters();

                    // The front image goes to layer 0 and the back image to layer 1; both layers
                    // must exist before Print runs.
                    _sdk.BuildGraphicLayer(0, (short)printTypeFront, 0, 0, 0, -1, 0, bmpFront, 0, 0);
                    _sdk.BuildGraphicLayer(1, (short)printTypeBack, 0, 0, 0, -1, 0, bmpBack, 0, 0);

                    // One print call sends both layers as a single job.
                    _sdk.Print(copies, out actionID);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void PrintWithMag(int copies, string cardType, PRINT_TYPE printType, byte[] bmp,
                string track1, string track2, string track3, out int actionID)
            {
                // Stays 0 if validation or the connection fails.
                actionID = 0;

                try
                {
                    // Only the front image is required; the track strings are passed to the SDK as
                    // given, with no check here.
                    if (bmp == null)
                    {
                        throw new ArgumentException("No Front Side Image");
                    }

                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // Image settings are loaded before the graphic layer is built, as in Print.
                    setImageParameters();

                    _sdk.BuildGraphicLayer(0, (short)printType, 0, 0, 0, -1, 0, bmp, 0, 0);

                    // PrintWithMag sends the front layer and the three track strings together and
                    // returns one job id.
                    _sdk.PrintWithMag(copies, track1, track2, track3, out actionID);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void PrintWithMag(int copies, string cardType, PRINT_TYPE printTypeFront, byte[] bmpFront,
                PRINT_TYPE printTypeBack, byte[] bmpBack, string track1, string track2, string track3, out int actionID)
            {
                // Stays 0 if any check or the connection fails.
                actionID = 0;

                try
                {
                    // Both images must be present before any connection is made.
                    if (bmpFront == null)
                    {
                        throw new ArgumentException("No Front Side Image");
                    }

                    if (bmpBack == null)
                    {
                        throw new ArgumentException("No Back Side Image");
                    }

                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    setImageParameters();

                    // Front on layer 0 and back on layer 1, as in the two-sided Print.
                    _sdk.BuildGraphicLayer(0, (short)printTypeFront, 0, 0, 0, -1, 0, bmpFront, 0, 0);
                    _sdk.BuildGraphicLayer(1, (short)printTypeBack, 0, 0, 0, -1, 0, bmpBack, 0, 0);

                    // The two layers and the three tracks are sent as one job.
                    _sdk.PrintWithMag(copies, track1, track2, track3, out actionID);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void Reprint(int copies)
            {
                try
                {
                    // Reprint runs only when _sdk is null or a Z8SDK; for other SDK types the call
                    // does nothing and raises no error.
                    if ( (_sdk == null) || (_sdk.GetType() == typeof(Z8SDK)))
                    {
                        if (!Connect())
                        {
                            throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                        }

                        // copies is passed to the SDK unchanged.
                        _sdk.Reprint(copies);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void PrintTestCard(byte testNumber, int copies, bool doubleSided, out int actionID)
            {
                // Stays 0 if the connection fails.
                actionID = 0;

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The test number, copy count and sidedness go to the SDK unchanged, and the
                    // job id comes back through actionID.
                    _sdk.TestCard(testNumber, copies, doubleSided, out actionID);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void GetMagneticEncoderConfiguration(out MAG_CONFIG magConfig)
            {
                // Assigned before the try so the out parameter is always set.
                magConfig = new MAG_CONFIG();

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The SDK fills its own struct, and only headType and stripeLocation are
                    // copied into MAG_CONFIG.
                    MagConfigStruct sdkMagConfig = new MagConfigStruct();

                    _sdk.GetMagneticEncoderConfiguration(ref sdkMagConfig);

                    magConfig.headType = sdkMagConfig.headType;
                    magConfig.stripeLocation = sdkMagConfig.stripeLocation;
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void ReadMagData(out string track1, out string track2, out string track3, out int actionID)
            {
                // The id and the track strings start as 0 and empty strings because the SDK takes
                // them by ref and needs initialised values.
                actionID = 0;
                track1 = track2 = track3 = "";

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // All four values are updated by ref; anything the SDK leaves unset keeps its
                    // initial value.
                    _sdk.ReadMagData(ref actionID, ref track1, ref track2, ref track3);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void MagDataOnly(string track1, string track2, string track3, out int actionID)
            {
                // Stays 0 if the connection fails.
                actionID = 0;

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The three track strings are passed unchanged, together with a fixed first
                    // argument of 1.
                    _sdk.MagDataOnly(1, track1, track2, track3, out actionID);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void GetSmartCardConfiguration(out SMART_CARD_CONFIG smartCardConfig)
            {
                // Assigned before the try so the out parameter is always set.
                smartCardConfig = new SMART_CARD_CONFIG();

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The SDK fills its own struct, and three fields are copied into
                    // SMART_CARD_CONFIG below.
                    SmartCardConfigStruct sdkSmartCardConfig = new SmartCardConfigStruct();

                    _sdk.GetSmartCardConfiguration(ref sdkSmartCardConfig);

                    smartCardConfig.commChannel = sdkSmartCardConfig.commChannel;
                    smartCardConfig.contact = sdkSmartCardConfig.contact;
                    smartCardConfig.contactless = sdkSmartCardConfig.contactless;
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public ArrayList GetCardTypes()
            {
                // The card type list arrives as an untyped object and is unpacked the same way as
                // in GetJobList.
                object cardTypes = null;

                // An empty list is returned when the SDK reports no card types.
                ArrayList arrCardTypes = new ArrayList();

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The SDK takes this value by ref, unlike GetJobList, which uses an out
                    // parameter.
                    _sdk.GetCardTypes(ref cardTypes);
                    if (cardTypes != null)
                    {
                        // Walked along dimension 0 only; each element must be a string or the cast
                        // throws, and that exception is logged and rethrown.
                        Array array = (Array)cardTypes;
                        for (int i = 0; i < array.GetLength(0); i++)
                        {
                            arrCardTypes.Add((string)array.GetValue(i));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return arrCardTypes;
            }


            // *****************************************************************************************************
            public void RejectCard()
            {
                try
                {
                    // Only a null _sdk or a Z8SDK connects and rejects; any other SDK type returns
                    // without doing anything.
                    if ( (_sdk == null) || (_sdk.GetType() == typeof(Z8SDK)))
                    {
                        if (!Connect())
                        {
                            throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                        }
                        _sdk.RejectCard();
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public int GetTotalCardCount()
            {
                // -1 is returned only if the SDK itself returns it, because every failure path
                // rethrows.
                int iCount = -1;

                try
                {
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The count comes straight from the SDK.
                    iCount = _sdk.GetTotalCardCount();
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return iCount;
            }


            // *****************************************************************************************************
            public void Reset()
            {
                try
                {
                    // A null _sdk or a Z8SDK is reset over a live connection.
                    if ( (_sdk == null) || (_sdk.GetType() == typeof(Z8SDK)))
                    {
                        if (!Connect())
                        {
                            throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                        }

                        // The parameterless Reset is used once Connect has succeeded.
                        _sdk.Reset();
                    }
                    else
                    {
                        // Other SDK types are reset by alias without calling Connect first.
                        _sdk.Reset(_printerAlias);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void UpgradeFirmware(string filename)
            {
                try
                {
                    // The work is done in firmwareDownload, which logs and rethrows too, so one
                    // failure is written to the log twice.
                    firmwareDownload(filename);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public void GetEthernetFirmware(out string fwVersion)
            {
                // "NA" is returned for any SDK type other than Z3SDK.
                fwVersion = "NA";

                try
                {
                    // _sdk must already exist, since GetType is called on it directly.
                    if (_sdk.GetType() == typeof(Z3SDK))
                    {
                        // The query uses the printer alias and no Connect call is made here.
                        _sdk.GetEthernetFirmware(_printerAlias, out fwVersion);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            public byte[] CreateBitmap(string filename, ZMTGraphics.ZMotifGraphics.ImageOrientationEnum orientation, ZMTGraphics.ZMotifGraphics.RibbonTypeEnum ribbonType, int x, int y, int width, int height, int opacity)
            {
                // The graphics object is declared outside the try so the finally block can release
                // it.
                ZMTGraphics.ZMotifGraphics graphics = null;
                byte[] bitMap = null;

                try
                {
                    graphics = new ZMTGraphics.ZMotifGraphics();
                    // The graphics context is set up with the requested orientation and ribbon
                    // type before any drawing.
                    graphics.InitGraphics(0, 0, orientation, ribbonType);

                    int bitSize = 0;
                    // The image file is loaded into a byte array that DrawImage then takes by ref.
                    byte[] image = graphics.ImageFileToByteArray(filename);

                    // The image is drawn at the given position and size, with a fixed final
                    // argument of 1f.
                    graphics.DrawImage(ref image, x, y, width, height, 1f);

                    // The finished bitmap bytes are returned; the size reported through bitSize is
                    // not used further.
                    bitMap = graphics.CreateBitmap(out bitSize);
                }
                catch (Exception ex)
                {
                    bitMap = null;
                    // Unlike the SDK wrappers, this failure is not logged; it is rethrown as an
                    // ArgumentException that carries the original exception's text.
                    throw new ArgumentException("Create Bitmap Esception: " + ex.ToString());
                }
                finally
                {
                    // Runs on success and on failure: the graphics are cleared and then closed,
                    // whenever the object was created.
                    if (graphics != null)
                    {
                        graphics.ClearGraphics();
                        graphics.CloseGraphics();
                        graphics = null;
                    }
                }

                return bitMap;
            }


            // *****************************************************************************************************
            public void GetSDKVersions(out SDK_VERSION prnVer, out SDK_VERSION graphicVer)
            {
                // Both version structs are created before the SDK fills them by ref.
                prnVer = new SDK_VERSION();
                graphicVer = new SDK_VERSION();

                try
                {
                    // No connection is opened, but _sdk must already exist for this call to
                    // succeed.
                    _sdk.GetSDKVersions(ref prnVer, ref graphicVer);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            // *****************************************************************************************************
            private void firmwareDownload(string filename)
            {
                try
                {
                    // Firmware is sent only over a live connection.
                    if (!Connect())
                    {
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);
                    }

                    // The file name goes to the SDK as given; this layer does not check that the
                    // file exists.
                    _sdk.FirmwareDownload(filename);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // *****************************************************************************************************
            private void setImageParameters()
            {
                // A BLLPrinterImage helper is created for each call and always disposed in the
                // finally block below.
                ZBRFW.BLLPrinterImage printerImage = new ZBRFW.BLLPrinterImage();
                PRINTER_IMAGE_PARAMS imageParams = new PRINTER_IMAGE_PARAMS();

                try
                {
                    // The stored image parameters for this printer alias are read into
                    // imageParams.
                    printerImage.GetRec(_printerAlias, ref imageParams);

                    // _sdk's image settings are replaced only when a record was returned.
                    if (imageParams != null)
                    {
                        _sdk.SetImageParams = imageParams;
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and not rethrown, so printing goes on with whatever
                    // image settings _sdk already holds.
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }
                finally
                {
                    // Runs whether or not GetRec succeeded, so the helper is never left open.
                    printerImage.Dispose();
                }
            }


            // *****************************************************************************************************
            public void Dispose()
            {
                try
                {
                    // Disconnect runs before _sdk is released; if it throws, the remaining steps
                    // are skipped and the exception is only logged.
                    Disconnect();

                    if (_sdk != null)
                    {
                        // _sdk is set to null after disposal so that the null checks in the type
                        // gates above see it as gone.
                        _sdk.Dispose();
                        _sdk = null;
                    }

                    // The connection and busy flags are cleared only if every earlier step
                    // succeeded.
                    _isConnected = false;
                    _isBusy = false;
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }

                // Called whether or not cleanup succeeded, so the runtime does not run a finalizer
                // for this object.
                GC.SuppressFinalize(this);
            }
        }
    }
}
