/*
 * Sends one card print job to a printer as a sequence of text commands and raw image buffers, and
 * tracks the job's progress by action ID in a static table. The nested job object reads printer
 * status and the ribbon type, then runs a pass plan in printCard: single-sided, dual-sided with
 * one flip, or multi-flip. Each panel goes through the same upload chain: a GS header, the panel
 * bytes, a reply read, and a print command. Every panel and flip helper writes its error code into
 * the job's shared JobStatus entry. Each later step, and each success result, reads that entry, so
 * one error or a cancel stops the chain. openMutex obtains a named mutex that it opens or creates
 * with access rules for the world SID.
 */
namespace EVVIFEN {
    using Oracle.DataAccess.Client;
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.IO;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Management;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading;
    using GallaVo.ObroRio;
    using System.Xml.Serialization;
    using System.IO.Ports;
    using Org.BouncyCastle.Security;
    using Org.BouncyCastle.Crypto.Parameters;
    using Org.BouncyCastle.OpenSsl;
    using System.Linq;

    internal partial class MELVARIO {
        internal static byte[] _d = new byte[] { 0x00, 0x00, 0x00, 0x00 };
        internal static byte[] q = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Progress of every Series 3 and 7/8 print job of this process, by action ID. The job's
        /// runner writes it; GetJobStatus, CancelJob and the job count read it.
        /// </summary>
        private static readonly SafeDictionary<int, JobStatus> jobStatusStack = new SafeDictionary<int, JobStatus>();

        /// <summary>
        /// Per-job state held in jobStatusStack. The panel, flip and ribbon helpers pass errorCode
        /// as an out argument, so each printer command they send overwrites it. The helpers report
        /// success only when errorCode is 0 and jobCancelled is false. ipAddress and status start
        /// as empty strings, so a fresh entry's status can be tested with a regex, as ejectCard
        /// does.
        /// </summary>
        private class JobStatus {
            public string ipAddress = string.Empty;
            public string status = string.Empty;
            public int errorCode;
            public bool jobStarted, jobComplete, jobCancelled, readStatus;
            public AutoResetEvent cancelEvent;
        }

        /// <summary>
        /// The values match the side field of JOBDATA as isJobDualSided tests it: 0 for the front
        /// and 1 for the back.
        /// </summary>
        private enum eSIDE { FRONT = 0, BACK = 1 }
        /// <summary>
        /// Layer print types, the values of PRINT_TYPE.
        /// </summary>
        private enum eREQ { REQ_COLOR = 0, REQ_MONO = 2 }
        private enum eKConv { DIFF = 0, HALF = 1, K = 2, K_TAC = 3 }

