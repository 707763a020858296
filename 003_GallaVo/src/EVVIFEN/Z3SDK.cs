/*
 * Queries a card printer for its identity, media, encoder, status and network details over two
 * channels. The device queries send short text commands through sendCommand, which hands back a
 * reply string and an error code. A nonzero code stops the remaining commands and is turned into
 * an exception whose text comes from getErrorMessageString. The Ethernet firmware, network and MAC
 * lookups instead open a TCP connection to port 80, send a hand-built HTTP GET, read a body sized
 * by Content-Length with help from copyInitialBody, and cut values out of the page text; these log
 * failures instead of throwing. GetPrinterStatus records device and parse errors in its output and
 * counts the shared jobStatusStack entries for this printer's address, while several members only
 * fill their outputs with fixed values without contacting the printer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

using System.Security.Cryptography.X509Certificates;

using GallaVo.ObroRio;

namespace EVVIFEN
{
    internal partial class MELVARIO
    {
        public partial class Z3SDK : EVVIFEN.IZBRSDK, IDisposable
        {
            // --------------------------------------------
            // Device Informational and Status related API
            // --------------------------------------------
            #region Device Informational and Status related API

            public void GetDeviceInfo(ref DeviceInfoStruct di)
            {

                // Fills di through six printer commands run in sequence, each only if every
                // earlier one returned error 0. The first nonzero code stops the chain, leaves the
                // later fields empty, and is thrown with the text from getErrorMessageString. Any
                // exception, including one raised while parsing a reply, is logged at Error level
                // and rethrown, so di can reach the caller partly filled. The mac, heaterVersion
                // and zmotifVersion fields are only cleared here and are never filled by this
                // method.
                int error;
                string strResp;
                string RIB_VER;
                string[] parsedData; 
                string logMsg;

                try
                {
                    // initialize
                    di.fwVersion = di.headSerialNumber = di.heaterVersion = di.mac = di.mediaVersion =
                        di.model = di.oemCode = di.serialNumber = di.vendor = di.zmotifVersion = string.Empty;

                    error = 0;
                    strResp = string.Empty;

                    //--------------------------------------------------
                    // #1 - Firmware Version
                    //--------------------------------------------------
                    sendCommand(@"V", out strResp, out error);                         // Return product type        <SOH>TV<cr>
                    if (error == 0)
                    {
                        // The V reply is split on single spaces: the first token becomes the model
                        // and the second the firmware version, so a reply 'MODEL 1.2' gives model
                        // 'MODEL' and fwVersion '1.2'. A reply with no space has no second token,
                        // so the index throws, and the catch logs and rethrows it.
                        parsedData = strResp.Split(' ');
                        di.model = parsedData[0];
                        di.fwVersion = parsedData[1];


                        //--------------------------------------------------
                        // #2-head serial number
                        //--------------------------------------------------
                        sendCommand(@"%HEAD", out strResp, out error);                  // Return Head Serial Number  <SOH>T%HEAD<cr>
                        if (error == 0)
                        {
                            // Stored exactly as sendCommand returns it, with no trimming, unlike
                            // the ribbon version below.
                            di.headSerialNumber = strResp;

                            //--------------------------------------------------
                            // #3-ribbon version
                            //--------------------------------------------------
                            sendCommand(@"RIB_VER", out strResp, out error);
                            if (error == 0)
                            {
                                // Trailing white space is dropped first so that a line ending does
                                // not turn into a trailing dot; inner spaces then become dots, so
                                // '1 2 3' followed by a line ending gives '1.2.3'.
                                RIB_VER = strResp.TrimEnd();
                                di.mediaVersion = RIB_VER.Replace(" ", ".");

                                //--------------------------------------------------
                                // #4-oem name
                                //--------------------------------------------------
                                sendCommand(@"+OEMNAM", out strResp, out error);                // Return OEM Name             <SOH>T+OEMNAM<cr>       
                                if (error == 0)
                                {
                                    di.vendor = strResp;

                                    //--------------------------------------------------
                                    // #5-serial number
                                    //--------------------------------------------------
                                    sendCommand(@"%SERIE", out strResp, out error);             // Return Serial Number        <SOH>T%SERIE<cr>        
                                    if (error == 0)
                                    {
                                        di.serialNumber = strResp;
                                        //--------------------------------------------------
                                        // #6-oem code
                                        //--------------------------------------------------
                                        sendCommand(@"+RIBOE", out strResp, out error);         // Return OEM Code             <SOH>T+RIBOE<cr>
                                        if (error == 0)
                                        {
                                            // Only reached when all five earlier commands
                                            // succeeded; an error from this last command still
                                            // reaches the throw below.
                                            di.oemCode = strResp;
                                        }
                                    }
                                }
                            }
                        }                        
                    }

                    //---------------------
                    // Response From Device
                    //---------------------                    
                    if (error != 0)
                    {
                        // error holds the code of whichever command failed first; 0 means all six
                        // succeeded and nothing is thrown.
                        throw new Exception(getErrorMessageString(error));
                    }
                }
                catch (Exception ex)
                {
                    logMsg = "Z3SDK:GetDeviceInfo - Exception: " + ex.ToString();
                    Logger.WriteToLog(logMsg, Logger.LogLevel.Error);
                    // The bare throw keeps the original stack trace, so callers must be ready for
                    // both device error codes and parse exceptions.
                    throw;
                }
            }

            /// <summary>
            /// Looks up the firmware of the printer this instance is bound to by passing _prnAlias
            /// as the address. _prnAlias therefore has to be a literal IPv4 address, because the
            /// overload parses it with IPAddress.Parse.
            /// </summary>
            public void GetEthernetFirmware(out string fwVer)
            {
                GetEthernetFirmware(_prnAlias, out fwVer);
            }

            /// <summary>
            /// GetEthernetFirmware - This call returns the on-board Ethernet firmware version for the specified printer
            /// </summary>
            /// <param name="ipAddress"></param>
            /// <param name="fwVer"></param>
            /// <returns>void</returns>
            public void GetEthernetFirmware(string ipAddress, out string fwVer)
            {
                // Results come back only through fwVer: every failure is logged and leaves fwVer
                // empty, so an empty string is the only sign to the caller that the lookup did not
                // work. The page is fetched with one hand-written HTTP/1.1 request over a raw TCP
                // socket on port 80.
                fwVer = string.Empty;
                Socket socket = null;

                try
                {
                    string logMsg = string.Format("Z3SDK:GetEthernetFirmware - ipAddress:{0}", ipAddress);
                    Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);

                    // build the request
                    StringBuilder request = new StringBuilder();
                    // Every header line ends in CRLF, and the extra CRLF after the Connection
                    // header is the blank line that ends the header block; the server waits for
                    // that blank line before it answers.
                    request.Append("GET /en/mnt/ HTTP/1.1\r\n");
                    request.Append("Referer: http://");
                    request.Append(ipAddress);
                    request.Append("/\r\n");
                    request.Append("Host: ");
                    request.Append(ipAddress);
                    request.Append("\r\n");
                    request.Append("Connection: Keep-Alive\r\n\r\n");

                    // determine IP address
                    IPAddress hostIP = IPAddress.None;
                    // IPAddress.Parse accepts only address literals; a host name throws
                    // FormatException, which the catch below logs, leaving fwVer empty.
                    hostIP = IPAddress.Parse(ipAddress);

                    // create socket
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // Connect blocks until the connection is made; a refused or unreachable host
                    // throws SocketException and goes to the catch.
                    socket.Connect(hostIP, 80);  // connect
                    if (socket.Connected)
                    {

                        // Send request
                        if (socket.Send(Encoding.ASCII.GetBytes(request.ToString())) == -1)
                        {
                            logMsg = string.Format("Z3SDK:GetEthernetFirmware - socket.send failed, ipAddress:{0}", ipAddress);
                            Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                        }
                        else
                        {
                            // Receive response
                            byte[] responseBuffer = new byte[1024];
                            int cntBytesRecd = 0;
                            // The first Receive reads at most 1024 bytes and is meant to hold the
                            // status line and headers. Any part of the body that arrived in the
                            // same packet is also in this buffer, and copyInitialBody recovers it.
                            // A return of 0 means the server closed the connection without
                            // answering.
                            cntBytesRecd = socket.Receive(responseBuffer);
                            if (cntBytesRecd <= 0)
                            {
                                logMsg = string.Format("Z3SDK:GetEthernetFirmware - socket.Receive failed, ipAddress:{0}", ipAddress);
                                Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                            }
                            else
                            {
                                // Convert bytes Received to string
                                string responseData = Encoding.ASCII.GetString(responseBuffer, 0, cntBytesRecd);

                                // Response OK?
                                if (Regex.IsMatch(responseData, "OK", RegexOptions.IgnoreCase))
                                {
                                    // We read just enough to determine the size of the content for this response, so grab the size.
                                    string contentLengthStr = "Content-Length: ";
                                    // The response counts as good when 'OK' appears anywhere in
                                    // the first chunk, case ignored, as in a status line 'HTTP/1.1
                                    // 200 OK'. The body length is then taken from the text between
                                    // 'Content-Length: ' and 'Accept-Ranges', so this parsing
                                    // expects the server to send Accept-Ranges after
                                    // Content-Length.
                                    int indx = responseData.IndexOf(contentLengthStr);
                                    // With no Content-Length header the method falls through
                                    // without logging anything, and fwVer stays empty.
                                    if (indx >= 0)
                                    {

                                        // Determine content size starting index
                                        int wrkIndx = responseData.IndexOf("Accept-Ranges");
                                        // Moves indx past the header name so the substring starts
                                        // at the digits. Example: for 'Content-Length:
                                        // 1500\r\nAccept-Ranges' the substring is '1500\r\n',
                                        // which Convert.ToInt16 parses to 1500 because surrounding
                                        // white space is allowed. If Accept-Ranges is absent,
                                        // wrkIndx is -1 and Substring throws; a length above 32767
                                        // overflows Int16 and throws OverflowException; both end
                                        // in the catch.
                                        indx += contentLengthStr.Length;

                                        // Collect the size
                                        int size = Convert.ToInt16(responseData.Substring(indx, wrkIndx - indx));

                                        // Collect the content
                                        // The body is read into a buffer of exactly the announced
                                        // size. The count starts with the body bytes that arrived
                                        // with the header chunk.
                                        byte[] bodyBuffer = new byte[size];
                                        // Seeds the body buffer with the bytes that followed the
                                        // header in the first chunk and starts the count there.
                                        // Example: a 700-byte first chunk whose blank line ends at
                                        // byte 300 contributes 400 body bytes, so for a size of
                                        // 1500 the loop below still has to read 1100.
                                        cntBytesRecd = copyInitialBody(responseBuffer, cntBytesRecd, responseData, bodyBuffer);
                                        // From here responseBuffer refers to the body buffer, so
                                        // the loop fills it starting at offset cntBytesRecd and
                                        // never past size.
                                        responseBuffer = bodyBuffer;
                                        while (cntBytesRecd < size)
                                        {
                                            // Each Receive asks only for the bytes still missing;
                                            // a return of 0 means the server closed the connection
                                            // before the whole body arrived, which ends the loop
                                            // short of size.
                                            int iRx = socket.Receive(responseBuffer, cntBytesRecd, size - cntBytesRecd, SocketFlags.None);
                                            if ((iRx == -1) || (iRx == 0))
                                                break;
                                            cntBytesRecd += iRx;
                                            if (cntBytesRecd >= size)
                                                break;
                                        }

                                        // Only a complete body is searched; a short read is logged
                                        // and fwVer stays empty.
                                        if (cntBytesRecd == size)
                                        {
                                            // convert response bytes to string
                                            responseData = Encoding.ASCII.GetString(responseBuffer, 0, cntBytesRecd);

                                            // Get the Firmware Version
                                            string searchPattern = "<td>Firmware Version</td>";
                                            // The value sits in the table cell after the label
                                            // cell. For '<td>Firmware Version</td><td>X</td>' the
                                            // next '<td>' after the label is found, 4 is added to
                                            // step over that tag, and the text up to the following
                                            // '</td>' gives 'X'.
                                            int idxStart = responseData.IndexOf(searchPattern);
                                            if (idxStart >= 0)
                                            {
                                                int idxEnd = 0;
                                                idxStart = responseData.IndexOf("<td>", idxStart + searchPattern.Length);
                                                idxEnd = responseData.IndexOf("</td>", idxStart);
                                                if (idxStart >= 0 && idxEnd >= 0)
                                                {
                                                    idxStart += 4;
                                                    fwVer = responseData.Substring(idxStart, idxEnd - idxStart);
                                                }
                                                else
                                                {
                                                    logMsg = string.Format("Z3SDK:GetEthernetFirmware - error parsing Firmware Version, ipAddress:{0}", ipAddress);
                                                    Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                                                }
                                            }
                                            else
                                            {
                                                logMsg = string.Format("Z3SDK:GetEthernetFirmware - 'Firmware Version' not found in response data, ipAddress:{0}", ipAddress);
                                                Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                                            }
                                        }
                                        else
                                        {
                                            logMsg = string.Format("Z3SDK:GetEthernetFirmware - socket.Receive of payload failed, ipAddress:{0}", ipAddress);
                                            Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                                        }   // end cntBytesRecd == size
                                    }   // end indx
                                }
                                else
                                {   // response not OK
                                    logMsg = string.Format("Z3SDK:GetEthernetFirmware - Bad response, ipAddress:{0}", ipAddress);
                                    Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                                }
                            }   // end else socket.Receive ok
                        }   // end else socket.Send ok
                    }   // socket.Connected

                }
                catch (Exception ex)
                {
                    // Exceptions are logged, not rethrown, unlike the command-based queries above;
                    // the finally block still closes the socket.
                    string logMsg = string.Format("Z3SDK:GetEthernetFirmware - ipAddress:{0}, Error:{1}", ipAddress, ex.ToString());
                    Logger.WriteToLog(logMsg, Logger.LogLevel.Error);
                }
                finally
                {
                    // Shutdown can throw when the peer has already dropped the connection, so it
                    // is wrapped on its own to let Close run for any socket that is still
                    // connected.
                    if (socket != null && socket.Connected)
                    {
                        try
                        {
                            socket.Shutdown(SocketShutdown.Both);
                        }
                        catch { }
                        socket.Close();
                        socket = null;
                    }
                }
            }

            /// <summary>
            /// Reports the magnetic encoder with two '!V' queries. A reply of '1' to '!V 20' means
            /// an encoder is present; '!V 23' then gives the stripe side, '0' for back and '1' for
            /// front. Any other reply to the first query is not treated as an error, and both
            /// fields just keep 'none'. A failed command at either step is thrown, logged and
            /// rethrown.
            /// </summary>
            public void GetMagneticEncoderConfiguration(ref MagConfigStruct mc)
            {
                int error;
                string strResp;
                string logMsg;

                try
                {
                    error = 0;
                    strResp = string.Empty;

                    // 'none' is what the caller sees for both fields when no encoder is reported.
                    mc.headType = "none";
                    mc.stripeLocation = "none";

                    // Verify is encoder is installed
                    sendCommand(@"!V 20", out strResp, out error);
                    if (error == 0)
                    {
                        if (strResp == "1")
                        {
                            // encoder IS installed
                            // determine stripe location
                            sendCommand(@"!V 23", out strResp, out error);
                            if (error == 0)
                            {
                                // headType becomes 'iso' whenever this second query succeeds, even
                                // when the stripe reply is neither '0' nor '1' and stripeLocation
                                // stays 'none'.
                                if (strResp == "0")
                                    mc.stripeLocation = "back";
                                else if (strResp == "1")
                                    mc.stripeLocation = "front";
                                else
                                {
                                    // should not happen, but just leave the default settting
                                }
                                // We don't really know head type, per se.  Only that IS installed
                                // so we set to a type that most closely matches
                                mc.headType = "iso";
                            }
                        }
                    }

                    //---------------------
                    // Response From Device
                    //---------------------
                    if (error != 0)
                    {
                        // Reached for a failed command at either step; mc then still holds
                        // whatever defaults or values were set before the failure.
                        throw new Exception(getErrorMessageString(error));
                    }                    
                }
                catch (Exception ex)
                {
                    logMsg = "Z3SDK:GetMagneticEncoderConfiguration - Exception: " + ex.ToString();
                    Logger.WriteToLog(logMsg, Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Device and parse errors are reported in ps.error and ps.status instead of being
            /// thrown. The return value and ps.jobsActive both come from getJobCount, which runs in
            /// the finally block even after a failure. jobsPending, jobsComplete, jobErrors,
            /// jobsTotal and nextActionID stay -1, since this method never sets them again.
            /// </summary>
            public int GetPrinterStatus(ref PrinterStatusStruct ps)
            {                          
                int jobCount = 0;
                
                ps.status = "Not Found";
                ps.jobsPending = -1;
                ps.jobsActive = -1;
                ps.jobsComplete = -1;
                ps.jobErrors = -1;
                ps.jobsTotal = -1;
                ps.nextActionID = -1;
                ps.error = 0;
                // alarm belongs to this object, not to ps, and is reset to 0 on every status poll.
                alarm = 0;

                // initialize
                int error = 0;
                string resultStr = string.Empty;
                try
                {
                    // ?STAT is expected to answer with five space-separated fields. An empty reply
                    // with error 0 is taken as no fault, so ps.error stays 0.
                    sendCommand(@"?STAT", out resultStr, out error);

                    string logMsg = string.Format("Z3SDK:GetPrinterStatus - ipAddr:{0}, ?STAT resp:{1}, err:{2}", _prnAlias, resultStr, error);
                    Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                    string[] strArray = null;
                    if (error == 0)
                    {
                        // The fifth field is the device's own error code and is used as it stands
                        // when nonzero. When it is 0, the first three fields are checked in order
                        // and the first match decides: field one '1' is a card jam, field two '1'
                        // cleaning, and field three '1', '2' or '3' the encoder, cover-open and
                        // idle codes. Example: '0 0 2 0 0' yields ZBRERR_COVER_OPEN. A reply with
                        // other than five fields, or a non-numeric fifth field, becomes a
                        // communication error.
                        if (!String.IsNullOrEmpty(resultStr))
                        {
                            // remove line feed
                            resultStr = resultStr.TrimEnd();

                            // split
                            strArray = resultStr.Split(' ');

                            // #1 - extended state
                            if (strArray.Length == 5)
                            {
                                // convert to int
                                if (int.TryParse(strArray[4], out error))
                                {
                                    // ok, determine status
                                    if (error == 0)
                                    {
                                        // Field order sets priority, so a card jam in field one
                                        // hides any cleaning or cover state reported in later
                                        // fields. Field four is looked at only when none of the
                                        // first three fields reports a fault.
                                        if (strArray[0] == "1")
                                        {
                                            // error
                                            error = (int)ErrorMessage.ZBRERR_CARD_JAM;
                                        }
                                        else if (strArray[1] == "1")
                                        {
                                            // error
                                            error = (int)ErrorMessage.ZBRERR_CLEANING;
                                        }
                                        else if (strArray[2] == "1")
                                        {
                                            // error
                                            error = (int)ErrorMessage.ZBRERR_MAG_ENCODER;
                                        }
                                        else if (strArray[2] == "2")
                                        {
                                            // error
                                            error = (int)ErrorMessage.ZBRERR_COVER_OPEN;
                                        }
                                        else if (strArray[2] == "3")
                                        {
                                            // error
                                            error = (int)ErrorMessage.ZBRERR_PRINTER_IDLE;
                                        }
                                        else
                                        {
                                            // #2- printer state - printer status information
                                            if (strArray[3] == "1")
                                            {
                                                // Get MI State
                                                sendCommand(@"MI", out resultStr, out error);   // Get more printer information    //<SOH>TMI<cr> 
                                                // The MI reply is only logged and its text is not
                                                // parsed, but error now holds the MI command's code,
                                                // so a failed MI read shows up in ps.error.
                                                logMsg = string.Format("Z3SDK:GetPrinterStatus - MI resp:{0}, err:{1}", resultStr, error);
                                                Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                                            }

                                        }
                                    }
                                }
                                else
                                    error = (int)ErrorMessage.ZBRERR_COMMUNICATION;  // Failed to conv printer status
                            }
                            else
                                error = (int)ErrorMessage.ZBRERR_COMMUNICATION;  // unknown printer status
                        }
                    }

                    // ps.status is derived from ps.error with the same lookup used for thrown
                    // errors elsewhere, so the two always describe the same code.
                    ps.error = error;
                    ps.status = getErrorMessageString(ps.error);

                }
                catch (Exception ex)
                {
                    // An exception, for example from sendCommand, is reported as a communication
                    // error rather than rethrown.
                    ps.error = (int)ErrorMessage.ZBRERR_COMMUNICATION; // error
                    ps.status = getErrorMessageString(ps.error);
                    string logMsg = string.Format("Z3SDK:GetPrinterStatus - Exception: {0}", ex.ToString());
                    Logger.WriteToLog(logMsg, Logger.LogLevel.Error);
                }
                finally
                {
                    // Runs on success and failure alike; an exception from getJobCount here would
                    // still leave the method, because getJobCount rethrows.
                    jobCount = getJobCount();
                    ps.jobsActive = jobCount;
                }    

                return jobCount;
            }

            /// <summary>
            /// Determines the number of known active Print Jobs for this device
            /// </summary>
            /// <returns>count</returns>
            private int getJobCount()
            {
                // Counts the entries of the shared jobStatusStack whose ipAddress equals
                // _prnAlias, skipping jobs recorded for other printers. Looking up
                // jobStatusStack[item.Key] reads the same JobStatus as item.Value. Any exception
                // is logged and rethrown.
                int count = 0;

                try
                {
                    string logMsg1 = string.Format("MELVARIO:getJobCount - ipAddr:{0}", _prnAlias);
                    Logger.WriteToLog(logMsg1, Logger.LogLevel.Debug);

                    foreach (KeyValuePair<int, JobStatus> item in jobStatusStack)
                    {
                        if (jobStatusStack[item.Key].ipAddress == _prnAlias)
                        {
                            string logMsg2 = string.Format("MELVARIO:getJobCount - ipAddr:{0}, id:{1}", _prnAlias, item.Key);
                            Logger.WriteToLog(logMsg2, Logger.LogLevel.Debug);
                            count++;
                        }
                    }

                }
                catch (Exception e)
                {
                    Logger.WriteToLog(e.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return count;
            }

            /// <summary>
            /// Reads the ribbon type first, then the panels left with '!RIBLEN' and the OEM code
            /// with '!RIBOEM', each step only if the one before returned error 0. type, description
            /// and initialSize come from getRibbonType's table, while panelsRemaining is the count
            /// the printer reports.
            /// </summary>
            public void GetRibbonParameters(ref RIBBON_PARAMS rp)
            {
                rp.description = rp.oemCode = rp.partNumber = string.Empty;
                // -1 marks counts that were not read; they stay -1 when the chain stops early,
                // though the method then throws anyway.
                rp.initialSize = rp.panelsRemaining = rp.type = -1;

                int error = 0;

                try
                {
                    error = 0;

                    // getRibbonType throws for a numeric code missing from its table; that
                    // exception is caught below, logged and rethrown the same way as a device
                    // error.
                    getRibbonType(out rp.type, out rp.description, out rp.initialSize, out error);
                    if (error == 0)
                    {
                        string strResp = string.Empty;

                        sendCommand(@"!RIBLEN", out strResp, out error);                    // Ribbon Panels Remaining      <SOH>T!RIBLEN<cr>
                        if (error == 0)
                        {
                            // A non-numeric panel count is turned into a communication error, so
                            // the OEM query is skipped and the method throws.
                            if (Int32.TryParse(strResp, out rp.panelsRemaining))
                            {
                                if (error == 0)
                                {
                                    sendCommand(@"!RIBOEM", out strResp, out error);            // Ribbon OEM Code              <SOH>T!RIBOEM<cr>
                                    if (error == 0)
                                    {
                                        rp.oemCode = strResp;
                                    }
                                }
                            }
                            else
                            {
                                error = (int)ErrorMessage.ZBRERR_COMMUNICATION;
                            }
                        }
                    }
                    

                    //---------------------
                    // Responses from Device
                    //---------------------
                    if (error != 0)
                    {
                        throw new Exception(getErrorMessageString(error));
                    }
                }
                catch (Exception ex)
                {
                    string logMsg = string.Format("Z3SDK:GetRibbonParameters - Exception: {0}", ex.ToString());
                    Logger.WriteToLog(logMsg, Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Maps the numeric '!RIBBON' reply to a ribbon description and its initial panel
            /// count. Several codes share an entry: both 2 and 50 give 'YMCKO' with 200 panels,
            /// while 65 gives 'YMCKO' with 280. A numeric code missing from the table throws. A
            /// non-numeric reply sets error to the communication code and leaves ribType 0, because
            /// TryParse stores 0 on failure, with an empty description and a count of 0.
            /// </summary>
            private void getRibbonType(out int ribType, out string ribDesc, out int count, out int error)
            {
                error = 0;
                ribType = 0;
                ribDesc = string.Empty;
                count = 0;
                String resp = string.Empty;

                sendCommand(@"!RIBBON", out resp, out error);                        // Ribbon type        <SOH>t!RIBBON<cr>
                if (error == 0)
                {
                    // Interpret the stats
                    if (Int32.TryParse(resp, out ribType))
                    {
                        // Each case sets both outputs. The count is a fixed nominal size for that
                        // ribbon, not a value read from the device.
                        switch (ribType)
                        {
                            case 0:             // RIB_C05086S
                            case 1:             // RIB_C08571S
                                ribDesc = "MONO";
                                count = 1000;
                                break;
                            case 2:           // RIB_C08579S
                            case 50:
                                ribDesc = "YMCKO";
                                count = 200;
                                break;
                            case 5:           // RIB_C80079S
                            case 51:
                                ribDesc = "YMCKOK";
                                count = 165;
                                break;
                            case 16:            // RIB_C400CTC2D
                            case 54:
                                ribDesc = "KDO";
                                count = 500;
                                break;
                            case 17:            // RIB_C430CTC2D
                            case 53:
                                ribDesc = "KRO";
                                count = 500;
                                break;   
                            case 30:
                            case 52:
                            case 64:
                                ribDesc = "HALF";
                                count = 500;
                                break;         
                            case 65:
                                ribDesc = "YMCKO";
                                count = 280;
                                break;
                            case 66:
                                ribDesc = "YMCKOK";
                                count = 230;
                                break;
                            case (int)ErrorMessage.ZBRERR_COMMUNICATION:
                                ribDesc = "KRO";
                                count = 700;
                                break;
                            case 68:
                                ribDesc = "KDO";
                                count = 700;
                                break;
                            // Throwing instead of returning an error code means an unknown ribbon
                            // always ends in an exception at the caller.
                            default:
                                throw new Exception(string.Format("Unknown ribbon type: {0}", ribType));
                        }
                    }
                    else
                    {
                        error = (int)ErrorMessage.ZBRERR_COMMUNICATION;
                    }
                }
            }
        
            /// <summary>
            /// Returns the printer's total card count from '!CC'. A command error throws with the
            /// mapped message, and a non-numeric reply throws 'Communication error'; both are
            /// logged and rethrown, so the starting value of 0 is never returned for a failure.
            /// </summary>
            public int GetTotalCardCount()
            {
                int count = 0;

                try
                {
                    int error = 0;
                    string strResp = string.Empty;
                    sendCommand(@"!CC", out strResp, out error);
                    if (error == 0)
                    {
                        if (!Int32.TryParse(strResp, out count))
                            throw new Exception("Communication error");
                    }
                    else if (error != 0)
                    {
                        throw new Exception(getErrorMessageString(error));
                    }
                }
                catch (Exception ex)
                {
                    string logMsg = string.Format("Z3SDK:GetTotalCardCount - Exception: {0}", ex.ToString());
                    Logger.WriteToLog(logMsg, Logger.LogLevel.Error);
                    throw;
                }
                return count;
            }

            /// <summary>
            /// Returns -1 without contacting the printer.
            /// </summary>
            public int GetCardsLaminated()
            {
                int count = -1;

                return count;
            }

            /// <summary>
            /// The three intervals are not sent to the printer; the method returns at once.
            /// </summary>
            public void SetCleaningIntervals(int feederPath, int atmPath, int transferPath)
            {
            }

            /// <summary>
            /// Reports 0 for all three intervals without querying the printer.
            /// </summary>
            public void GetCleaningIntervals(out int feederPath, out int atmPath, out int transferPath)
            {
                feederPath = 0;
                atmPath = 0;
                transferPath = 0;
            }

            /// <summary>
            /// This call performs a reject card function regardless where it is 
            /// in the system. RejectCard returns true if the 
            /// function was successful and false otherwise.
            /// </summary>
            /// <returns>true or false</returns>
            public bool RejectCard()
            {

                // Sends 'MC'. A nonzero device code gives false without throwing, while an
                // exception from sendCommand is logged and rethrown, so callers have to handle
                // both outcomes.
                bool ret = false;
                try
                {
                    int error = 0;
                    string strResp = string.Empty;
                    sendCommand(@"MC", out strResp, out error);
                    if (error == 0)
                    {
                        ret = true;
                    }
                }
                catch (Exception ex)
                {
                    string logMsg = string.Format("Z3SDK:RejectCard - Exception: {0}", ex.ToString());
                    Logger.WriteToLog(logMsg, Logger.LogLevel.Error);
                    throw;
                }
                return ret;
            }

            /// <summary>
            /// The four offsets are not sent to the printer; the method returns at once.
            /// </summary>
            public void SetTransferTempOffset(int topSnglOffset, int botSnglOffset, int topDblOffset, int botDblOffset)
            {
            }

            /// <summary>
            /// ppl is not sent to the printer; the method returns at once.
            /// </summary>
            public void SetPanelPowerLevels(PANEL_POWER_LEVELS ppl)
            {
            }

            /// <summary>
            /// ppl is left as the caller passed it in.
            /// </summary>
            public void GetPanelPowerLevels(ref PANEL_POWER_LEVELS ppl)
            {
            }

            /// <summary>
            /// wp is left as the caller passed it in.
            /// </summary>
            public void GetWirelessParameters(ref WIRELESS_PARAMS wp)
            {
            }

            /// <summary>
            /// GetNetworkParameters - This call returns relevant network information
            /// </summary>
            /// <param name="ns"></param>
            public void GetNetworkParameters(ref NETWORK_PARAMS ns)
            {
            //initialize params

                ns.ipAddress = string.Empty;
                // Clearing every field first means a failed page read leaves empty strings and
                // dhcpEnabled false rather than values from an earlier call. The two page reads
                // below use separate connections and run one after the other. Their bool results
                // are not checked and neither method throws, so the MAC is fetched even when the
                // status page could not be read.
                ns.gateway = string.Empty;
                ns.submask = string.Empty;
                ns.mac = string.Empty;
                ns.dhcpEnabled = false;

                // Gather network status information
                getNetworkInfo(ref ns);
                // Get MAC
                getMAC(ref ns);
            }

            /// <summary>
            /// getNetworkInfo - This call reads the printer's status web page 
            /// to collect its IP address, DHCP state, subnet mask and gateway.
            /// </summary>
            /// <param name="ns"></param>
            private bool getNetworkInfo(ref NETWORK_PARAMS ns)
            {
                // Fetches the status page with the same raw-socket HTTP exchange as
                // GetEthernetFirmware and reads three quoted values out of a script array in that
                // page. The bool result tracks how far the exchange got: it becomes true when the
                // response contains 'OK' and goes back to false when the body read comes up short.
                // Exceptions are logged, not rethrown.
                bool ret = false;
                Socket socket = null;

                try
                {
                    string logMsg = string.Format("Z3SDK:getNetworkInfo - ipAddress:{0}", _prnAlias);
                    Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);

                    // build the request
                    StringBuilder request = new StringBuilder();
                    request.Append("GET /en/status/sysstat.htm HTTP/1.1\r\n");

                    request.Append("Referer: http://");
                    request.Append(_prnAlias);
                    request.Append("/\r\n");
                    request.Append("Host: ");
                    request.Append(_prnAlias);
                    request.Append("\r\n");
                    request.Append("Connection: Keep-Alive\r\n\r\n");

                    // determine IP address
                    IPAddress hostIP = IPAddress.None;
                    // _prnAlias must be an IPv4 literal here; a host name makes Parse throw, and
                    // the method logs it and returns false.
                    hostIP = IPAddress.Parse(_prnAlias);

                    // create socket
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    socket.Connect(hostIP, 80);  // connect
                    if (socket.Connected)
                    {
                        // Send request
                        if (socket.Send(Encoding.ASCII.GetBytes(request.ToString())) == -1)
                        {
                            ret = false;
                            logMsg = string.Format("Z3SDK:getNetworkInfo - socket.send failed, ipAddress:{0}", _prnAlias);
                            Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                        }
                        else
                        {
                            // Receive response
                            byte[] responseBuffer = new byte[1024];
                            int cntBytesRecd = 0;
                            // Same first read as in GetEthernetFirmware: up to 1024 bytes holding
                            // the headers and possibly the start of the body.
                            cntBytesRecd = socket.Receive(responseBuffer);
                            if (cntBytesRecd <= 0)
                            {
                                logMsg = string.Format("Z3SDK:getNetworkInfo - socket.Receive failed, ipAddress:{0}", _prnAlias);
                                Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                                ret = false;
                            }
                            else
                            {
                                // Convert bytes Received to string
                                string responseData = Encoding.ASCII.GetString(responseBuffer, 0, cntBytesRecd);


                                // Response OK?
                                if (Regex.IsMatch(responseData, "OK", RegexOptions.IgnoreCase))
                                {
                                    // True from here only marks that the server answered OK; the
                                    // body check below can still set it back to false.
                                    ret = true;

                                    // We read just enough to determine the size of the content for this response, so grab the size.
                                    string contentLengthStr = "Content-Length: ";
                                    int indx = responseData.IndexOf(contentLengthStr);
                                    if (indx >= 0)
                                    {

                                        // Determine content size starting index
                                        int wrkIndx = responseData.IndexOf("Accept-Ranges");
                                        // Same size rule as in GetEthernetFirmware: the digits
                                        // between 'Content-Length: ' and 'Accept-Ranges', parsed
                                        // as a 16-bit integer.
                                        indx += contentLengthStr.Length;

                                        // Collect the size
                                        int size = Convert.ToInt16(responseData.Substring(indx, wrkIndx - indx));

                                        // Collect the content
                                        byte[] bodyBuffer = new byte[size];
                                        // Body bytes that came with the headers are copied first,
                                        // then the loop reads the rest into the same buffer until
                                        // size bytes are in or the peer closes the connection.
                                        cntBytesRecd = copyInitialBody(responseBuffer, cntBytesRecd, responseData, bodyBuffer);
                                        responseBuffer = bodyBuffer;
                                        while (cntBytesRecd < size)
                                        {
                                            int iRx = socket.Receive(responseBuffer, cntBytesRecd, size - cntBytesRecd, SocketFlags.None);
                                            if ((iRx == -1) || (iRx == 0))
                                                break;
                                            cntBytesRecd += iRx;
                                            if (cntBytesRecd >= size)
                                                break;
                                        }

                                        if (cntBytesRecd == size)
                                        {
                                            // Parse useful network components
                                            responseData = Encoding.ASCII.GetString(responseBuffer, 0, cntBytesRecd);

                                            string searchStr = "devs[1][1]=";
                                            int ipAddressStart = responseData.IndexOf(searchStr);

                                            // Each value is the quoted string after a marker such
                                            // as 'devs[1][1]='; the +1 steps over the opening
                                            // quote, and the value runs up to the next '"'.
                                            // Example: 'devs[1][1]="abc"' gives 'abc'.
                                            ipAddressStart += searchStr.Length + 1;
                                            int ipAddressEnd = responseData.IndexOf('"', ipAddressStart);
                                            ns.ipAddress = responseData.Substring(ipAddressStart, ipAddressEnd - ipAddressStart);

                                            // determine DHCP status
                                            if (Regex.IsMatch(ns.ipAddress, "dhcp", RegexOptions.IgnoreCase))
                                            {
                                                ns.dhcpEnabled = true;
                                            }
                                            else
                                            {
                                                ns.dhcpEnabled = false;
                                            }

                                            // remove '(DHCP)' from where we get the IP address at
                                            int indexStart = ns.ipAddress.IndexOf('(');
                                            // dhcpEnabled was set from the word 'dhcp' appearing
                                            // anywhere in the IP field; now the text from '('
                                            // through ')' is cut out. Example: 'a.b.c.d (DHCP)'
                                            // sets dhcpEnabled and leaves 'a.b.c.d ' with the
                                            // space before the bracket kept.
                                            int indexEnd = ns.ipAddress.IndexOf(')');
                                            if (indexStart >= 0 && indexEnd >= 0)
                                            {
                                                ns.ipAddress = ns.ipAddress.Remove(indexStart, indexEnd - indexStart + 1);
                                            }

                                            // collect subnet
                                            searchStr = "devs[2][1]=";
                                            // Subnet mask and gateway follow the same marker
                                            // pattern with indexes 2 and 3; unlike the IP field
                                            // they are stored exactly as found.
                                            ipAddressStart = responseData.IndexOf(searchStr);
                                            ipAddressStart += searchStr.Length + 1;
                                            ipAddressEnd = responseData.IndexOf('"', ipAddressStart);
                                            ns.submask = responseData.Substring(ipAddressStart, ipAddressEnd - ipAddressStart);

                                            // collect gateway
                                            searchStr = "devs[3][1]=";
                                            ipAddressStart = responseData.IndexOf(searchStr);
                                            ipAddressStart += searchStr.Length + 1;
                                            ipAddressEnd = responseData.IndexOf('"', ipAddressStart);
                                            ns.gateway = responseData.Substring(ipAddressStart, ipAddressEnd - ipAddressStart);

                                            ret = true;
                                        }
                                        else
                                        {
                                            logMsg = string.Format("Z3SDK:getNetworkInfo - socket.Receive of payload failed, ipAddress:{0}", _prnAlias);
                                            Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                                            ret = false;
                                        }   // end cntBytesRecd == size
                                    }   // end indx
                                }
                                else
                                {   // response not OK
                                    logMsg = string.Format("Z3SDK:getNetworkInfo - Bad response from get network status, ipAddress:{0}", _prnAlias);
                                    Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                                }
                            }   // end else socket.Receive ok
                        }   // end else socket.Send ok
                    }   // socket.Connected

                }
                catch (Exception ex)
                {
                    string logMsg = string.Format("Z3SDK:getNetworkInfo - Error, ipAddress:{0}, Exception:{1}", _prnAlias, ex.ToString());
                    Logger.WriteToLog(logMsg, Logger.LogLevel.Error);
                }
                finally
                {
                    // Same close sequence as in GetEthernetFirmware: shutdown errors are ignored
                    // so that Close still runs.
                    if (socket != null && socket.Connected)
                    {
                        try
                        {
                            socket.Shutdown(SocketShutdown.Both);
                        }
                        catch { }
                        socket.Close();
                        socket = null;
                    }
                }


                return ret;
            }

            /// <summary>
            /// getMAC - this method returns the MAC address of the printer
            /// </summary>
            /// <param name="ns"></param>
            private bool getMAC(ref NETWORK_PARAMS ns)
            {
                // Reads the system information page over the same raw HTTP exchange and takes the
                // MAC from the table cell after the 'MAC Address' label, the same cell pattern
                // GetEthernetFirmware uses for the firmware version. It returns true when that
                // cell was found, and false on a failed receive, short body or missing cell.
                // ns.mac is only written on success.
                bool ret = false;
                Socket socket = null;

                try
                {
                    string logMsg = string.Format("Z3SDK:getMAC - ipAddress:{0}", _prnAlias);
                    Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);

                    // build the request
                    //
                    StringBuilder request = new StringBuilder();
                    request.Append("GET /en/mnt/sysinfo.htm HTTP/1.1\r\n");

                    request.Append("Referer: http://");
                    request.Append(_prnAlias);
                    request.Append("/\r\n");
                    request.Append("Host: ");
                    request.Append(_prnAlias);
                    request.Append("\r\n");
                    request.Append("Connection: Keep-Alive\r\n\r\n");

                    // determine IP address
                    IPAddress hostIP = IPAddress.None;
                    hostIP = IPAddress.Parse(_prnAlias);

                    // create socket
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    socket.Connect(hostIP, 80);  // connect
                    if (socket.Connected)
                    {
                        // Send request
                        if (socket.Send(Encoding.ASCII.GetBytes(request.ToString())) == -1)
                        {
                            ret = false;
                            logMsg = string.Format("Z3SDK:getMAC - socket.send failed, ipAddress:{0}", _prnAlias);
                            Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                        }
                        else
                        {
                            // Receive response
                            byte[] responseBuffer = new byte[1024];
                            int cntBytesRecd = 0;
                            cntBytesRecd = socket.Receive(responseBuffer);
                            if (cntBytesRecd <= 0)
                            {
                                logMsg = string.Format("Z3SDK:getMAC - socket.Receive failed, ipAddress:{0}", _prnAlias);
                                Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                                ret = false;
                            }
                            else
                            {
                                // Convert bytes Received to string
                                string responseData = Encoding.ASCII.GetString(responseBuffer, 0, cntBytesRecd);


                                // Response OK?
                                if (Regex.IsMatch(responseData, "OK", RegexOptions.IgnoreCase))
                                {
                                    // As in getNetworkInfo, true here is provisional until the MAC
                                    // cell has been found.
                                    ret = true;

                                    // We read just enough to determine the size of the content for this response, so grab the size.
                                    string contentLengthStr = "Content-Length: ";
                                    int indx = responseData.IndexOf(contentLengthStr);
                                    if (indx >= 0)
                                    {

                                        // Determine content size starting index
                                        int wrkIndx = responseData.IndexOf("Accept-Ranges");
                                        indx += contentLengthStr.Length;

                                        // Collect the size
                                        int size = Convert.ToInt16(responseData.Substring(indx, wrkIndx - indx));

                                        // Collect the content
                                        byte[] bodyBuffer = new byte[size];
                                        cntBytesRecd = copyInitialBody(responseBuffer, cntBytesRecd, responseData, bodyBuffer);
                                        responseBuffer = bodyBuffer;
                                        while (cntBytesRecd < size)
                                        {
                                            int iRx = socket.Receive(responseBuffer, cntBytesRecd, size - cntBytesRecd, SocketFlags.None);
                                            if ((iRx == -1) || (iRx == 0))
                                                break;
                                            cntBytesRecd += iRx;
                                            if (cntBytesRecd >= size)
                                                break;
                                        }

                                        if (cntBytesRecd == size)
                                        {
                                            // Parse MAC address
                                            responseData = Encoding.ASCII.GetString(responseBuffer, 0, cntBytesRecd);

                                            string searchPattern = "<td>MAC Address</td>";
                                            int idxStart = responseData.IndexOf(searchPattern);
                                            if (idxStart >= 0)
                                            {
                                                int idxEnd = 0;
                                                // Searching from the end of the label finds the
                                                // value cell, not the label's own '<td>', and 4 is
                                                // then added to step over that tag. Example:
                                                // '<td>MAC Address</td><td>V</td>' yields 'V'.
                                                idxStart = responseData.IndexOf("<td>", idxStart + searchPattern.Length);
                                                idxEnd = responseData.IndexOf("</td>", idxStart);
                                                if (idxStart >= 0 && idxEnd >= 0)
                                                {
                                                    idxStart += 4;
                                                    ns.mac = responseData.Substring(idxStart, idxEnd - idxStart);
                                                    ret = true;
                                                }
                                                else
                                                {
                                                    logMsg = string.Format("Z3SDK:getMAC - error parsing MAC address, ipAddress:{0}", _prnAlias);
                                                    Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                                                    ret = false;
                                                }
                                            }
                                            else
                                            {
                                                logMsg = string.Format("Z3SDK:getMAC - 'MAC Address' not found in response data, ipAddress:{0}", _prnAlias);
                                                Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                                                ret = false;
                                            }
                                        }
                                        else
                                        {
                                            logMsg = string.Format("Z3SDK:getMAC - socket.Receive of payload failed, ipAddress:{0}", _prnAlias);
                                            Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                                            ret = false;
                                        }   // end cntBytesRecd == size
                                    }   // end indx
                                }
                                else
                                {   // response not OK
                                    // Logged at Debug level only; ret is still false here because
                                    // it is only set true after an OK match.
                                    logMsg = string.Format("Z3SDK:getMAC - Bad response from get network status, ipAddress:{0}", _prnAlias);
                                    Logger.WriteToLog(logMsg, Logger.LogLevel.Debug);
                                }
                            }   // end else socket.Receive ok
                        }   // end else socket.Send ok
                    }   // socket.Connected

                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed, so the caller can only see a failure
                    // here through ns.mac staying empty.
                    string logMsg = string.Format("Z3SDK:getMAC - Error, ipAddress:{0}, Exception:{1}", _prnAlias, ex.ToString());
                    Logger.WriteToLog(logMsg, Logger.LogLevel.Error);
                }
                finally
                {
                    if (socket != null && socket.Connected)
                    {
                        try
                        {
                            socket.Shutdown(SocketShutdown.Both);
                        }
                        catch { }
                        socket.Close();
                        socket = null;
                    }
                }


                return ret;
            }

            /// <summary>
            /// Copies the body bytes that arrived in the same chunk as the HTTP headers into body
            /// and returns how many were copied. The header end is found in chunkText, and that
            /// character index is used as a byte index into chunk; this works because callers
            /// decode chunk with Encoding.ASCII, which gives one character per byte. Example: a
            /// chunkLen of 700 with '\r\n\r\n' at 296 leaves 700 − 300 = 400 bytes, and for a
            /// 250-byte body only 250 are copied. If the blank line is not in the chunk, 0 is
            /// returned and nothing is copied.
            /// </summary>
            private static int copyInitialBody(byte[] chunk, int chunkLen, string chunkText, byte[] body)
            {
                int hdrEnd = chunkText.IndexOf("\r\n\r\n");
                if (hdrEnd < 0)
                    return 0;
                // Math.Min stops a chunk that holds more than the announced body from overrunning
                // body. The result also becomes the callers' starting count, so it must not exceed
                // the body size.
                int count = Math.Min(chunkLen - (hdrEnd + 4), body.Length);
                Array.Copy(chunk, hdrEnd + 4, body, 0, count);
                return count;
            }

            /// <summary>
            /// lp is left unchanged; the laminator is not queried.
            /// </summary>
            public void GetLaminatorFirmware(ref LAMINATOR_PARAMS lp)
            {
            }

            /// <summary>
            /// Always reports an empty status.
            /// </summary>
            public void GetLaminatorStatus(out string status)
            {
                status = string.Empty;

            }

            /// <summary>
            /// Both counts come back as -1 for either laminate side, since topLaminate is not used
            /// and no command is sent.
            /// </summary>
            public void GetLaminateParameters(bool topLaminate, ref LAMINATE_PARAMS lp)
            {
                lp.initialSize = -1;
                lp.panelsRemaining = -1;
            }

            /// <summary>
            /// jobList is always null.
            /// </summary>
            public void GetJobList(out object jobList)
            {
                jobList = null;
            }

            /// <summary>
            /// Both film counts come back as -1 without a device query.
            /// </summary>
            public void GetFilmParameters(ref FILM_PARAMS fp)
            {
                fp.initialSize = -1;
                fp.panelsRemaining = -1;
            }

            /// <summary>
            /// Reports 0 for both memory sizes without a device query.
            /// </summary>
            public void GetAvailableMemory(out int ram, out int additional)
            {
                ram = 0;
                additional = 0;
            }

            /// <summary>
            /// GetSmartCardConfiguration - This call returns the configuration of 
            /// the smart card communication hardware configured onboard the printer.
            /// </summary>
            /// <param name="sc"></param>
            public void GetSmartCardConfiguration(ref SmartCardConfigStruct sc)
            {
                // Derives the smart card setup from the product string of the 'V' command rather
                // than from a query of its own. The sixth character of the first reply token is
                // the option letter: 'A' sets contact 'internal', contactless 'mifare' and channel
                // 'usb_2_0', and any other letter leaves all three 'none'. A command error throws,
                // and a first token shorter than six characters makes Substring throw; both are
                // logged and rethrown.
                int error;
                string strResp;
                string logMsg;

                try
                {
                    error = 0;
                    strResp = string.Empty;

                    sc.commChannel = "none";
                    sc.contact = "none";
                    sc.contactless = "none";

                    // Get the product name and configuration
                    sendCommand(@"V", out strResp, out error);                          // Return product type             <SOH>TV<cr>
                    if (error == 0)
                    {
                        String[] prdtArr;
                        // RemoveEmptyEntries skips repeated spaces, so the first element is the
                        // first real token; an all-blank reply gives an empty array and keeps the
                        // defaults.
                        prdtArr = strResp.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                        if (prdtArr.Length > 0)
                        {
                            // Substring(5, 1) takes the character at zero-based index 5, so a
                            // token 'ABCDEA' yields 'A'.
                            string prdtOption = prdtArr[0].Substring(5, 1);
                            switch (prdtOption)
                            {
                                case "A":
                                    // this printer has built-in smart card communications(USB, internal _RF and contact)
                                    sc.contact = "internal";
                                    sc.contactless = "mifare";
                                    sc.commChannel = "usb_2_0";
                                    break;
                            }
                        }
                    }
                    else
                    {
                        throw new Exception(getErrorMessageString(error));
                    }
                }
                catch (Exception ex)
                {
                    logMsg = "Z3SDK:GetSmartCardConfiguration - Exception: " + ex.ToString();
                    Logger.WriteToLog(logMsg, Logger.LogLevel.Error);
                    throw;
                }
            }

            #endregion
        }
    }
}
