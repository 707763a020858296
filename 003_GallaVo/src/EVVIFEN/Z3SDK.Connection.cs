/*
 * Handles the network side of a card printer driver class. Connect takes a named system mutex for
 * the printer alias, opens a TCP socket within a timeout and records the printer's current error
 * as the alarm; Disconnect closes the socket and releases the mutex. The socket, alias and mutex
 * are instance state that the send helpers pass on to the print job, so Connect must succeed
 * before any command or data is sent. Errors travel as integer codes: a NAK reply is parsed into a
 * code, and each code maps to readable text. Many interface members here return empty, null or
 * zero values or ignore their arguments; only the K-panel mode, image parameters and data path are
 * kept.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GallaVo.ObroRio;

namespace EVVIFEN
{
    internal partial class MELVARIO
    {
        public partial class Z3SDK : IZBRSDK, IDisposable
        {
            #region Private member variables
            /// <summary>
            /// Static, so one counter value is shared by every instance in the process.
            /// </summary>
            private static int zxp3ActionID = 0;

            /// <summary>
            /// Stays null until layers are stored; Reprint treats null as nothing to reprint.
            /// </summary>
            private JOBDATA[] _jobData = null;
            /// <summary>
            /// Set to the address string Connect was given, including any ":port"; it names the
            /// printer in log lines and command calls.
            /// </summary>
            private string _prnAlias = string.Empty;
            private string _dataPath = string.Empty;
            private string _ribbonDesc = string.Empty;
            /// <summary>
            /// Holds whatever JobControlKModeSet last cast from its short argument; no range check
            /// is made.
            /// </summary>
            private KMODE kPanelMode = KMODE.None;
            private PRINTER_IMAGE_PARAMS _imgParams;
            /// <summary>
            /// Null whenever there is no open connection; Connect uses null as the signal to open
            /// one.
            /// </summary>
            private Socket sock;
            /// <summary>
            /// Non-null only while this instance has waited on the printer mutex successfully, so
            /// Disconnect knows whether there is a mutex to release.
            /// </summary>
            private Mutex _mutex;
            /// <summary>
            /// Set true only when the mutex wait times out, and cleared only by Disconnect, so a
            /// later successful Connect does not reset it.
            /// </summary>
            private bool printerBusy = false;
            #endregion

            /// <summary>
            /// One graphic layer of the next print, as BuildGraphicLayer and MagDataOnly store it.
            /// side and printType start at -1, so a magOnly layer belongs to no card side.
            /// </summary>
            private class JOBDATA
            {
                /// <summary>
                /// At -1 this layer belongs to no card side.
                /// </summary>
                public short side = -1;
                public short printType = -1;
                public int x, y, opacity, fillColor;
                public int yIntensity, mIntensity, cIntensity, kIntensity;
                public KMODE kMode;
                public short graphicType;
                public int kConvType;
                public byte[] graphicData;
                public bool magOnly;
            }

            /// <summary>
            /// Device error codes: 0 is success, the others are the NAK and ?STAT codes the printer
            /// reports, plus 67 for a failed transfer.
            /// </summary>
            private enum ErrorMessage
            {
                ZBRERR_SUCCESS = 0,
                ZBRERR_PRINTER_IDLE = 1,
                ZBRERR_CARD_JAM = 7,
                ZBRERR_COVER_OPEN = 8,
                ZBRERR_MAG_ENCODER = 35,
                ZBRERR_CLEANING = 51,
                ZBRERR_COMMUNICATION = 67,
                ZBRERR_UNKNOWN_COMMAND = 99
            }

            public Z3SDK()
            {
                // A new instance starts disconnected with no alarm and empty alarm and message
                // texts.
                this.connected = false;
                alarm = 0;
                alarmDescr = this.msg = string.Empty;
            }

            #region IZBRSDK properties
            public bool connected { get; set; }

            public Int16 alarm { get; set; }

            public string alarmDescr { get; set; }

            public string msg { get; set; }

            public bool IsPrinterBusy
            {
                get { return printerBusy; }
            }

            public bool HasLaminator
            {
                // This printer class never reports a laminator.
                get { return false; }
            }

            public string SetDataDirectory
            {
                set { _dataPath = value; }
            }

            public PRINTER_IMAGE_PARAMS SetImageParams
            {
                set { _imgParams = value; }
            }
            #endregion

            #region Connectivity
            /// <summary>
            /// A Series 3 serves one host at a time: the connection holds the printer's mutex, the
            /// same one a print job waits for, until Disconnect. When the mutex is held elsewhere
            /// for a second, the printer is reported busy.
            /// </summary>
            protected virtual bool holdsPrinter
            {
                // Derived classes can return false to connect without taking the mutex, so the
                // printer is never reported busy for them.
                get { return true; }
            }

            public bool Connect(string ipAddr, float timeout)
            {
                bool resVal = false;

                try
                {
                    // When a socket already exists, Connect returns true at once and neither waits
                    // on the mutex again nor refreshes the alarm.
                    if (sock == null)
                    {
                        if (holdsPrinter)
                        {
                            _mutex = new Mutex(false, printerMutexName(ipAddr));
                            // Waits at most 1000 ms; on timeout the mutex handle is closed without
                            // a release, because it was never acquired.
                            if (!_mutex.WaitOne(1000))
                            {
                                printerBusy = true;
                                this.connected = false;
                                _mutex.Close();
                                _mutex = null;
                                Logger.WriteToLog(string.Format("Z3SDK:Connect - printer mutex timed out, ipAddress {0}", ipAddr), Logger.LogLevel.Debug);
                                return false;
                            }
                        }

                        // A null result means the connect did not finish in time, and the else
                        // branch then runs Disconnect to release the mutex taken above.
                        sock = openSocket(ipAddr, timeout);
                        if (sock != null)
                        {
                            _prnAlias = ipAddr;
                            this.connected = resVal = true;

                            // The printer's current state is the connection's alarm.
                            PrinterStatusStruct ps = new PrinterStatusStruct();
                            // Runs after connected is set true, so the status query goes over the
                            // socket just opened.
                            GetPrinterStatus(ref ps);
                            // The error value is narrowed to short; the description stays empty
                            // when the error is 0.
                            alarm = (short)ps.error;
                            alarmDescr = ps.error == 0 ? string.Empty : ps.status;
                        }
                        else
                        {
                            Disconnect();
                            Logger.WriteToLog(string.Format("Z3SDK:Connect - Failed connect to ipAddress {0}", ipAddr), Logger.LogLevel.Debug);
                        }
                    }
                    else
                    {
                        resVal = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including a bad port number in the alias, closes the socket
                    // and releases the mutex before being rethrown to the caller.
                    Disconnect();
                    Logger.WriteToLog(string.Format("Z3SDK:Connect - ipAddress: {0}, Exception: {1}", ipAddr, ex.ToString()), Logger.LogLevel.Error);
                    throw;
                }

                return resVal;
            }

            public void Disconnect()
            {
                try
                {
                    if (sock != null)
                    {
                        try
                        {
                            // Shutdown errors are ignored so that Close still runs on a socket the
                            // printer has already dropped.
                            sock.Shutdown(SocketShutdown.Both);
                        }
                        catch { }
                        sock.Close();
                    }
                }
                finally
                {
                    // The finally block releases the mutex and resets connected and busy even if
                    // Close throws; with nothing open, Disconnect just resets the state.
                    if (_mutex != null)
                    {
                        try
                        {
                            // An exception here, for example when called from a thread that does
                            // not own the mutex, is logged and the handle is still closed.
                            _mutex.ReleaseMutex();
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteToLog(string.Format("Z3SDK:Disconnect - Exception: {0}", ex.ToString()), Logger.LogLevel.Error);
                        }
                        _mutex.Close();
                        _mutex = null;
                    }
                    sock = null;
                    this.connected = false;
                    printerBusy = false;
                }
            }

            public void Dispose()
            {
                // Closes the socket and releases the printer mutex through the same path as
                // Disconnect.
                Disconnect();
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// One name per printer alias, for example "Global\ZXP3-10_0_0_5", shared by Connect
            /// and the print job.
            /// </summary>
            private static string printerMutexName(string printerAlias)
            {
                return string.Format(@"Global\ZXP3-{0}", printerAlias.Replace(".", "_").Replace(":", "_"));
            }

            /// <summary>
            /// The alias is an IPv4 address, optionally followed by ":port"; the port is 9100 by
            /// default. Returns null when the printer does not answer within timeout seconds.
            /// </summary>
            private static Socket openSocket(string printerAlias, float timeout)
            {
                string[] parts = printerAlias.Split(':');
                // int.Parse throws on a non-numeric port, which Connect catches, cleans up and
                // rethrows.
                int port = parts.Length > 1 ? int.Parse(parts[1]) : 9100;

                Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Only an IPv4 literal parses here; a host name throws instead of being resolved.
                IAsyncResult result = s.BeginConnect(IPAddress.Parse(parts[0]), port, null, null);
                // The timeout is in seconds; 2.5 waits 2500 ms. Both the wait and s.Connected must
                // hold, because the wait also ends when the connect fails.
                if (result.AsyncWaitHandle.WaitOne((int)(timeout * 1000)) && s.Connected)
                {
                    s.EndConnect(result);
                    return s;
                }

                // The socket is closed on failure so a half-open connect attempt does not stay
                // behind.
                s.Close();
                return null;
            }

            public void GetPrinters(PRINTER_DISCOVERY_TYPE discoveryType, out object objList)
            {
                // No discovery is done; the list is always null.
                objList = null;
            }
            #endregion

            #region Device functions
            /// <summary>
            /// Clears what the printer holds for the job by flushing its buffers.
            /// </summary>
            public void ClearError()
            {
                // A nonzero code is turned into its text and thrown as an exception; success
                // returns quietly.
                int iRetVal = flushBuffers();
                if (iRetVal != (int)ErrorMessage.ZBRERR_SUCCESS)
                {
                    throw new Exception(getErrorMessageString(iRetVal));
                }
            }

            /// <summary>
            /// The card types a Series 3 takes; it has no command that lists them.
            /// </summary>
            public void GetCardTypes(ref object cardTypes)
            {
                // A fixed list is returned each time, whatever printer is connected.
                cardTypes = new string[] { "PVC", "HICO", "LOCO" };
            }

            public string GetStatusMessageString(ushort alarm)
            {
                // The ushort alarm widens to int, so any value from 0 to 65535 maps to text.
                return getErrorMessageString(alarm);
            }

            public void GetConfiguration(out string xmlConfiguration)
            {
                xmlConfiguration = string.Empty;
            }

            public void SetConfiguration(string xmlConfiguration)
            {
            }

            public void GetCapabilities(out string xmlCapabilities)
            {
                xmlCapabilities = string.Empty;
            }

            public void GetSDKVersions(ref SDK_VERSION prn, ref SDK_VERSION grp)
            {
            }

            public void GetSensorStates(out object sensorStates)
            {
                sensorStates = null;
            }

            public void GetSensorValues(out object sensorValues)
            {
                sensorValues = null;
            }

            public void GetTransferTempOffsets(out int topSnglOffset, out int botSnglOffset, out int topDblOffset, out int botDblOffset)
            {
                // All four offsets are always reported as zero.
                topSnglOffset = botSnglOffset = topDblOffset = botDblOffset = 0;
            }

            /// <summary>
            /// Queues the stored layers of the last job again; false when there are none.
            /// </summary>
            public bool Reprint(int copies)
            {
                if (_jobData == null)
                {
                    return false;
                }

                int actionID = 0;
                // The ref action ID stays 0 unless printAll assigns one, so true comes only with a
                // positive ID.
                printAll(ref actionID, copies, null, null, null);
                return actionID > 0;
            }

            public void TestCard(byte testImage, int copies, bool doubleSided, out int actionID)
            {
                // No card is printed; the action ID is always 0.
                actionID = 0;
            }
            #endregion

            #region Job Setup calls
            /// <summary>
            /// The job setup calls in this block accept their arguments and change nothing, except
            /// JobControlKModeSet below.
            /// </summary>
            public void JobControlCardThicknessSet(int cardThickness) { }
            public void JobControlCardTypeSet(string cardType) { }
            public void JobControlDataSourceSet(int track) { }
            public void JobControlDataSourceSet(string track) { }
            public void JobControlDeleteAfterSet(bool delete) { }
            public void JobControlSourceSet(int cardSource) { }
            public void JobControlDestinationSet(string cardDestination) { }
            public void JobControlMagCoercivitySet(string coercivity) { }
            public void JobControlMagEncodeTypeSet(string encodeType) { }
            public void JobControlMagVerificationSet(bool verify) { }
            public void JobControlOrientationSet(short side, string sideOrientation) { }
            public void JobControlRotationSet(short side, string sideRotation) { }
            public void JobControlSharpnessSet(short side, string sideSharpness) { }

            public void JobControlKModeSet(short side, short kMode)
            {
                kPanelMode = (KMODE)kMode;
            }

            public void JobControlColorPreheatSet(short preheat) { }
            public void JobControlMonoPreheatSet(short side, short preheat) { }
            #endregion

            #region Core functions
            /// <summary>
            /// Sends one command and reads its reply over the connection, framed by the print
            /// job's command channel (ESC + command + CR, reply after ESC E 2 CR).
            /// </summary>
            private void sendCommand(string command, out string respData, out int err)
            {
                SendZXP3PrintJob.Command(sock, _prnAlias, command, out respData, out err);
            }

            /// <summary>
            /// Sends raw bytes with no framing.
            /// </summary>
            private void sendData(byte[] data, out int err)
            {
                err = (int)ErrorMessage.ZBRERR_SUCCESS;
                try
                {
                    // Success needs the whole array accepted by one Send; a null or disconnected
                    // socket or a partial count gives 67 without an exception.
                    if (sock == null || !sock.Connected || sock.Send(data) != data.Length)
                    {
                        err = (int)ErrorMessage.ZBRERR_COMMUNICATION;
                    }
                }
                catch (SocketException sEx)
                {
                    Logger.WriteToLog(string.Format("Z3SDK:sendData - ipAddress:{0}, Error:{1}", _prnAlias, sEx.ToString()), Logger.LogLevel.Error);
                    err = (int)ErrorMessage.ZBRERR_COMMUNICATION;
                }
            }

            /// <summary>
            /// A NAK (21) followed by two ASCII digits anywhere in the reply is the error code;
            /// otherwise the reply is no error.
            /// </summary>
            private static int getErrorCode(byte[] reply)
            {
                int err = 0;
                // Only the first NAK is examined; bytes before it are ignored.
                int i = Array.IndexOf(reply, (byte)21);

                // Needs two bytes after the NAK: { 21, '0', '7' } gives 7, "Card Jam". Non-digit
                // bytes give 65535, and a NAK with fewer than two bytes after it leaves the code
                // at 0.
                if (i >= 0 && i + 2 < reply.Length && !int.TryParse(Encoding.ASCII.GetString(reply, i + 1, 2), out err))
                {
                    err = UInt16.MaxValue;
                }

                return err;
            }

            private static string getErrorMessageString(int error)
            {
                switch (error)
                {
                    case (int)ErrorMessage.ZBRERR_SUCCESS: return "Ready";
                    case (int)ErrorMessage.ZBRERR_PRINTER_IDLE: return "Printer Idle";
                    case (int)ErrorMessage.ZBRERR_CARD_JAM: return "Card Jam";
                    case (int)ErrorMessage.ZBRERR_COVER_OPEN: return "Cover Open";
                    case (int)ErrorMessage.ZBRERR_MAG_ENCODER: return "Magnetic Encoder Error";
                    case (int)ErrorMessage.ZBRERR_CLEANING: return "Cleaning Required";
                    case (int)ErrorMessage.ZBRERR_COMMUNICATION: return "Communication Error";
                    case (int)ErrorMessage.ZBRERR_UNKNOWN_COMMAND: return "Unknown Command";
                    // Codes without a name keep their number in the text, for example 65535 gives
                    // "Printer Error 65535".
                    default: return string.Format("Printer Error {0}", error);
                }
            }

            /// <summary>
            /// Restarts the printer's network module through its maintenance web page; failures
            /// are logged.
            /// </summary>
            private void resetSilex(string ipAddress)
            {
                try
                {
                    using (WebClient wc = new WebClient())
                    {
                        // A plain HTTP GET on the address as given; the page content is discarded.
                        wc.DownloadString(string.Format("http://{0}/en/mnt/reset.htm", ipAddress));
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are swallowed after logging, so callers cannot tell whether the
                    // reset happened.
                    Logger.WriteToLog(string.Format("Z3SDK:resetSilex - ipAddress:{0}, Error:{1}", ipAddress, ex.ToString()), Logger.LogLevel.Error);
                }
            }
            #endregion
        }
    }
}