        public partial class Z3SDK: IZBRSDK, IDisposable {
            #region PrintJob object
            private partial class SendZXP3PrintJob {
                /// <summary>
                /// Puts a handle to the named mutex into _mutex without taking ownership, and
                /// returns true when a handle was obtained. An existing mutex is opened directly. A
                /// missing one is created with allow rules for the world SID. If access is denied,
                /// the method reopens it with permission rights, grants Modify and Synchronize to
                /// the world SID, and opens it again. This retries once a second until maxWaitTime
                /// milliseconds pass. timeWaited is written only on that last path.
                /// </summary>
                private bool openMutex(string mutexName, int maxWaitTime, ref int timeWaited) {
                    bool loadSucess = false;
                    bool createdNew = false;
                    bool acquireMutex = false;
                    bool isAccessError = false;

                    try {
                        try {
                            _mutex = Mutex.OpenExisting(mutexName);
                            loadSucess = true;
                        } catch (WaitHandleCannotBeOpenedException) {
                            Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:openMutex - Mutex {0} does not exist", mutexName), Logger.LogLevel.Debug);
                            acquireMutex = true;
                        } catch (UnauthorizedAccessException) {
                            Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:openMutex - Unauthorized access to mutex {0}", mutexName), Logger.LogLevel.Debug);
                            isAccessError = true;
                        }

                        if (acquireMutex) {
                            // Modify and Synchronize for the world SID let processes under other
                            // accounts wait on and release the same mutex. ReadPermissions and
                            // ChangePermissions let them widen the rules later, as the
                            // access-denied path below does.
                            SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                            MutexSecurity mutxSec = new MutexSecurity();
                            MutexAccessRule rule = new MutexAccessRule(sid, MutexRights.Modify | MutexRights.Synchronize, AccessControlType.Allow);
                            mutxSec.AddAccessRule(rule);

                            rule = new MutexAccessRule(sid, MutexRights.ReadPermissions | MutexRights.ChangePermissions, AccessControlType.Allow);
                            mutxSec.AddAccessRule(rule);

                            // initiallyOwned is false, so this only creates or opens the handle.
                            // If another process created the mutex after the failed open, this
                            // constructor opens that one instead, and the method still returns
                            // true.
                            _mutex = new Mutex(false, mutexName, out createdNew, mutxSec);
                            loadSucess = true;
                        } else if (isAccessError) {
                            // The loop body runs at least once, even when maxWaitTime is 0 or
                            // negative, and each failed attempt sleeps 1000 ms before the deadline
                            // check. For example, maxWaitTime 5000 allows about five attempts.
                            int timeNow = Environment.TickCount;

                            do {
                                try {
                                    // Opening with only ReadPermissions and ChangePermissions can
                                    // succeed where the default rights were refused, and it is
                                    // enough to edit the access rules.
                                    _mutex = Mutex.OpenExisting(mutexName, MutexRights.ReadPermissions | MutexRights.ChangePermissions);
                                    MutexSecurity mutxSec = _mutex.GetAccessControl();
                                    SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                                    MutexAccessRule rule = new MutexAccessRule(sid, MutexRights.Modify | MutexRights.Synchronize, AccessControlType.Allow);
                                    mutxSec.AddAccessRule(rule);

                                    _mutex.SetAccessControl(mutxSec);
                                    // After the rules are widened, the mutex is opened again with
                                    // default rights, so later waits and releases go through a
                                    // handle that carries Synchronize and Modify.
                                    _mutex = Mutex.OpenExisting(mutexName);
                                    timeWaited = Environment.TickCount - timeNow;
                                    // The value is clamped so it never exceeds maxWaitTime. For
                                    // example, 5300 ms elapsed with maxWaitTime 5000 reports 5000.
                                    if (timeWaited > maxWaitTime) { timeWaited = maxWaitTime; }
                                    loadSucess = true;
                                    break;
                                } catch (UnauthorizedAccessException uex) {
                                    loadSucess = false;
                                    Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:openMutex - Unable to change permissions: {0}", uex.Message), Logger.LogLevel.Error);
                                }

                                Thread.Sleep(1000);
                            } while (Environment.TickCount < (timeNow + maxWaitTime));
                        }
                    } catch (Exception ex) {
                        // Any other failure, including one while creating the mutex, is logged and
                        // makes the method return false rather than throw.
                        loadSucess = false;
                        Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    }

                    return loadSucess;
                }

                /// <summary>
                /// Returns true as soon as any JOBDATA entry has side 1. dualSided is set on the
                /// back entry itself, so front data is not needed for a true result. Entries with
                /// other side values are ignored, and an empty jobData gives false.
                /// </summary>
                private bool isJobDualSided() {
                    bool dualSided = false;
                    bool hasFrontData = false;
                    bool hasBackData = false;

                    foreach (JOBDATA sideData in jobData) {
                        if (sideData.side == 0) {
                            hasFrontData = true;
                        } else if (sideData.side == 1) {
                            hasBackData = true;
                            dualSided = true;
                        }

                        if (hasFrontData) {
                            if (hasBackData) {
                                dualSided = true;
                                break;
                            }
                        }
                    }

                    return dualSided;
                }

                /// <summary>
                /// Multi-flip applies only to a YMCKO ribbon where the front has no K image and the
                /// back has only a K image (no Y, M, C or O). The front's colour and overlay then
                /// share one pass, and the card is flipped for the back's K. imgFront and imgBack must
                /// not be null.
                /// </summary>
                private bool isMultiFlipRequired(string ribbonType, ImageData imgFront, ImageData imgBack) {
                    // The comparison is exact and case-sensitive. So YMCKOK and HALF ribbons never
                    // take the multi-flip path, even though printCard groups them with YMCKO.
                    bool multiFlip = false;

                    // YMCOK
                    if (ribbonType == "YMCKO" && imgFront.kData == null && imgBack.yData == null && imgBack.mData == null &&
                        imgBack.cData == null && imgBack.oData == null && imgBack.kData != null) {
                        multiFlip = true;
                    }

                    return multiFlip;
                }

