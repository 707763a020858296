/*
 * Drives a ZPL card printer over the TCP socket held in _sock. Commands go out ASCII-encoded
 * through sendCommand, job bytes go out through sendData, and replies come back through
 * readResponse under the 20-second receive timeout that setSocketOptions applies. Print and
 * MagDataOnly share one print path that takes a new action ID and then sends the built job. Reset,
 * CancelJob and GetPrinterStatus each send one tilde command, and only the status query reads and
 * parses a reply. Disconnect closes the socket, releases _mutex and clears printerBusy, and
 * Dispose goes through it.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Drawing.Imaging;
using GallaVo.ObroRio;

namespace EVVIFEN
{
    partial class MELVARIO
    {
        public partial class ZPLSDK : IZBRSDK, IDisposable
        {
            #region API Functions

            #region Connectivity Functions

            /// <summary>
            /// Tears down the link. A failed Shutdown is swallowed so that Close still runs. Any
            /// other failure in the try block is logged and rethrown, but only after the finally
            /// block has run.
            /// </summary>
            public void Disconnect()
            {
                try
                {
                    if (_sock != null)
                    {
                        try
                        {
                            _sock.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                        }
                        catch (Exception ex)
                        {
                        }
                        _sock.Close();
                    }
                    // Clears the alias that the log messages here use to name the printer.
                    _prnAlias = string.Empty;
                }
                catch (System.ComponentModel.Win32Exception w32Ex)
                {
                    string msg = string.Format("ZPLSDK:Disconnect Exception: {0}", w32Ex.ToString());
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    throw;
                }
                catch (Exception ex)
                {
                    string msg = string.Format("ZPLSDK:Disconnect Exception: {0}", ex.ToString());
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    try
                    {
                        // The mutex is released only while _sock is still set. Because _sock is
                        // nulled just below, a second Disconnect call skips the release. A release
                        // that throws, for example from a thread that does not own the mutex, is
                        // logged and not rethrown.
                        if (_mutex != null && _sock != null)
                        {
                            _mutex.ReleaseMutex();
                            Logger.WriteToLog("ZPLSDK:Disconnect - released printer mutex", Logger.LogLevel.Debug);
                        }
                    }
                    catch (Exception ex)
                    {
                        string msg = string.Format("ZPLSDK:Disconnect Exception: {0}", ex.ToString());
                        Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    }
                    // These lines run whatever happened above, so after Disconnect the instance
                    // has no socket and is not busy, even when the method throws.
                    _sock = null;
                    printerBusy = false;
                }
            }

            /// <summary>
            /// Applies the options only to a live connection and reports whether it did so. It
            /// returns false and changes nothing when _sock is null or not connected.
            /// </summary>
            private Boolean setSocketOptions()
            {
                if (_sock != null && _sock.Connected)
                {
                    // Sets the socket-level send buffer size to zero bytes.
                    _sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, 0);

                    //Set Timeout as 20 Sec
                    int timeoutValue = 20000;
                    // The 20000 ms timeout bounds the single Receive in readResponse. If the
                    // printer stays silent that long, Receive throws, and readResponse catches the
                    // exception and reports FAILED_READ.
                    _sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, timeoutValue);
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Stores the address as the alias and then resets. The reset itself still goes over
            /// the current _sock; the address picks no other connection.
            /// </summary>
            public void Reset(String ipAddress)
            {
                _prnAlias = ipAddress;
                Reset();
            }
            /// <summary>
            /// Sends the reset command without reading a reply. As a result, err can only reflect a
            /// missing socket, while an exception thrown by Send reaches the caller. When the
            /// device is not connected, the method only logs.
            /// </summary>
            public void Reset()
            {
                int err = 0;
                string resp = String.Empty;

                if (connected)
                {
                    sendCommand("~JR", out resp, false, out err);
                    if (err != 0)
                    {
                        string msg = string.Format("ZPLSDK:Reset - sendCommand failed for ipAddr:{0}, Error:{1}",
                            _prnAlias, err);
                        Logger.WriteToLog(msg, Logger.LogLevel.Debug);
                        // A failed send is reported only through the Debug log, and Reset returns
                        // normally whenever nothing throws.
                        return;
                    }
                }
                else
                {
                    Logger.WriteToLog("ZPLSDK:Reset - Error, device not connected", Logger.LogLevel.Debug);
                }
            }
            #endregion

            #region Card Jet Functions

            /// <summary>
            /// Builds a magnetic-only job by passing null layers, so print gives buildJob just the
            /// three tracks in the order 1, 2, 3. It returns the same code and action ID that Print
            /// would.
            /// </summary>
            public short MagDataOnly(int copies, string track1, string track2, string track3, out int actionID)
            {
                return print(copies, null, new string[] { track1, track2, track3 }, out actionID);
            }
            /// <summary>
            /// The body is empty, so every ref argument comes back exactly as the caller passed it.
            /// </summary>
            public void ReadMagData(ref int actionID, ref string track1, ref string track2, ref string track3) { }

            #endregion

            #region Print Functions

            /// <summary>
            /// Prints the layers collected in _jobData, with no magnetic tracks.
            /// </summary>
            public short Print(int copies, out int actionID)
            {
                return print(copies, _jobData, null, out actionID);
            }

            /// <summary>
            /// Sends one card job built from the given layers and magnetic tracks (buildJob).
            /// </summary>
            private short print(int copies, JOBDATA[] layers, string[] tracks, out int actionID)
            {
                int err = 0;
                actionID = 0;
                try
                {
                    if (connected)
                    {
                        // A new action ID is taken before anything is sent, so every attempt uses
                        // up one ID even when the send fails.
                        getActionID(ref actionID);
                        String msg = String.Format("ZPLSDK:Print - ActionID: {0}", actionID);
                        Logger.WriteToLog(msg, Logger.LogLevel.Debug);

                        // Only a positive ID leads to sending. With any other ID nothing is sent,
                        // yet the method still returns SUCCESS along with that ID.
                        if (actionID > 0)
                        {
                            sendData(buildJob(copies, layers, tracks), out err);
                            if (err != 0)
                            {
                                // The numeric error from sendData becomes an exception here, so
                                // the only value print returns is SUCCESS and every failure
                                // reaches the caller as an exception.
                                throw new Exception(String.Format("ZPLSDK:Print - sendData error:{0}", err));
                            }
                        }
                    }
                    else
                    {
                        string msg = "ZPLSDK:Print - Device not connected";
                        Logger.WriteToLog(msg, Logger.LogLevel.Debug);

                        throw new Exception(msg);
                    }

                }
                catch (Exception ex)
                {
                    // Every failure, the not-connected case included, is logged at Error level and
                    // rethrown unchanged. The not-connected message therefore appears in the log
                    // at both Debug and Error levels.
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                return (short)ERROR.SUCCESS;
            }

            /// <summary>
            /// Sends the cancel command without reading a reply. Neither actionID nor byUser is
            /// used, so the same command goes out whichever job is named.
            /// </summary>
            public void CancelJob(int actionID, bool byUser)
            {
                int err = 0;
                String resp = String.Empty;

                if (connected)
                {
                    sendCommand("~JA", out resp, false, out err);
                    if (err != 0)
                    {
                        string msg = string.Format("ZPLSDK:CancelJob - sendCommand failed for ipAddr:{0}, Error:{1}",
                            _prnAlias, err);
                        Logger.WriteToLog(msg, Logger.LogLevel.Debug);
                        return;
                    }
                }
                else
                {
                    Logger.WriteToLog("ZPLSDK:CancelJob - Error, device not connected", Logger.LogLevel.Debug);
                }
            }

            /// <summary>
            /// Reports a finished job without asking the printer; actionID is ignored. A null jss
            /// is replaced by a new instance, which the caller receives through the ref. Every text
            /// field is emptied and the counters and errorCode are zeroed, then printingStatus is
            /// set to "done_ok".
            /// </summary>
            public void GetJobStatus(int actionID, ref JobStatusStruct jss)
            {
                if (jss == null)
                {
                    jss = new JobStatusStruct();
                }

                jss.cardPosition = jss.contactlessStatus =
                    jss.contactStatus = jss.magStatus = jss.printingStatus = jss.uuidJob = string.Empty;
                jss.copiesCompleted = jss.copiesRequested = jss.errorCode = 0;

                jss.printingStatus = "done_ok"; //Indicating the printer is done printing
            }
            #endregion

            #region Supply Functions
            public void ClearError() { }

            /// <summary>
            /// Both ClearError and GetCardTypes have empty bodies, so cardTypes is left as passed.
            /// </summary>
            public void GetCardTypes(ref object cardTypes) { }
            #endregion

            #region Device Info Functions

            /// <summary>
            /// All ten text fields are first set to empty, so the six that are not queried below
            /// end up empty instead of keeping the caller's values. The remaining four are filled
            /// from printer variables read through getVar.
            /// </summary>
            public void GetDeviceInfo(ref DeviceInfoStruct di)
            {
                di.fwVersion = di.headSerialNumber = di.heaterVersion = di.mac = di.mediaVersion =
                    di.model = di.oemCode = di.serialNumber = di.vendor = di.zmotifVersion = string.Empty;
                di.model = getVar("device.product_name");
                di.fwVersion = getVar("appl.name");
                di.serialNumber = getVar("device.unique_id");
                di.mac = getVar("internal_wired.mac_addr");
            }

            /// <summary>
            /// The firmware version is always reported as "NA".
            /// </summary>
            public void GetEthernetFirmware(out string fwVer)
            {
                fwVer = "NA";
            }

            /// <summary>
            /// The address is not used; this overload forwards to the one above and so also yields
            /// "NA".
            /// </summary>
            public void GetEthernetFirmware(string ipAddress, out string fwVer)
            {
                GetEthernetFirmware(out fwVer);
            }
            #endregion

            #region Encoder Functions
            /// <summary>
            /// The body is empty, so mc is left as passed.
            /// </summary>
            public void GetMagneticEncoderConfiguration(ref MagConfigStruct mc) { }
            #endregion

            #region Printer Functions

            /// <summary>
            /// Status comes back through ps.error; the int return value is always 0. Before the
            /// query, status is set to "Not Found", every job counter and nextActionID to -1, and
            /// alarm to 0. Nothing below changes those fields, so only the error code carries
            /// information.
            /// </summary>
            public int GetPrinterStatus(ref PrinterStatusStruct ps)
            {
                int err = 0;
                ps.status = "Not Found";
                ps.jobsPending = -1;
                ps.jobsActive = -1;
                ps.jobsComplete = -1;
                ps.jobErrors = -1;
                ps.jobsTotal = -1;
                ps.nextActionID = -1;
                ps.error = 0;
                alarm = 0;

                int sndErr = 0;
                string resp = string.Empty;
                try
                {
                    if (connected)
                    {
                        // Sends the host status query and reads one reply. When the send or read
                        // fails, sndErr is non-zero and goes straight into ps.error without any
                        // parsing.
                        sendCommand("~HS", out resp, true, out sndErr);

                        string msg = string.Format("ZPLSDK:GetPrinterStatus - ipAddr:{0}, ~HS resp:{1}, err:{2}",
                            _prnAlias, resp, sndErr);
                        Logger.WriteToLog(msg, Logger.LogLevel.Debug);

                        if (sndErr == 0)
                        {
                            string[] system1Status = null;
                            if (!string.IsNullOrEmpty(resp))
                            {
                                // The reply is trimmed and split at CRLF, with empty entries
                                // dropped. With fewer than two lines nothing is parsed, and
                                // ps.error stays 0.
                                resp = resp.TrimEnd();
                                system1Status = resp.Split(new string[] { "\r\n" },
                                    StringSplitOptions.RemoveEmptyEntries);
                                if (system1Status.Length >= 2)
                                {
                                    for (int i = 0; i < system1Status.Length; i++)
                                    {
                                        string[] splitStatus = system1Status[i].Split(new char[] { ',' });
                                        if (i == 0)
                                        {
                                            if (splitStatus[1] == "1")
                                            {
                                                sndErr = (int)ERROR.RIBBON_END;
                                            }
                                            if (splitStatus[5] == "1")
                                            {
                                                sndErr = (int)ERROR.INVALID_RIBBON;
                                            }
                                            if (splitStatus[9] == "1")
                                            {
                                                sndErr = (int)ERROR.CARD_JAM;
                                            }
                                            if (splitStatus[10] == "1")
                                            {
                                                sndErr = (int)ERROR.HOPPER_EMPTY;
                                            }
                                            if (splitStatus[11] == "1")
                                            {
                                                sndErr = (int)ERROR.HOPPER_FULL;
                                            }
                                        }
                                        else if (i == 1)
                                        {
                                            if (splitStatus[2] == "1")
                                            {
                                                sndErr = (int)ERROR.DOOR_OPEN;
                                            }
                                            if (splitStatus[3] == "1")
                                            {
                                                sndErr = (int)ERROR.PRINTING;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        ps.error = sndErr;
                    }
                    else // device not connected
                    {
                        Logger.WriteToLog("ZPLSDK:GetPrinterStatus - Error, device not connected", Logger.LogLevel.Debug);
                        ps.error = (int)ERROR.DEVICE_NOT_CONNECTED;
                    }
                }
                catch (Exception ex)
                {
                    // ps.error is set before the rethrow, so a caller that catches the exception
                    // still finds SDK_EXCEPTION in the ref struct.
                    ps.error = (int)ERROR.SDK_EXCEPTION;
                    string msg = string.Format("ZPLSDK:GetPrinterStatus - Exception: {0}", ex.ToString());
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    throw;
                }

                return err;
            }
            #endregion

            #region Smart Card
            /// <summary>
            /// The body is empty, so sc is left as passed.
            /// </summary>
            public void GetSmartCardConfiguration(ref SmartCardConfigStruct sc) { }
            #endregion

            #region Laminator/Transfer Functions

            /// <summary>
            /// All four offsets are ignored and nothing is sent.
            /// </summary>
            public void SetTransferTempOffset(int topSnglOffset, int botSnglOffset, int topDblOffset, int botDblOffset) { }
            #endregion

            #region SDK Functions
            /// <summary>
            /// Both version structs are left as passed.
            /// </summary>
            public void GetSDKVersions(ref SDK_VERSION prn, ref SDK_VERSION grp) { }
            #endregion

            #region Printer Status Params Functions
            /// <summary>
            /// These members have empty bodies. The getters leave their ref struct as passed, and
            /// SetPanelPowerLevels ignores its argument.
            /// </summary>
            public void GetRibbonParameters(ref RIBBON_PARAMS rp) { }
            public void SetPanelPowerLevels(PANEL_POWER_LEVELS ppl) { }
            public void GetPanelPowerLevels(ref PANEL_POWER_LEVELS ppl) { }
            public void GetNetworkParameters(ref NETWORK_PARAMS ns) { }
            public void GetWirelessParameters(ref WIRELESS_PARAMS wp) { }
            #endregion

            #region Laminator Status Params Functions
            /// <summary>
            /// The laminator members do nothing, and GetLaminatorStatus always yields an empty
            /// string.
            /// </summary>
            public void GetLaminatorFirmware(ref LAMINATOR_PARAMS lp) { }
            public void GetLaminatorStatus(out string status) { status = string.Empty; }
            public void GetLaminateParameters(bool topLaminate, ref LAMINATE_PARAMS lp) { }
            #endregion

            /// <summary>
            /// The body is empty, so fp is left as passed.
            /// </summary>
            public void GetFilmParameters(ref FILM_PARAMS fp) { }

            #region NEW API CALLS
            /// <summary>
            /// All three intervals are ignored.
            /// </summary>
            public void SetCleaningIntervals(Int32 feederPath, Int32 atmPath, Int32 transferPath) { }
            #endregion

            /// <summary>
            /// Always returns false without sending anything.
            /// </summary>
            public Boolean Reprint(Int32 copies) { return false; }

            #region Test Cards
            /// <summary>
            /// Sends nothing and hands back action ID 0. That is a value print never sends a job
            /// under, since it sends only when the ID is positive.
            /// </summary>
            public void TestCard(Byte testImage, Int32 copies, Boolean doubleSided, out Int32 actionID)
            {
                actionID = 0;
            }

            #endregion

            #region Job Setup calls
            //Card Specific
            public void JobControlCardThicknessSet(Int32 cardThickness) { }
            /// <summary>
            /// Every job-control setter here has an empty body and ignores its argument, so none of
            /// these settings reach anything print sends.
            /// </summary>
            public void JobControlCardTypeSet(String cardType) { }
            public void JobControlDataSourceSet(Int32 track) { }
            public void JobControlDataSourceSet(String track) { }
            public void JobControlDeleteAfterSet(Boolean delete) { }
            public void JobControlSourceSet(Int32 cardSource) { }
            public void JobControlDestinationSet(String cardDestination) { }

            //Magnetic Specific
            public void JobControlMagCoercivitySet(String coercivity) { }
            public void JobControlMagEncodeTypeSet(String encodeType) { }
            public void JobControlMagVerificationSet(Boolean verify) { }

            //Print Specific
            public void JobControlOrientationSet(Int16 side, String sideOrientation) { }
            public void JobControlRotationSet(Int16 side, String sideRotation) { }
            public void JobControlSharpnessSet(Int16 side, String sideSharpness) { }
            public void JobControlKModeSet(Int16 side, Int16 kMode) { }
            public void JobControlColorPreheatSet(Int16 preheat) { }
            public void JobControlMonoPreheatSet(Int16 side, Int16 preheat) { }
            public void SetPreFeedState(Boolean enable) { }
            /// <summary>
            /// SetPreFeedState ignores its flag, and GetPreFeedState always returns false.
            /// </summary>
            public Boolean GetPreFeedState() { return false; }
            #endregion

            #endregion

            #region Core Functions

            /// <summary>
            /// Increments the shared zplActionID field with Interlocked.Increment, then reads the
            /// field and casts it to int into actionID.
            /// </summary>
            private void getActionID(ref int actionID)
            {
                Interlocked.Increment(ref zplActionID);
                actionID = (int)zplActionID;
            }

            /// <summary>
            /// ASCII-encodes the command and sends it in one Send call. A reply is read only when
            /// readResp is true; otherwise err stays 0 and respData stays empty. Exceptions from
            /// Send are not caught here and reach the caller.
            /// </summary>
            private void sendCommand(string command, out string respData, bool readResp, out int err)
            {
                err = 0;
                respData = String.Empty;

                Logger.WriteToLog(String.Format("ZPLSDK:sendCommand - command:{0}", command), Logger.LogLevel.Debug);
                // Without a live socket nothing is sent, and the returned SOCKET_NOT_CONNECTED is
                // what Reset and CancelJob log and GetPrinterStatus stores in ps.error.
                if (_sock != null && _sock.Connected)
                {
                    Byte[] arrayByte = System.Text.Encoding.ASCII.GetBytes(command);
                    if (_sock.Send(arrayByte) != -1)
                    {
                        if (readResp)
                        {
                            readResponse(out respData, out err);
                        }
                    }
                }
                else
                {
                    err = (int)ERROR.SOCKET_NOT_CONNECTED;
                }
            }

            /// <summary>
            /// Sends the data in 4096-byte blocks through one reused buffer. Example with 10000
            /// bytes: the first two blocks copy from offsets 0 and 4096 at full size. The remaining
            /// 1808 bytes then shrink the buffer to 1808, and it is filled from offset 8192, for a
            /// total of 10000. The offset blockDataPos * 4096 is correct because every block before
            /// the last one is full.
            /// </summary>
            private void sendData(Byte[] data, out int err)
            {
                err = 0;
                try
                {
                    if (_sock != null && _sock.Connected)
                    {
                        string msg = string.Format("ZPLSDK:sendData - data length:{0}", data.Length);
                        Logger.WriteToLog(msg, Logger.LogLevel.Debug);
                        Byte[] blockData = new byte[4096];
                        Int32 remainderSize = 4096;
                        Int32 totalDataLenthToSend = data.Length;
                        Int32 totalDataSent = 0;
                        Int32 blockDataPos = 0;
                        // An empty array skips the loop and logs 0 bytes written. A null array
                        // throws at data.Length above, and that exception ends as UNKNOWN.
                        while (totalDataLenthToSend > 0)
                        {
                            // Check if it is last block to send.
                            if (totalDataLenthToSend >= remainderSize)
                            {
                                Array.Copy(data, blockDataPos++ * remainderSize, blockData, 0, remainderSize);
                            }
                            else
                            {
                                // The resize happens only for the final short block. After it, the
                                // remaining count reaches zero and the loop ends.
                                Array.Resize(ref blockData, totalDataLenthToSend);
                                Array.Copy(data, blockDataPos++ * remainderSize, blockData, 0, totalDataLenthToSend);
                            }
                            if (_sock.Send(blockData, blockData.Length, SocketFlags.None) == -1)
                            {
                                msg = string.Format("ZPLSDK:sendData - send failed for {0}", _prnAlias);
                                Logger.WriteToLog(msg, Logger.LogLevel.Error);
                                err = (int)ERROR.FAILED_READ;
                            }
                            // Both counters move by the buffer length, which equals the number of
                            // bytes copied in either branch.
                            totalDataLenthToSend -= blockData.Length;
                            totalDataSent += blockData.Length;
                        }
                        msg = String.Format("ZPLSDK:sendData - dataWritten:{0}",
                            totalDataSent);
                        Logger.WriteToLog(msg, Logger.LogLevel.Info);
                    }
                }
                catch (SocketException sockEx)
                {
                    string msg = string.Format("ZPLSDK:sendData - SocketException ipAddress:{0}, Error:{1}",
                            _prnAlias, sockEx.ToString());
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    // A SocketException supplies its own error code, so err can hold a system
                    // socket code instead of an ERROR value.
                    err = sockEx.ErrorCode;
                }
                catch (Exception e)
                {
                    string msg = string.Format("ZPLSDK:sendData - Exception ipAddress:{0}, Error:{1}",
                        _prnAlias, e.ToString());
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    err = (int)ERROR.UNKNOWN;
                }
            }

            /// <summary>
            /// Reads with one Receive call of at most 1024 bytes, so any longer reply is cut at
            /// that size. Zero bytes received gives FAILED_READ. So do a dead socket and any
            /// exception, including the timeout that setSocketOptions sets.
            /// </summary>
            private void readResponse(out string respData, out int err)
            {
                err = 0;
                respData = string.Empty;
                try
                {
                    if (_sock != null && _sock.Connected)
                    {
                        int dataRecieved = 0;
                        Byte[] recieveBuffer = new byte[1024];

                        if ((dataRecieved = _sock.Receive(recieveBuffer)) != -1)
                        {
                            if (dataRecieved == 0) err = (int)ERROR.FAILED_READ;

                            if (err == 0)
                            {
                                String reply = System.Text.Encoding.ASCII.GetString(recieveBuffer, 0, dataRecieved);
                                // Null characters are trimmed from both ends of the decoded ASCII
                                // text before it is logged and returned.
                                respData = reply.Trim(new char[] { '\0' });
                                string logMsg = string.Format("ZPLSDK:readResponse - response: {0}", respData);
                                Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                            }
                        }
                    }
                    else
                    {
                        err = (int)ERROR.FAILED_READ;
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.Message, Logger.LogLevel.Error);
                    err = (int)ERROR.FAILED_READ;
                }
            }
            #endregion

            #region IDISPOSABLE
            /// <summary>
            /// Disconnect runs first, so any exception it rethrows leaves Dispose before
            /// SuppressFinalize is reached.
            /// </summary>
            public void Dispose()
            {
                Disconnect();
                GC.SuppressFinalize(this);
            }
            void IDisposable.Dispose()
            {
                // The explicit interface member forwards to the public Dispose, so both routes
                // disconnect the same way.
                Dispose();
                GC.SuppressFinalize(this);
            }
            #endregion

            /// <summary>
            /// This is the element type of the layer arrays that print takes. Each element holds
            /// raw bytes together with the side and x, y values that go with them.
            /// </summary>
            private class JOBDATA
            {
                public Byte[] jobData;
                public short side;
                public int x, y;
            }
        }

        /// <summary>
        /// Writes and lookups are serialized on syncRoot. The Keys and Values views and the
        /// enumerators are not.
        /// </summary>
        class SafeDictionary<TKey, TValue> : IDictionary<TKey, TValue>
        {
            /// <summary>
            /// A private lock object, so no outside code can take this lock.
            /// </summary>
            private readonly object syncRoot = new object();
            private readonly Dictionary<TKey, TValue> d = new Dictionary<TKey, TValue>();

            public void Add(TKey key, TValue value)
            {
                lock (syncRoot)
                {
                    // A duplicate key makes the inner dictionary throw ArgumentException, and the
                    // contents stay unchanged.
                    d.Add(key, value);
                }
            }

            public bool ContainsKey(TKey key)
            {
                lock (syncRoot)
                {
                    return d.ContainsKey(key);
                }
            }

            public ICollection<TKey> Keys
            {
                get
                {
                    lock (syncRoot)
                    {
                        // Returns the inner dictionary's live key collection, which reflects later
                        // adds and removes.
                        return d.Keys;
                    }
                }
            }

            public bool Remove(TKey key)
            {
                lock (syncRoot)
                {
                    return d.Remove(key);
                }
            }

            public bool TryGetValue(TKey key, out TValue value)
            {
                lock (syncRoot)
                {
                    return d.TryGetValue(key, out value);
                }
            }

            public ICollection<TValue> Values
            {
                get
                {
                    lock (syncRoot)
                    {
                        return d.Values;
                    }
                }
            }

            /// <summary>
            /// The getter throws KeyNotFoundException for a missing key. The setter adds or
            /// overwrites and never throws on an existing key.
            /// </summary>
            public TValue this[TKey key]
            {
                get
                {
                    lock (syncRoot)
                    {
                        return d[key];
                    }
                }
                set
                {
                    lock (syncRoot)
                    {
                        d[key] = value;
                    }
                }
            }

            /// <summary>
            /// Goes through the dictionary's explicit collection Add, which behaves like Add(key,
            /// value), including throwing on a duplicate key.
            /// </summary>
            public void Add(KeyValuePair<TKey, TValue> item)
            {
                lock (syncRoot)
                {
                    ((IDictionary<TKey, TValue>)d).Add(item);
                }
            }

            public void Clear()
            {
                lock (syncRoot)
                {
                    d.Clear();
                }
            }

            /// <summary>
            /// A pair matches only when the key is present and its stored value equals item.Value
            /// under the default equality comparer.
            /// </summary>
            public bool Contains(KeyValuePair<TKey, TValue> item)
            {
                return ((IDictionary<TKey, TValue>)d).Contains(item);
            }

            /// <summary>
            /// Throws when the array has too little room from arrayIndex onward.
            /// </summary>
            public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
            {
                lock (syncRoot)
                {
                    ((IDictionary<TKey, TValue>)d).CopyTo(array, arrayIndex);
                }
            }

            public int Count
            {
                get { lock (syncRoot) { return d.Count; } }
            }

            public bool IsReadOnly
            {
                // Always false; the wrapper accepts writes.
                get { return false; }
            }

            /// <summary>
            /// Removes the entry only when both the key and the value match; a matching key with a
            /// different value leaves the entry in place.
            /// </summary>
            public bool Remove(KeyValuePair<TKey, TValue> item)
            {
                lock (syncRoot)
                {
                    return ((IDictionary<TKey, TValue>)d).Remove(item);
                }
            }

            public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
            {
                return ((IDictionary<TKey, TValue>)d).GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return ((IDictionary<TKey, TValue>)d).GetEnumerator();
            }
        }
    }
}