                /// <summary>
                /// Points the zbrRaster library at the LUTS.txt and LUTSKD.txt tables and loads
                /// ProcessParams.txt. All three files sit in one fixed folder under the common
                /// application data directory. Returns true only when ZBRReadProcessParams returns
                /// 1. Any exception is logged and rethrown, so a caller sees an exception rather
                /// than false.
                /// </summary>
                private bool loadRasterLuts() {
                    bool loaded = false;

                    try {
                        string programDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString();
                        string zxpPath = String.Format(@"{0}\Fabrikam Labs\Enterprise\ZXP\Common", programDataPath);
                        string lutsFilePath = String.Format(@"{0}\LUTS.txt", zxpPath);
                        string lutsKDFilePath = String.Format(@"{0}\LUTSKD.txt", zxpPath);
                        string processParamsFilePath = String.Format(@"{0}\ProcessParams.txt", zxpPath);

                        zbrRaster.ZBRSetLUTSFilePaths(Encoding.ASCII.GetBytes(lutsFilePath), Encoding.ASCII.GetBytes(lutsKDFilePath));

                        if (zbrRaster.ZBRReadProcessParams(Encoding.ASCII.GetBytes(processParamsFilePath)) == 1) {
                            loaded = true;
                        } else {
                            loaded = false;
                        }
                    } catch (Exception ex) {
                        Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                        throw;
                    }

                    return loaded;
                }

                /// <summary>
                /// Sends ?STAT and reduces the reply to one error code. The reply is split on
                /// spaces, and field 4 is the printer's error number. Only when that number is 0
                /// are the flags in fields 0 to 2 checked, in that order, so a jam in field 0 wins
                /// over a cover state in field 2. Example: "0 0 2 0 0" gives ZBRERR_COVER_OPEN, and
                /// "0 0 0 0 7" gives 7.
                /// </summary>
                private void checkStatus(out int error) {
                    error = 0;

                    try {
                        string responseStr = string.Empty;

                        sendCommand("?STAT", out responseStr, true, out error);

                        if (error == 0) {
                            string[] responseData = null;

                            // An empty reply, or one with fewer than five fields, leaves error at
                            // the 0 that sendCommand returned, so the status reads as no error.
                            if (!string.IsNullOrEmpty(responseStr)) {
                                responseStr = responseStr.TrimEnd();
                                responseData = responseStr.Split(' ');

                                if (responseData.Length >= 5) {
                                    int jrError = 0;

                                    // A non-numeric field 4 is reported as a communication error
                                    // rather than treated as 0.
                                    if (!int.TryParse(responseData[4], out jrError)) {
                                        jrError = (int)ErrorMessage.ZBRERR_COMMUNICATION;
                                    }

                                    if (jrError == 0) {
                                        if (responseData[0] == "1") {
                                            jrError = (int)ErrorMessage.ZBRERR_CARD_JAM;
                                        } else if (responseData[1] == "1") {
                                            jrError = (int)ErrorMessage.ZBRERR_CLEANING;
                                        } else if (responseData[2] == "1") {
                                            jrError = (int)ErrorMessage.ZBRERR_MAG_ENCODER;
                                        } else if (responseData[2] == "2") {
                                            jrError = (int)ErrorMessage.ZBRERR_COVER_OPEN;
                                        } else if (responseData[2] == "3") {
                                            jrError = (int)ErrorMessage.ZBRERR_PRINTER_IDLE;
                                        }
                                    }

                                    error = jrError;
                                }
                            }
                        }
                    } catch (Exception ex) {
                        // Any exception is logged and reported through error as
                        // ZBRERR_COMMUNICATION instead of propagating.
                        Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                        error = (int)ErrorMessage.ZBRERR_COMMUNICATION;
                    }
                }

                /// <summary>
                /// Starts a job with MASTER, then sends the JOB mode from sendJobCmd, SXY 1 and
                /// MIS. Each later command is sent only if the one before returned no error. When
                /// frontData is true, a failed MASTER still lets the sequence continue, and error
                /// is then overwritten by the JOB command's result.
                /// </summary>
                private void sendJobInitCommands(bool frontData, bool dualSided, bool multiFlip, out int error) {
                    error = 0;
                    string responseStr = string.Empty;

                    sendCommand("MASTER", out responseStr, false, out error);

                    if (error == 0 || frontData == true) {
                        sendJobCmd(dualSided, multiFlip, out error);

                        if (error == 0) {
                            sendCommand("SXY 1", out responseStr, false, out error);

                            if (error == 0) {
                                sendCommand("MIS", out responseStr, false, out error);
                            }
                        }
                    }
                }

                /// <summary>
                /// Chooses the JOB mode. JOB 0 is for single-sided jobs, where multiFlip is
                /// ignored. JOB 1 is for dual-sided jobs with a normal flip, and JOB 2 for
                /// dual-sided jobs with multi-flip.
                /// </summary>
                private void sendJobCmd(bool dualSided, bool multiFlip, out int error) {
                    string cmd = string.Empty;
                    string responseStr = string.Empty;

                    if (dualSided == false) {
                        cmd = "JOB 0";
                    } else if (dualSided == true && multiFlip == false) {
                        cmd = "JOB 1";
                    } else {
                        cmd = "JOB 2";
                    }

                    sendCommand(cmd, out responseStr, false, out error);
                }

                /// <summary>
                /// Clears the encoder buffers with &amp;R, then offers tracks 1 to 3 to
                /// bufferMagData. All three calls run, and encodeMagData is called only if at least
                /// one returned true. With no track accepted, error stays 0 and nothing is encoded.
                /// </summary>
                private void encodeMag(out int error) {
                    error = 0;
                    clearMagBuffers(out error);

                    if (error == 0) {
                        bool trk1DataLoaded = bufferMagData(1, trk1Data);
                        bool trk2DataLoaded = bufferMagData(2, trk2Data);
                        bool trk3DataLoaded = bufferMagData(3, trk3Data);

                        if (trk1DataLoaded || trk2DataLoaded || trk3DataLoaded) {
                            error = encodeMagData();
                        }
                    }
                }
                private void clearMagBuffers(out int error) {
                    error = 0;
                    string responseStr = string.Empty;

                    sendCommand("&R", out responseStr, false, out error);
                }

                /// <summary>
                /// Runs the print passes for one card by ribbon type, then ejects it. Each failed
                /// pass throws, so ejectCard is reached only when every pass of the branch
                /// succeeded. An unknown ribbon records errorCode 35 and throws without ejecting.
                /// The exceptions propagate to the caller. imgFront and imgBack must not be null,
                /// because every branch reads their fields.
                /// </summary>
                private void printCard(string ribbonType, bool dualSided, bool multiFlip, ImageData imgFront, ImageData imgBack) {
                    Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:printCard - actionID:{0}, ribbonType:{1}, dualSided:{2}, multiFlip:{3}", actionID, ribbonType, dualSided, multiFlip), Logger.LogLevel.Debug);

                    switch (ribbonType) {
                        case "YMCKO":
                        case "YMCKOK":
                        case "HALF":
                            // YMCOK
                            if (multiFlip) {
                                Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:printCard - YMCOK actionID:{0}", actionID), Logger.LogLevel.Debug);
                                if (!printYMCOK(imgFront.yData, imgFront.mData, imgFront.cData, imgFront.oData, imgBack.kData, imgBack.monoStartPos, imgBack.monoEndPos)) {
                                    throw new Exception("Print YMCOK failed.");
                                }
                            } else {    // YMCKO Ribbon or YMCKOK
                                Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:printCard - YMCKO Front actionID:{0}", actionID), Logger.LogLevel.Debug);
                                if (!printYMCKO(dualSided, imgFront.yData, imgFront.mData, imgFront.cData, imgFront.kData, imgFront.oData, imgFront.monoStartPos, imgFront.monoEndPos)) {
                                    throw new Exception("Print YMCKO front failed");
                                }
                            }

                            // The back is printed with dualSided false, so its O panel uses 30,
                            // and its K uses 10 when an overlay follows. Example: a dual-sided
                            // YMCKO job with overlays prints front K at 10 and O at 10, flips,
                            // then prints back K at 10 and O at 30.
                            if (dualSided && !multiFlip) {
                                if (flipCard()) {
                                    Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:printCard - YMCKO Back actionID:{0}", actionID), Logger.LogLevel.Debug);
                                    if (!printYMCKO(false, imgBack.yData, imgBack.mData, imgBack.cData, imgBack.kData, imgBack.oData, imgBack.monoStartPos, imgBack.monoEndPos)) {
                                        throw new Exception("Print YMCKO back failed.");
                                    }
                                } else {
                                    throw new Exception("Color flip card failed.");
                                }
                            }

                            ejectCard();
                            break;
                        // Front K uses position 30, or 10 when the job is dual-sided, and back K
                        // always uses 30. A back K image is printed whenever present, with a flip
                        // only on dual-sided jobs; otherwise no flip is sent before it.
                        case "MONO": {
                                // Print Panel K
                                if (imgFront.kData != null) {
                                    int crdPos = 30;

                                    if (dualSided) {
                                        crdPos = 10;
                                    }

                                    if (!printKPanel(crdPos, imgFront.kData, imgFront.monoStartPos, imgFront.monoEndPos)) {
                                        throw new Exception("MONO printKPanel front failed");
                                    }
                                }

                                if (imgBack.kData != null) {
                                    if (dualSided && !flipCard()) {
                                        throw new Exception("MONO flip card failed");
                                    }

                                    if (!printKPanel(30, imgBack.kData, imgBack.monoStartPos, imgBack.monoEndPos)) {
                                        throw new Exception("MONO printKPanel back failed");
                                    }
                                }
                            }

                            ejectCard();
                            break;
                        // K panels always use position 20. The front O uses 30, or 10 on
                        // dual-sided jobs, and the back O uses 30. The front O is sent only when
                        // the front also has K data, because it is nested inside that check.
                        case "KRO": {
                                // Print K Panel
                                if (imgFront.kData != null) {
                                    if (!printKPanel(20, imgFront.kData, imgFront.monoStartPos, imgFront.monoEndPos)) {
                                        throw new Exception("KRO printKPanel front failed");
                                    }

                                    // Print O Panel
                                    if (imgFront.oData != null) {
                                        int crdPos = 30;

                                        if (dualSided) {
                                            crdPos = 10;
                                        }

                                        if (!printOPanel(crdPos, imgFront.oData)) {
                                            throw new Exception("KRO printOPanel front failed");
                                        }
                                    }
                                }

                                if (imgBack.kData != null) {
                                    if (dualSided && !flipCard()) {
                                        throw new Exception("KRO flip card failed");
                                    }

                                    if (!printKPanel(20, imgBack.kData, imgBack.monoStartPos, imgBack.monoEndPos)) {
                                        throw new Exception("KRO printKPanel back failed");
                                    }

                                    if (imgBack.oData != null && !printOPanel(30, imgBack.oData)) {
                                        throw new Exception("KRO printOPanel back failed");
                                    }
                                }
                            }

                            ejectCard();
                            break;
                        // Follows the same plan as KRO, but K goes through printKdPanel, which
                        // takes no position or mono range.
                        case "KDO": {
                                if (imgFront.kData != null) {
                                    if (!printKdPanel(imgFront.kData)) {
                                        throw new Exception("KDO printKdPanel front failed");
                                    }

                                    if (imgFront.oData != null) {
                                        int crdPos = 30;

                                        if (dualSided) {
                                            crdPos = 10;
                                        }

                                        if (!printOPanel(crdPos, imgFront.oData)) {
                                            throw new Exception("KDO printOPanel front failed");
                                        }
                                    }
                                }

                                if (imgBack.kData != null) {
                                    if (dualSided && !flipCard()) {
                                        throw new Exception("KDO flipCard failed");
                                    }

                                    if (!printKdPanel(imgBack.kData)) {
                                        throw new Exception("KDO printKdPanel back failed");
                                    }

                                    if (imgBack.oData != null && !printOPanel(30, imgBack.oData)) {
                                        throw new Exception("KDO printOPanel back failed");
                                    }
                                }
                            }

                            ejectCard();
                            break;
                        default:
                            // The code is stored before the throw so the job's status entry
                            // carries the failure. The message also names the rejected ribbon
                            // string.
                            jobStatusStack[actionID].errorCode = 35;
                            throw new Exception(String.Format("Unknown ribbon type - {0}", ribbonType));
                    }
                }

                /// <summary>
                /// Prints the Y, M, C, K and O panels in that order on one side, and a null panel
                /// array is skipped without error. K uses position 10 when the card will be flipped
                /// or an overlay follows, else 30. O uses 10 when the job is dual-sided, else 30.
                /// The result comes from the shared job status, so any step that set errorCode or
                /// saw a cancel makes it false. This includes the O panel, whose own return value
                /// is not used.
                /// </summary>
                private bool printYMCKO(bool dualSided, byte[] yData, byte[] mData, byte[] cData, byte[] kData, byte[] oData, int monoStartPos, int monoEndPos) {
                    bool success = false;

                    try { 
                        if (!printYPanel(yData)) {
                            throw new Exception("printYPanel failed");
                        }

                        if (!printMPanel(mData)) {
                            throw new Exception("printMPanel failed");
                        }

                        if (!printCPanel(cData)) {
                            throw new Exception("printCPanel failed");
                        }

                        int crdPos = 0;

                        if (dualSided || oData != null) {
                            crdPos = 10;
                        } else {
                            crdPos = 30;
                        }

                        if (!printKPanel(crdPos, kData, monoStartPos, monoEndPos)) {
                            throw new Exception("printKPanel failed");
                        }

                        if (dualSided) {
                            crdPos = 10;
                        } else {
                            crdPos = 30;
                        }

                        printOPanel(crdPos, oData);
                    } catch (Exception ex) {
                        // The exception only stops the remaining panels. It is logged with the
                        // current cancel flag and error code and is not rethrown.
                        string msg = String.Format("Z3SDK:SendZXP3PrintJob:printYMCKO - Error: {2}, JobCanceled:{0}, JobErrorCode:{1}", jobStatusStack[actionID].jobCancelled, jobStatusStack[actionID].errorCode, ex.ToString());

                        Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    }

                    if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                        success = true;
                    }

                    return success;
                }

                /// <summary>
                /// Runs the multi-flip sequence: Y, M and C on the front, a flip, the K image at
                /// position 10, a second flip, then the overlay at 30. Parameters arrive as front
                /// colour and overlay plus the back's K, matching printCard's call. Success is
                /// judged from the shared job status, as in printYMCKO.
                /// </summary>
                private bool printYMCOK(byte[] yData, byte[] mData, byte[] cData, byte[] oData, byte[] kData, int monoStartPos, int monoEndPos) {
                    bool success = false;

                    try { 
                        if (!printYPanel(yData)) {
                            throw new Exception("printYPanel failed");
                        }

                        if (!printMPanel(mData)) {
                            throw new Exception("printMPanel failed");
                        }

                        if (!printCPanel(cData)) {
                            throw new Exception("printCPanel failed");
                        }

                        // If the first flip fails, neither K nor O is printed. The second flip
                        // must also succeed before the overlay, so the overlay goes down after two
                        // flips, on the side that received the colour panels.
                        if (!flipCard()) {
                            throw new Exception("flipCard(1) failed");
                        }

                        int crdPos = 10;

                        if (!printKPanel(crdPos, kData, monoStartPos, monoEndPos)) {
                            throw new Exception("printKPanel failed");
                        }

                        if (!flipCard()) {
                            throw new Exception("flipCard(2) failed");
                        }

                        crdPos = 30;
                        printOPanel(crdPos, oData);
                    } catch (Exception ex) {
                        string msg = String.Format("Z3SDK:SendZXP3PrintJob:printYMCOK - Error: {2}, JobCanceled:{0}, JobErrorCode:{1}", jobStatusStack[actionID].jobCancelled, jobStatusStack[actionID].errorCode, ex.ToString());

                        Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    }

                    if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                        success = true;
                    }

                    return success;
                }

                /// <summary>
                /// Uploads the yellow panel. A GS header names panel 0, sendBufferData sends the
                /// bytes, the printer's reply is read, and IS 0 prints the panel. Each step writes
                /// straight into the job's errorCode. The reply read and the print command are
                /// skipped once a cancel or error is seen.
                /// </summary>
                private bool printYPanel(byte[] yData) {
                    bool success = false;
                    string responseStr = string.Empty;

                    // With no Y data the panel is skipped and logged. The method then returns what
                    // the job status already holds, so an earlier error still yields false.
                    if (yData != null) {
                        sendGSCommand("GS 0 32 0 0 1024 640 ", out responseStr, false, out jobStatusStack[actionID].errorCode);

                        sendBufferData(yData, out jobStatusStack[actionID].errorCode);

                        if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                            readResponse(out responseStr, out jobStatusStack[actionID].errorCode);

                            if (jobStatusStack[actionID].errorCode == 0) {
                                sendCommand("IS 0", out responseStr, false, out jobStatusStack[actionID].errorCode);
                            }
                        }
                    } else {
                        Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:printYPanel - actionID:{0} no image data", actionID), Logger.LogLevel.Debug);
                    }

                    if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                        success = true;
                    }

                    return success;
                }

                /// <summary>
                /// Runs the same upload as printYPanel for the magenta data, as panel 1, printed
                /// with IS 1. Null data is skipped the same way.
                /// </summary>
                private bool printMPanel(byte[] mData) {
                    bool success = false;
                    string responseStr = string.Empty;

                    if (mData != null) {
                        sendGSCommand("GS 1 32 0 0 1024 640 ", out responseStr, false, out jobStatusStack[actionID].errorCode);

                        sendBufferData(mData, out jobStatusStack[actionID].errorCode);

                        if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                            readResponse(out responseStr, out jobStatusStack[actionID].errorCode);

                            if (jobStatusStack[actionID].errorCode == 0) {
                                sendCommand("IS 1", out responseStr, false, out jobStatusStack[actionID].errorCode);
                            }
                        }
                    } else {
                        Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:printMPanel - actionID:{0} no image data", actionID), Logger.LogLevel.Debug);
                    }

                    if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                        success = true;
                    }

                    return success;
                }

                /// <summary>
                /// Runs the same upload as printYPanel for the cyan data, as panel 2, printed with
                /// IS 2. Null data is skipped the same way.
                /// </summary>
                private bool printCPanel(byte[] cData) {
                    bool success = false;
                    string responseStr = string.Empty;

                    if (cData != null) {
                        sendGSCommand("GS 2 32 0 0 1024 640 ", out responseStr, false, out jobStatusStack[actionID].errorCode);

                        sendBufferData(cData, out jobStatusStack[actionID].errorCode);

                        if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                            readResponse(out responseStr, out jobStatusStack[actionID].errorCode);

                            if (jobStatusStack[actionID].errorCode == 0) {
                                sendCommand("IS 2", out responseStr, false, out jobStatusStack[actionID].errorCode);
                            }
                        }
                    } else {
                        Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:printCPanel - actionID:{0} no image data", actionID), Logger.LogLevel.Debug);
                    }

                    if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                        success = true;
                    }

                    return success;
                }

                private bool printKPanel(int crdPos, byte[] kData, int startPos, int endPos) {
                    bool success = false;
                    string responseStr = string.Empty;

                    if (kData != null) {
                        sendCommand("F", out responseStr, false, out jobStatusStack[actionID].errorCode);

                        string kgsCommand = String.Format("GS 4 32 {0} 0 {1} 640 ", startPos, (endPos - startPos));
                        sendGSCommand(kgsCommand, out responseStr, false, out jobStatusStack[actionID].errorCode);

                        sendBufferData(kData, out jobStatusStack[actionID].errorCode);

                        if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                            readResponse(out responseStr, out jobStatusStack[actionID].errorCode);

                            if (jobStatusStack[actionID].errorCode == 0) {
                                string panelCommand = String.Format("I {0}", crdPos);
                                sendCommand(panelCommand, out responseStr, false, out jobStatusStack[actionID].errorCode);
                            }
                        }
                    } else {
                        Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:prinKPanel - actionID:{0} no image data", actionID), Logger.LogLevel.Debug);
                    }

                    if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                        success = true;
                    }

                    return success;
                }

                /// <summary>
                /// Handles the black panel for the KDO ribbon: F, a fixed GS header for panel 3,
                /// the bytes, the reply, then IS 3. Unlike printKPanel it takes no range or card
                /// position.
                /// </summary>
                private bool printKdPanel(byte[] kData) {
                    bool success = false;
                    string responseStr = string.Empty;

                    if (kData != null) {
                        sendCommand("F", out responseStr, false, out jobStatusStack[actionID].errorCode);

                        sendGSCommand("GS 3 32 0 0 1024 640 ", out responseStr, false, out jobStatusStack[actionID].errorCode);

                        sendBufferData(kData, out jobStatusStack[actionID].errorCode);

                        if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                            readResponse(out responseStr, out jobStatusStack[actionID].errorCode);

                            if (jobStatusStack[actionID].errorCode == 0) {
                                string panelCommand = "IS 3";
                                sendCommand(panelCommand, out responseStr, false, out jobStatusStack[actionID].errorCode);
                            }
                        }
                    } else {
                        Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:printKdPanel - actionID:{0} no image data", actionID), Logger.LogLevel.Debug);
                    }

                    if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                        success = true;
                    }

                    return success;
                }

                /// <summary>
                /// Uploads the overlay as panel 5 and prints it with IV and the card position. In
                /// every caller the position is 10 when a flip follows and 30 otherwise.
                /// </summary>
                private bool printOPanel(int crdPos, byte[] oData) {
                    bool success = false;
                    string responseStr = string.Empty;

                    if (oData != null) {
                        sendGSCommand("GS 5 32 0 0 1024 640 ", out responseStr, false, out jobStatusStack[actionID].errorCode);

                        sendBufferData(oData, out jobStatusStack[actionID].errorCode);

                        if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                            readResponse(out responseStr, out jobStatusStack[actionID].errorCode);

                            if (jobStatusStack[actionID].errorCode == 0) {
                                string panelCommand = String.Format("IV {0}", crdPos);
                                sendCommand(panelCommand, out responseStr, false, out jobStatusStack[actionID].errorCode);
                            }
                        }
                    } else {
                        Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:printOPanel - actionID:{0} no image data", actionID), Logger.LogLevel.Debug);
                    }

                    if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                        success = true;
                    }

                    return success;
                }

                /// <summary>
                /// Waits 100 ms, then sends MF. Returns true only if the MF reply left errorCode at
                /// 0 and the job is not cancelled. Every caller throws on false, so the other side
                /// is never printed after a failed flip.
                /// </summary>
                private bool flipCard() {
                    bool success = false;
                    string responseStr = string.Empty;

                    System.Threading.Thread.Sleep(100);
                    sendCommand("MF", out responseStr, true, out jobStatusStack[actionID].errorCode);

                    if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                        success = true;
                    } else {
                        Logger.WriteToLog("Z3SDK:SendZXP3PrintJob:flipCard - job cancelled or error", Logger.LogLevel.Debug);
                    }

                    return success;
                }

                /// <summary>
                /// Sets the status to ejecting_eject unless it already mentions a cancel, in either
                /// spelling and any case, so a cancelled job keeps that status. MO's error goes to
                /// a local variable, so the result reflects only the job's earlier errorCode and
                /// cancel flag.
                /// </summary>
                private bool ejectCard() {
                    if (!Regex.IsMatch(jobStatusStack[actionID].status, "(canceled|cancelled)", RegexOptions.IgnoreCase)) {
                        jobStatusStack[actionID].status = "ejecting_eject";
                    }

                    int error = 0;
                    bool success = false;
                    string responseStr = string.Empty;

                    System.Threading.Thread.Sleep(100);

                    sendCommand("MO", out responseStr, true, out error);

                    if (!jobStatusStack[actionID].jobCancelled && jobStatusStack[actionID].errorCode == 0) {
                        success = true;
                    }

                    return success;
                }

                /// <summary>
                /// Sends !RIBBON and maps the numeric reply to the ribbon names that printCard
                /// switches on. Several codes share a name; for example, a reply of 51 gives
                /// YMCKOK. An unknown code or a non-numeric reply leaves ribType empty, and
                /// printCard rejects that as an unknown ribbon type.
                /// </summary>
                private void getRibbonType(out string ribType) {
                    ribType = string.Empty;
                    string responseStr = string.Empty;

                    sendCommand("!RIBBON", out responseStr, true, out jobStatusStack[actionID].errorCode);

                    if (jobStatusStack[actionID].errorCode == 0) {
                        Int16 ribbonType = -1;

                        if (Int16.TryParse(responseStr, out ribbonType)) {
                            switch (ribbonType) {
                                case 0:
                                case 1:
                                    ribType = "MONO";
                                    break;
                                case 2:
                                case 50:
                                case 65:
                                    ribType = "YMCKO";
                                    break;
                                case 5:
                                case 51:
                                case 66:
                                    ribType = "YMCKOK";
                                    break;
                                case 16:
                                case 54:
                                case 68:
                                    ribType = "KDO";
                                    break;
                                case 17:
                                case 53:
                                case (int)ErrorMessage.ZBRERR_COMMUNICATION:
                                    ribType = "KRO";
                                    break;
                                case 30:
                                case 52:
                                case 64:
                                    ribType = "HALF";
                                    break;
                                default:
                                    Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:getRibbonType - IP Address:{0}, Unknown ribbon type:{1}, ",
                                        ipAddr, ribbonType), Logger.LogLevel.Debug);
                                    break;
                            }
                        } else {
                            Logger.WriteToLog(String.Format("Z3SDK:SendZXP3PrintJob:getRibbonType - bad response from printer"), Logger.LogLevel.Error);
                        }
                    }
                }
            }
            #endregion
        }
    }
}
