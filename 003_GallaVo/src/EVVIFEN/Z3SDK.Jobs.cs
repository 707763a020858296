/*
 * Provides the job side of the Z3SDK printer class: uploading firmware, reading and setting the
 * pre-feed option, collecting graphic layers into the _jobData array, and queueing print or
 * magnetic-only jobs. BuildGraphicLayer and MagDataOnly each append one JOBDATA entry, and
 * ClearGraphicLayers drops them all by setting the field to null. printAll gives each job a new
 * action ID, registers a JobStatus entry under that ID in the shared MELVARIO.jobStatusStack, and
 * runs SendZXP3PrintJob.SendJob on the thread pool. GetJobStatus polls that entry and removes it
 * once the job has finished or been cancelled. CancelJob works through the jobCancelled flag and
 * the entry's cancelEvent, then flushes and ejects through cancelJob.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.NetworkInformation;
using System.Diagnostics;
using GallaVo.ObroRio;

namespace EVVIFEN
{
    partial class MELVARIO
    {
        public partial class Z3SDK : IZBRSDK, IDisposable
        {
            /// <summary>
            /// Sends a firmware file in four steps: a 4-byte big-endian length header, an 8-byte
            /// command carrying the file size, the file body in 1024-byte chunks, and a 2-byte
            /// checksum trailer. Any non-success code from sendData becomes an exception carrying
            /// getErrorMessageString's text. That exception is logged and rethrown, so later steps
            /// are never sent after a failed one.
            /// </summary>
            public void FirmwareDownload(string fileName)
            {
                int iRetVal = 0; // 0 == ZBRERR_SUCCESS

                BinaryReader br = null;

                try
                {
                    // The reader owns the opened file stream, and the finally block closes both.
                    // If File.Open throws, br stays null and nothing is closed.
                    br = new BinaryReader(File.Open(fileName, FileMode.Open));
                    int iFileSize = (int)br.BaseStream.Length;
                    int iChunkSize = 1024;
                    // The extra 10 bytes are the 8-byte command sent next plus the 2-byte checksum
                    // trailer, so the header counts every byte that follows it. For a 3000-byte
                    // file it announces 3010.
                    int iReportLen = iFileSize + 10;
                    int iBytesRem = iFileSize;

                    byte[] data = new byte[4];
                    // The bytes are stored most significant first: 3010 (0x00000BC2) is sent as 00
                    // 00 0B C2.
                    data[3] = (byte)(iReportLen >> 0);
                    data[2] = (byte)(iReportLen >> 8);
                    data[1] = (byte)(iReportLen >> 16);
                    data[0] = (byte)(iReportLen >> 24);
                    sendData(data, out iRetVal);
                    if (iRetVal != (int)ErrorMessage.ZBRERR_SUCCESS)
                    {
                        throw new Exception(getErrorMessageString(iRetVal));
                    }

                    // A fixed four-byte prefix is followed by the raw file size, again most
                    // significant byte first. Unlike the header, this size excludes the 10 extra
                    // bytes.
                    data = new byte[] { 0x1B, 0x44, 0x43, 0x20,
                                         (byte)((iFileSize >> 24) & 0xFF),
                                         (byte)((iFileSize >> 16) & 0xFF),
                                         (byte)((iFileSize >>  8) & 0xFF),
                                         (byte)((iFileSize >>  0) & 0xFF) };
                    sendData(data, out iRetVal);
                    if (iRetVal != (int)ErrorMessage.ZBRERR_SUCCESS)
                    {
                        throw new Exception(getErrorMessageString(iRetVal));
                    }

                    // The whole file is read into memory at once, and the chunks are then cut from
                    // this array by offset.
                    byte[] bytes = br.ReadBytes(iFileSize);
                    byte[] chunk = new byte[iChunkSize];
                    int iChunkIdx = 0;
                    int iCheckSum = 0;
                    // For a 2500-byte file the loop sends 1024, 1024 and 452 bytes, taken from
                    // offsets 0, 1024 and 2048 as iChunkIdx counts 0, 1, 2. An empty file skips
                    // the loop and sends a checksum of 0.
                    while (iBytesRem > 0)
                    {
                        if (iBytesRem >= iChunkSize)
                        {
                            Array.Copy(bytes, (iChunkIdx++ * iChunkSize), chunk, 0, iChunkSize);
                        }
                        else
                        {
                            // Only the final partial chunk shrinks the buffer. This way sendData,
                            // the subtraction and the checksum loop all see exactly the remaining
                            // bytes and no stale data from the previous chunk.
                            Array.Resize(ref chunk, iBytesRem);
                            Array.Copy(bytes, (iChunkIdx++ * iChunkSize), chunk, 0, iBytesRem);
                        }
                        sendData(chunk, out iRetVal);
                        if (iRetVal != (int)ErrorMessage.ZBRERR_SUCCESS)
                        {
                            throw new Exception(getErrorMessageString(iRetVal));
                        }

                        // Give the printer enough time to process the data
                        Thread.Sleep(20);

                        // Because chunk.Length equals the bytes actually sent, iBytesRem ends at
                        // exactly 0 and the loop stops.
                        iBytesRem -= chunk.Length;
                        for (int i = 0; i < chunk.Length; i++)
                        {
                            // The checksum is the XOR of every file byte. Since each operand is a
                            // byte, iCheckSum never leaves the 0 to 255 range, and the cast below
                            // loses nothing.
                            iCheckSum ^= chunk[i];
                        }
                    }
                    byte[] chksum_data = new byte[] { (byte)iCheckSum, 0x0d };
                    sendData(chksum_data, out iRetVal);
                    if (iRetVal != (int)ErrorMessage.ZBRERR_SUCCESS)
                    {
                        throw new Exception(getErrorMessageString(iRetVal));
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and then rethrown with its original stack, so
                    // callers still see the failure.
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    if (br != null)
                    {
                        br.Close();
                    }
                }
            }

            /// <summary>
            /// Sends "+PRF 1" to enable pre-feed or "+PRF 0" to disable it, and follows a
            /// successful set with SDATA. A failure in either command throws after being logged.
            /// </summary>
            public void SetPreFeedState(bool enable)
            {
                try
                {
                    int iRetVal = 0;
                    string sRetData = String.Empty;

                    int iPreFeedState = enable ? 1 : 0;

                    // Send the +PRF ### command...
                    sendCommand(String.Format("+PRF {0}", iPreFeedState), out sRetData, out iRetVal);
                    if (iRetVal == (int)ErrorMessage.ZBRERR_SUCCESS)
                    {
                        // since a set changes the settings we will have to perform an SDATA command to send the settings down to the printer/driver.
                        sendCommand("SDATA", out sRetData, out iRetVal);
                    }
                    // iRetVal holds the result of SDATA when the set succeeded, otherwise the
                    // failed set's own code. This single check therefore covers both commands.
                    if (iRetVal != (int)ErrorMessage.ZBRERR_SUCCESS)
                    {
                        throw new Exception(getErrorMessageString(iRetVal));
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Queries "+PRF" and parses the reply as a 16-bit integer: "0" gives false and any
            /// other number, such as "1" or "2", gives true. A reply that does not parse, such as
            /// an empty string, is treated as ZBRERR_COMMUNICATION and thrown.
            /// </summary>
            public bool GetPreFeedState()
            {
                bool preFeedState = false;

                try
                {
                    int iRetVal = 0;
                    string sRetData = String.Empty;

                    // Send the +PRF command
                    sendCommand("+PRF", out sRetData, out iRetVal);
                    if (iRetVal == (int)ErrorMessage.ZBRERR_SUCCESS)
                    {
                        short ireturnValue = 0;
                        if (Int16.TryParse(sRetData, out ireturnValue))
                        {
                            if (ireturnValue == 0)
                            {
                                preFeedState = false;
                            }
                            else
                            {
                                preFeedState = true;
                            }
                        }
                        else
                        {
                            iRetVal = (int)ErrorMessage.ZBRERR_COMMUNICATION;
                        }
                    }
                    if (iRetVal != (int)ErrorMessage.ZBRERR_SUCCESS)
                    {
                        throw new Exception(getErrorMessageString(iRetVal));
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return preFeedState;
            }

            /// <summary>
            /// Checks the requested print type against the installed ribbon, applies image
            /// adjustments for colour layers, and appends one JOBDATA entry to _jobData with the
            /// layer's parameters and a private copy of its image. Nothing is sent to the printer
            /// here; the stored layers are used when Print, PrintWithMag or MagDataOnly queue a
            /// job.
            /// </summary>
            public void BuildGraphicLayer(Int16 side, Int16 printType, int x, int y, int opacity, int fillColor, Int16 graphicType, byte[] graphicData, int reference, int kConvType)
            {
                int iRetVal = 0;

                try
                {
                    // By loading the specific printer drivers, the client will have to know the exact printer to enumerate the correct printtype and graphictype

                    ZBRFWPRINTERLib.PrintTypeEnum ePrintType = (ZBRFWPRINTERLib.PrintTypeEnum)printType;

                    int iRibbonType = 0;

                    // The ribbon description is cached in _ribbonDesc and queried only while that
                    // field is empty. When the cached value is used, iRetVal stays 0 and the
                    // following check passes.
                    if (String.IsNullOrEmpty(_ribbonDesc))
                    {
                        getRibbonType(out iRibbonType, out _ribbonDesc, out iRibbonType, out iRetVal);
                    }

                    if (iRetVal != (int)ErrorMessage.ZBRERR_SUCCESS)
                    {
                        throw new System.Runtime.InteropServices.COMException(getErrorMessageString(iRetVal), iRetVal);
                    }

                    bool fRibbonError = false;

                    // Each check is a case-insensitive substring match on the ribbon description.
                    // A description containing "ymcko" passes all three print types, while one
                    // containing only "mono" passes just MONO and K. Print types not listed here
                    // are not checked at all.
                    switch (ePrintType)
                    {
                        case ZBRFWPRINTERLib.PrintTypeEnum.PRINTTYPE_COLOR:
                            if (!Regex.IsMatch(_ribbonDesc, "(ymcko|ymckok|half|kdo)", RegexOptions.IgnoreCase))
                            {
                                fRibbonError = true;
                            }
                            break;
                        case ZBRFWPRINTERLib.PrintTypeEnum.PRINTTYPE_MONO:
                        case ZBRFWPRINTERLib.PrintTypeEnum.PRINTTYPE_K:
                            if (!Regex.IsMatch(_ribbonDesc, "(ymcko|ymckok|half|kdo|kro|mono)", RegexOptions.IgnoreCase))
                            {
                                fRibbonError = true;
                            }
                            break;
                        case ZBRFWPRINTERLib.PrintTypeEnum.PRINTTYPE_RESIN_BLACK:
                            if (!Regex.IsMatch(_ribbonDesc, "(ymcko|ymckok|half|kdo|kro)", RegexOptions.IgnoreCase))
                            {
                                fRibbonError = true;
                            }
                            break;
                    }
                    if (fRibbonError)
                    {
                        string sErr = string.Format("Selected printType '{0}' is not valid with installed '{1}' ribbon.",
                            Enum.GetName(typeof(ZBRFWPRINTERLib.PrintTypeEnum), ePrintType), _ribbonDesc);
                        // The message names both the print type and the ribbon, for example
                        // "Selected printType 'PRINTTYPE_COLOR' is not valid with installed 'kro'
                        // ribbon.". The outer catch logs and rethrows it.
                        throw new System.Runtime.InteropServices.COMException(sErr, 65025);
                    }

                    // Only apply image adjustments if we are color printing
                    if (graphicData != null && _imgParams != null && ePrintType == ZBRFWPRINTERLib.PrintTypeEnum.PRINTTYPE_COLOR)
                    {
                        // graphicData is passed by ref, so after this call the local refers to the
                        // adjusted image, and that adjusted image is what gets copied into the
                        // layer below. The caller's own array is left as it was.
                        applyImageAdjustments(ref graphicData);
                    }

                    // Save the parameters and image for use with the print(s)
                    if (_jobData == null)
                    {
                        // Array.Resize on a null reference creates a new one-element array. Each
                        // later call grows the array by one and keeps the earlier entries, so the
                        // layers stay in call order.
                        Array.Resize(ref _jobData, 1);
                    }
                    else
                    {
                        Array.Resize(ref _jobData, (_jobData.Length + 1));
                    }

                    // GetUpperBound(0) is the last index, which is the slot just added.
                    int iIndex = _jobData.GetUpperBound(0);

                    // Save GraphicLayer/Printing parameters...
                    _jobData[iIndex] = new JOBDATA();
                    _jobData[iIndex].side = side;
                    _jobData[iIndex].printType = printType;
                    _jobData[iIndex].x = x;
                    _jobData[iIndex].y = y;
                    _jobData[iIndex].opacity = opacity;
                    _jobData[iIndex].fillColor = fillColor;
                    // Without image parameters the four intensity fields keep the defaults of a
                    // new JOBDATA.
                    if (_imgParams != null)
                    {
                        _jobData[iIndex].yIntensity = _imgParams.yIntensity;
                        _jobData[iIndex].mIntensity = _imgParams.mIntensity;
                        _jobData[iIndex].cIntensity = _imgParams.cIntensity;
                        _jobData[iIndex].kIntensity = _imgParams.kIntensity;
                    }
                    // if kPanel mode not assigned default it to mixed
                    if (kPanelMode == KMODE.None)
                    {
                        // kPanelMode is a field, not a local, so this default also applies to
                        // every later layer until something else changes it.
                        kPanelMode = KMODE.Mixed;
                    }
                    _jobData[iIndex].kMode = kPanelMode;
                    _jobData[iIndex].graphicType = graphicType;
                    _jobData[iIndex].kConvType = kConvType;
                    if (graphicData != null)
                    {
                        // The image is copied, so the caller can change or reuse its buffer
                        // without altering a queued layer. A null graphicData leaves the layer
                        // without image data.
                        _jobData[iIndex].graphicData = new byte[graphicData.Length];
                        Array.Copy(graphicData, _jobData[iIndex].graphicData, graphicData.Length);
                    }
                }
                catch (Exception excp)
                {
                    string sErrMsg = string.Format("Z3SDK:BuildGraphicLayer - Exception: {0}", excp.ToString());
                    Logger.WriteToLog(sErrMsg, Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Runs the _imgParams adjustments on an image buffer through ZMotifGraphics and
            /// replaces imgData with the result. When every adjustment value is 0, imgData is
            /// returned unchanged and no graphics object is created. Steps run in a fixed order:
            /// sharpen, brightness, contrast, gamma, saturation, then colour scale.
            /// </summary>
            void applyImageAdjustments(ref byte[] imgData)
            {
                ZMTGraphics.ZMotifGraphics mg = null;
                Bitmap bm = null;

                try
                {
                    // Apply the requested operations
                    if (_imgParams.sharpen != 0 ||
                        _imgParams.brightness != 0 ||
                        _imgParams.contrast != 0 ||
                        _imgParams.gamma != 0 ||
                        _imgParams.saturation != 0 ||
                        _imgParams.rColorScale != 0 ||
                        _imgParams.gColorScale != 0 ||
                        _imgParams.bColorScale != 0)
                    {
                        // Create a copy of the imgData buffer since the following call(s) modify it.
                        byte[] bytImgData = new byte[imgData.Length];
                        Array.Copy(imgData, bytImgData, imgData.Length);

                        mg = new ZMTGraphics.ZMotifGraphics();
                        // The decoded bitmap serves here only to set resolution and read the size
                        // that picks the orientation.
                        bm = new Bitmap((Bitmap)mg.ImageFromByteArray(ref bytImgData));

                        bm.SetResolution(300.0f, 300.0f);

                        ZMTGraphics.ZMotifGraphics.ImageOrientationEnum orientation = ZMTGraphics.ZMotifGraphics.ImageOrientationEnum.Landscape;
                        // Only an image taller than it is wide counts as portrait. A square image,
                        // such as 600 by 600, stays landscape.
                        if (bm.Width < bm.Height)
                        {
                            orientation = ZMTGraphics.ZMotifGraphics.ImageOrientationEnum.Portrait;
                        }

                        mg.InitGraphics(0, 0, orientation, ZMTGraphics.ZMotifGraphics.RibbonTypeEnum.Color);

                        if (_imgParams.sharpen != 0)
                        {
                            // SharpenImage works on the original imgData buffer by ref, while the
                            // other adjustments take only their values.
                            mg.SharpenImage(ref imgData, _imgParams.sharpen);
                        }

                        if (_imgParams.brightness != 0)
                        {
                            mg.AdjustBrightness(_imgParams.brightness);
                        }

                        if (_imgParams.contrast != 0)
                        {
                            mg.AdjustContrast(_imgParams.contrast);
                        }

                        if (_imgParams.gamma != 0)
                        {
                            mg.AdjustGamma(_imgParams.gamma);
                        }

                        if (_imgParams.saturation != 0)
                        {
                            mg.AdjustSaturation(_imgParams.saturation);
                        }

                        if (_imgParams.rColorScale != 0 ||
                            _imgParams.gColorScale != 0 ||
                            _imgParams.bColorScale != 0)
                        {
                            mg.AdjustColorScale(_imgParams.rColorScale, _imgParams.gColorScale, _imgParams.bColorScale);
                        }
                        // Use DrawImage to update the bitmap associated with the object
                        mg.DrawImage(ref imgData, 0, 0, 0, 0, 0);

                        // Move the adjusted image to the graphicData buffer
                        int iBuffer = 0;
                        // imgData now refers to the new buffer built by CreateBitmap. Through the
                        // ref parameter, this is the image BuildGraphicLayer stores.
                        imgData = mg.CreateBitmap(out iBuffer);
                    }
                }
                catch (Exception excp)
                {
                    Logger.WriteToLog(excp.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    // The bitmap and the graphics session are released on both success and
                    // failure, after any rethrow has been arranged.
                    if (bm != null)
                    {
                        bm.Dispose();
                    }
                    if (mg != null)
                    {
                        mg.ClearGraphics();
                        mg.CloseGraphics();
                        mg = null;
                    }
                }
            }

            /// <summary>
            /// Queues a job built from the current _jobData with no magnetic track data. actionID
            /// receives the new job's ID, which the caller then passes to GetJobStatus or
            /// CancelJob. The method always returns 0 when it returns; any failure is logged and
            /// rethrown instead.
            /// </summary>
            public Int16 Print(int copies, out int actionID)
            {
                actionID = 0;
                Bitmap bmFront = null;
                Bitmap bmBack = null;

                try
                {
                    printAll(ref actionID, copies, null, null, null);
                }
                catch (Exception excp)
                {
                    string sErrMsg = string.Format("Z3SDK:Print - Exception: {0}", excp.ToString());
                    Logger.WriteToLog(sErrMsg, Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    if (bmFront != null)
                    {
                        bmFront.Dispose();
                    }
                    if (bmBack != null)
                    {
                        bmBack.Dispose();
                    }
                }

                return 0;
            }

            /// <summary>
            /// Same as Print, but the three track strings are handed to the print job along with
            /// the layers.
            /// </summary>
            public Int16 PrintWithMag(int copies, string track1, string track2, string track3, out int actionID)
            {
                actionID = 0;
                Bitmap bmFront = null;
                Bitmap bmBack = null;

                try
                {
                    printAll(ref actionID, copies, track1, track2, track3);
                }
                catch (Exception excp)
                {
                    string sErrMsg = string.Format("Z3SDK:PrintWithMag - Exception: {0}", excp.ToString());
                    Logger.WriteToLog(sErrMsg, Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    if (bmFront != null)
                    {
                        bmFront.Dispose();
                    }
                    if (bmBack != null)
                    {
                        bmBack.Dispose();
                    }
                }

                return 0;
            }

            /// <summary>
            /// Reads magnetic tracks 1 to 3 with "&amp;L 1", "&amp;L 2" and "&amp;L 3" into the ref
            /// strings, then ejects the card. Failed commands are only logged at Info level and the
            /// remaining steps still run. Even an exception is logged and swallowed, so this method
            /// never throws to its caller.
            /// </summary>
            public void ReadMagData(ref int actionID, ref string track1, ref string track2, ref string track3)
            {
                int iRetVal = 0;

                try
                {
                    sendCommand("&L 1", out track1, out iRetVal);
                    if (iRetVal != (int)ErrorMessage.ZBRERR_SUCCESS)
                        Logger.WriteToLog(String.Format("Z3SDK:ReadMagData - Track 1 Error:{0}", iRetVal), Logger.LogLevel.Info);

                    sendCommand("&L 2", out track2, out iRetVal);
                    if (iRetVal != (int)ErrorMessage.ZBRERR_SUCCESS)
                        Logger.WriteToLog(String.Format("Z3SDK:ReadMagData - Track 2 Error:{0}", iRetVal), Logger.LogLevel.Info);

                    sendCommand("&L 3", out track3, out iRetVal);
                    if (iRetVal != (int)ErrorMessage.ZBRERR_SUCCESS)
                        Logger.WriteToLog(String.Format("Z3SDK:ReadMagData - Track 3 Error:{0}", iRetVal), Logger.LogLevel.Info);

                    // Since we only have 1 ZXP branded printer that is reading mag we should be OK to use a ZXP3 only command here.
                    iRetVal = ejectCard();
                    if (iRetVal != (int)ErrorMessage.ZBRERR_SUCCESS)
                        Logger.WriteToLog(String.Format("Z3SDK:ReadMagData - Eject Error:{0}", iRetVal), Logger.LogLevel.Info);
                }
                catch (Exception excp)
                {
                    Logger.WriteToLog(excp.ToString(), Logger.LogLevel.Error);
                }
                finally
                {
                    // Only the last iRetVal is checked here: normally the eject result, or the
                    // code current when an exception struck.
                    if (iRetVal != (int)ErrorMessage.ZBRERR_SUCCESS)
                    {
                        Logger.WriteToLog(String.Format("Z3SDK:ReadMagData - Error:{0}", iRetVal), Logger.LogLevel.Info);
                    }
                }
            }

            /// <summary>
            /// Appends one JOBDATA flagged magOnly, carrying no graphic, and queues the job with
            /// the given track data. Layers added earlier by BuildGraphicLayer remain in _jobData
            /// and go into the same job.
            /// </summary>
            public Int16 MagDataOnly(int copies, string track1, string track2, string track3, out int actionID)
            {
                // This function is used to write mag data without printing an image.

                actionID = 0;

                try
                {
                    // Prepare the jobData structure
                    if (_jobData == null)
                    {
                        Array.Resize(ref _jobData, 1);
                    }
                    else
                    {
                        Array.Resize(ref _jobData, (_jobData.Length + 1));
                    }

                    int iIndex = _jobData.GetUpperBound(0);

                    // Save GraphicLayer parameters...
                    _jobData[iIndex] = new JOBDATA();
                    _jobData[iIndex].magOnly = true;

                    printAll(ref actionID, copies, track1, track2, track3);
                }
                catch (Exception excp)
                {
                    string sErrMsg = string.Format("Z3SDK:MagDataOnly - Exception: {0}", excp.ToString());
                    Logger.WriteToLog(sErrMsg, Logger.LogLevel.Error);
                    throw;
                }

                return 0;
            }

            public void ClearGraphicLayers()
            {
                // With _jobData null, the next BuildGraphicLayer or MagDataOnly call starts a new
                // one-element array.
                _jobData = null;
            }

            public void SetImageParameters(PRINTER_IMAGE_PARAMS imgParams)
            {
                // Don't do anything with imgParams here...
            }

            /// <summary>
            /// Takes a new action ID, builds a SendZXP3PrintJob from the current layers and track
            /// data, and adds a JobStatus entry for that ID. The entry holds the printer alias and
            /// an unsignalled AutoResetEvent. Only after that is SendJob queued on the thread pool,
            /// so the entry exists before the job can start. printAll returns without waiting for
            /// the job to run.
            /// </summary>
            private void printAll(ref int actionID, int copies, string track1, string track2, string track3)
            {
                try
                {
                    getActionID(ref actionID);
                    string sLog = string.Format("Z3SDK:printAll - ActionID: {0}", actionID);
                    Logger.WriteToLog(sLog, Logger.LogLevel.Debug);

                    // getActionID only increments, so this is normally true. If the counter ever
                    // wraps past int.MaxValue to a negative value, no job is queued and no error
                    // is raised.
                    if (actionID > 0)
                    {
                        SendZXP3PrintJob prnJob = new SendZXP3PrintJob(_prnAlias, actionID, _jobData, copies, track1, track2, track3);

                        sLog = string.Format("Z3SDK:printAll - Adding actionID {0} ipAddr {1} to jobStatusStack", actionID, _prnAlias);
                        Logger.WriteToLog(sLog, Logger.LogLevel.Debug);
                        MELVARIO.jobStatusStack.Add(actionID, new JobStatus());
                        MELVARIO.jobStatusStack[actionID].ipAddress = _prnAlias;
                        // The event starts unsignalled; CancelJob waits on it for up to 10 seconds
                        // after setting jobCancelled.
                        MELVARIO.jobStatusStack[actionID].cancelEvent = new AutoResetEvent(false);

                        ThreadPool.QueueUserWorkItem(new WaitCallback(prnJob.SendJob));
                    }
                }
                catch (Exception excp)
                {
                    string sErrMsg = string.Format("Z3SDK:printAll - Exception: {0}", excp.ToString());
                    Logger.WriteToLog(sErrMsg, Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    // Every tracked job is logged at Debug level, both after success and after a
                    // failure.
                    foreach (var key in MELVARIO.jobStatusStack.Keys)
                    {
                        string sLog = string.Format("MELVARIO:printAll - jobStatusStack ipAddr:{0}, id:{1}", MELVARIO.jobStatusStack[key].ipAddress, key);
                        Logger.WriteToLog(sLog, Logger.LogLevel.Debug);
                    }
                }
            }

            /// <summary>
            /// Increments the shared zxp3ActionID counter with Interlocked and returns its new
            /// value as the job's ID.
            /// </summary>
            private void getActionID(ref int actionID)
            {
                Interlocked.Increment(ref zxp3ActionID);
                actionID = zxp3ActionID;
            }

            /// <summary>
            /// Sends "MO" and returns the printer's status code. Exceptions from sendCommand are
            /// logged and rethrown.
            /// </summary>
            private int ejectCard()
            {
                int iRetVal = 0;

                try
                {
                    string sRetData = string.Empty; 
                    sendCommand("MO", out sRetData, out iRetVal);
                    return iRetVal;
                }
                catch (Exception excp)
                {
                    string sErrMsg = "Z3SDK:ejectCard - Exception: " + excp.ToString();
                    Logger.WriteToLog(sErrMsg, Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Sends the three flush commands "$F", "F" and "vF" in that order and stops at the
            /// first failure. It returns the code of the last command sent, or success when all
            /// three worked.
            /// </summary>
            private int flushBuffers()
            {
                int iRetVal = 0;
                string sRetData = string.Empty;

                // Send the flush commands
                sendCommand("$F", out sRetData, out iRetVal);
                if (iRetVal == (int)ErrorMessage.ZBRERR_SUCCESS)
                {
                    sendCommand("F", out sRetData, out iRetVal);
                    if (iRetVal == (int)ErrorMessage.ZBRERR_SUCCESS)
                    {
                        sendCommand("vF", out sRetData, out iRetVal);
                    }
                }
                return iRetVal;
            }


            /// <summary>
            /// Fills jss from the tracked JobStatus entry for actionID, creating jss first if the
            /// caller passed null. An unknown ID throws a COMException with code 13003 after the
            /// known IDs are logged. Entries are removed once a job is reported as done_ok or
            /// cancelled, so a later poll of the same ID throws that not-found error.
            /// </summary>
            public void GetJobStatus(int actionID, ref JobStatusStruct jss)
            {
                if (jss == null)
                {
                    jss = new JobStatusStruct();
                }
                // Every output field is cleared first, so values from an earlier poll never carry
                // over. Until the job's status has been read, the caller sees only printingStatus
                // and errorCode.
                jss.cardPosition = jss.contactlessStatus = jss.contactStatus = jss.magStatus = jss.printingStatus = jss.uuidJob = string.Empty;
                jss.copiesCompleted = jss.copiesRequested = jss.errorCode = 0;

                try
                {
                    if (MELVARIO.jobStatusStack.ContainsKey(actionID))
                    {
                        string sLog = string.Format("Z3SDK:GetJobStatus - actionID:{0}, status:{5}, error:{1}, jobComplete:{2}, jobCancelled:{3}, ipAddress:{4}",
                            actionID, MELVARIO.jobStatusStack[actionID].errorCode, MELVARIO.jobStatusStack[actionID].jobComplete,
                            MELVARIO.jobStatusStack[actionID].jobCancelled, MELVARIO.jobStatusStack[actionID].ipAddress, MELVARIO.jobStatusStack[actionID].status);
                        Logger.WriteToLog(sLog, Logger.LogLevel.Debug);

                        string sIpAddr = MELVARIO.jobStatusStack[actionID].ipAddress;

                        // While readStatus is false the job is reported as in_progress with
                        // errorCode 0, whatever the entry holds.
                        if (MELVARIO.jobStatusStack[actionID].readStatus)
                        {
                            jss.errorCode = MELVARIO.jobStatusStack[actionID].errorCode;

                            // A complete job with errorCode 0 and no cancelled text in its status
                            // reports done_ok and is removed immediately. An incomplete one under
                            // the same conditions reports in_progress.
                            if (MELVARIO.jobStatusStack[actionID].jobComplete &&
                                MELVARIO.jobStatusStack[actionID].errorCode == 0 &&
                                !Regex.IsMatch(MELVARIO.jobStatusStack[actionID].status, "(cancelled|canceled)", RegexOptions.IgnoreCase))
                            {
                                sLog = string.Format("Z3SDK:GetJobStatus - Removing actionID {0} ipAddr {1} from jobStatusStack (done_ok)",
                                        actionID, MELVARIO.jobStatusStack[actionID].ipAddress);
                                Logger.WriteToLog(sLog, Logger.LogLevel.Debug);
                                jss.printingStatus = "done_ok";
                                MELVARIO.jobStatusStack.Remove(actionID);
                            }
                            else if (!MELVARIO.jobStatusStack[actionID].jobComplete &&
                                MELVARIO.jobStatusStack[actionID].errorCode == 0 &&
                                !Regex.IsMatch(MELVARIO.jobStatusStack[actionID].status, "(cancelled|canceled)", RegexOptions.IgnoreCase))
                            {
                                jss.printingStatus = "in_progress";
                            }
                            else
                            {
                                // This branch covers any nonzero error code or a cancelled status.
                                // It passes on the stored status text, such as "cancelled_by_user"
                                // set by CancelJob.
                                jss.printingStatus = MELVARIO.jobStatusStack[actionID].status;
                            }
                        }
                        else
                        {
                            Logger.WriteToLog("Z3SDK:GetJobStatus - jobStatus not read", Logger.LogLevel.Debug);
                            jss.printingStatus = "in_progress";
                            jss.errorCode = 0;
                        }
                        sLog = string.Format("Z3SDK:GetJobStatus - actionID:{0}, ipAddr:{1}, printStatus:{2}, errorCode:{3}",
                            actionID, sIpAddr, jss.printingStatus, jss.errorCode);
                        Logger.WriteToLog(sLog, Logger.LogLevel.Debug);
                    }
                    else
                    {
                        string sErr = string.Format("Z3SDK:GetJobStatus - ActionID {0} Not Found", actionID);
                        Logger.WriteToLog(sErr, Logger.LogLevel.Error);
                        foreach (var key in MELVARIO.jobStatusStack.Keys)
                        {
                            sErr = string.Format("MELVARIO:GetJobStatus - ipAddr:{0}, id:{1}", MELVARIO.jobStatusStack[key].ipAddress, key);
                            Logger.WriteToLog(sErr, Logger.LogLevel.Debug);
                        }
                        throw new System.Runtime.InteropServices.COMException("Action ID not found", 13003);
                    }
                }
                catch (System.Runtime.InteropServices.COMException excpCOM)
                {
                    Logger.WriteToLog(excpCOM.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                catch (Exception excp)
                {
                    Logger.WriteToLog(excp.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    string sLog = string.Format("Z3SDK:GetJobStatus - actionID:{0}, printStatus:{1}, errorCode:{2}",
                        actionID, jss.printingStatus, jss.errorCode);
                    Logger.WriteToLog(sLog, Logger.LogLevel.Debug);

                    // Check for "_by_user" cancelled status to remove the job from the jobStatusStack
                    if (MELVARIO.jobStatusStack.ContainsKey(actionID))
                    {
                        // The check runs in finally, after printingStatus has been set. A
                        // cancelled status is therefore reported once and then its entry is
                        // removed. A set jobCancelled flag also removes the entry, even when the
                        // reported status is different, for example one in alarm_handling.
                        if (Regex.IsMatch(jss.printingStatus, "(cancelled|canceled)", RegexOptions.IgnoreCase) ||
                            MELVARIO.jobStatusStack[actionID].jobCancelled)
                        {
                            sLog = string.Format("Z3SDK:GetJobStatus - Removing actionID {0} ipAddr {1} from jobStatusStack",
                                actionID, MELVARIO.jobStatusStack[actionID].ipAddress);
                            Logger.WriteToLog(sLog, Logger.LogLevel.Debug);
                            MELVARIO.jobStatusStack.Remove(actionID);
                        }
                    }
                }
            }

            /// <summary>
            /// Cancels one job, or, when actionID is 0, every tracked job whose ipAddress equals
            /// this printer's alias. Each job to cancel gets jobCancelled set, and the method then
            /// waits up to 10 seconds for its cancelEvent. A signal leads to cancelJob, which
            /// flushes and ejects; a timeout counts as cancelled without contacting the printer. An
            /// unknown non-zero ID is only logged.
            /// </summary>
            public void CancelJob(int actionID, bool byUser)
            {
                try
                {
                    if (actionID == 0 || MELVARIO.jobStatusStack.ContainsKey(actionID))
                    {
                        bool bRetVal = false;
                        // The jobs whose status is set below: this one, or with actionID 0 each
                        // job cancelled on this printer.
                        List<int> cancelledIDs = new List<int>();
                        if (actionID > 0)
                        {
                            // A job that is complete, or whose status contains "ejecting_eject",
                            // is left untouched. bRetVal stays false, so its status is not
                            // rewritten below.
                            if (MELVARIO.jobStatusStack[actionID].jobComplete ||
                                Regex.IsMatch(MELVARIO.jobStatusStack[actionID].status, "ejecting_eject", RegexOptions.IgnoreCase))
                            {
                                string sLog = string.Format("Z3SDK:CancelJob(ID) - actionID:{0}, ipAddr:{1} - Too late to cancel job.",
                                    actionID, MELVARIO.jobStatusStack[actionID].ipAddress);
                                Logger.WriteToLog(sLog, Logger.LogLevel.Debug);
                            }
                            else
                            {
                                MELVARIO.jobStatusStack[actionID].jobCancelled = true;
                                Thread.Sleep(5);
                                Logger.WriteToLog("Z3SDK:CancelJob(ID) - waiting for cancelEvent", Logger.LogLevel.Debug);
                                // The wait blocks this caller for up to 10 seconds on each job
                                // being cancelled. In all-jobs mode the waits run one after
                                // another.
                                if (MELVARIO.jobStatusStack[actionID].cancelEvent.WaitOne(10000))
                                {
                                    Logger.WriteToLog("Z3SDK:CancelJob(ID) - received cancelEvent", Logger.LogLevel.Debug);
                                    bRetVal = cancelJob(actionID);
                                }
                                else
                                {
                                    string sLog = string.Format("Z3SDK:CancelJob(ID) - actionID:{0}, ipAddr:{1} - wait for cancel event timed out.",
                                        actionID, MELVARIO.jobStatusStack[actionID].ipAddress);
                                    Logger.WriteToLog(sLog, Logger.LogLevel.Debug);
                                    // A timed-out wait still counts as a successful cancel, so the
                                    // status below is set to cancelled.
                                    bRetVal = true;
                                }
                            }
                        }
                        else
                        {
                            foreach (var key in MELVARIO.jobStatusStack.Keys)
                            {
                                // Only cancel jobs on this job's printer.
                                if (MELVARIO.jobStatusStack[key].ipAddress == _prnAlias)
                                {
                                    if (MELVARIO.jobStatusStack[key].jobComplete ||
                                        Regex.IsMatch(MELVARIO.jobStatusStack[key].status, "ejecting_eject", RegexOptions.IgnoreCase))
                                    {
                                        string sLog = string.Format("Z3SDK:CancelJob(All) - actionID:{0}, ipAddr:{1} - Too late to cancel job.",
                                            actionID, MELVARIO.jobStatusStack[key].ipAddress);
                                        Logger.WriteToLog(sLog, Logger.LogLevel.Debug);
                                    }
                                    else
                                    {
                                        MELVARIO.jobStatusStack[key].jobCancelled = true;
                                        Thread.Sleep(5);
                                        Logger.WriteToLog("Z3SDK:CancelJob(All) - waiting for cancelEvent", Logger.LogLevel.Debug);
                                        if (MELVARIO.jobStatusStack[key].cancelEvent.WaitOne(10000))
                                        {
                                            Logger.WriteToLog("Z3SDK:CancelJob(All) - received cancelEvent", Logger.LogLevel.Debug);
                                            // In all-jobs mode an ID is collected only when
                                            // cancelJob succeeds or the wait times out. A job
                                            // whose cancelJob fails keeps its status, although its
                                            // jobCancelled flag is already set.
                                            if (cancelJob(key)) { cancelledIDs.Add(key); }
                                        }
                                        else
                                        {
                                            string sLog = string.Format("Z3SDK:CancelJob(All) - actionID:{0}, ipAddr:{1} - wait for cancel event timed out.",
                                                actionID, MELVARIO.jobStatusStack[key].ipAddress);
                                            Logger.WriteToLog(sLog, Logger.LogLevel.Debug);
                                            cancelledIDs.Add(key);
                                        }
                                    }
                                }
                            }
                        }

                        // bRetVal is only set in the single-job branch, so actionID 0 is never
                        // added here.
                        if (bRetVal) { cancelledIDs.Add(actionID); }
                        foreach (int cancelledID in cancelledIDs)
                        {
                            string sLog = string.Format("Z3SDK:CancelJob - actionID:{0}, ipAddr:{1}, status:{2} - setting status to cancelled.",
                                cancelledID, MELVARIO.jobStatusStack[cancelledID].ipAddress, MELVARIO.jobStatusStack[cancelledID].status);
                            Logger.WriteToLog(sLog, Logger.LogLevel.Debug);

                            // Only update the status if not in alarm_handling...
                            if (!Regex.IsMatch(MELVARIO.jobStatusStack[cancelledID].status, "alarm_handling", RegexOptions.IgnoreCase))
                            {
                                if (byUser)
                                {
                                    MELVARIO.jobStatusStack[cancelledID].status = "cancelled_by_user";
                                }
                                else
                                {
                                    MELVARIO.jobStatusStack[cancelledID].status = "cancelled_by_error";
                                }
                            }
                            else
                            {
                                MELVARIO.jobStatusStack[cancelledID].jobCancelled = true;
                            }
                            // Setting readStatus makes GetJobStatus report the stored status
                            // instead of in_progress. A cancelled status then causes GetJobStatus
                            // to remove the entry.
                            MELVARIO.jobStatusStack[cancelledID].readStatus = true;
                        }
                    }
                    else
                    {
                        string sLog = string.Format("Z3SDK:CancelJob - actionID {0} not found", actionID);
                        Logger.WriteToLog(sLog, Logger.LogLevel.Debug);
                    }
                }
                catch (Exception excp)
                {
                    string sErr = string.Format("Z3SDK:CancelJob - Exception ipAddress{0}, Error:{1}",
                        _prnAlias, excp.ToString());
                    Logger.WriteToLog(sErr, Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Connects to the address stored for this job and flushes the printer's buffers. The
            /// card is ejected only if the job has started. The result is true when the eject
            /// succeeds, or when no eject was needed because iRetVal stays 0. The flush result does
            /// not affect it. A failed connect returns false without flushing. After a successful
            /// connect, the method disconnects before returning.
            /// </summary>
            private bool cancelJob(int actionID)
            {
                bool retval = false;
                Int32 iRetVal = 0;

                if (Connect(MELVARIO.jobStatusStack[actionID].ipAddress, 15.0f))
                {
                    flushBuffers();

                    if (MELVARIO.jobStatusStack[actionID].jobStarted)
                    {
                        iRetVal = ejectCard();
                    }

                    if (iRetVal == (int)ErrorMessage.ZBRERR_SUCCESS)
                    {
                        retval = true;
                    }
                    else
                    {
                        retval = false;
                        string sLog = string.Format("Z3SDK:cancelJob - sendCommand failed for ipAddr:{0}, Error:{1}", _prnAlias, iRetVal);
                        Logger.WriteToLog(sLog, Logger.LogLevel.Debug);
                    }
                    Disconnect();
                }
                else
                {
                    retval = false;
                    string sLog = string.Format("Z3SDK:cancelJob - connect failed for ipAddr:{0}", _prnAlias);
                    Logger.WriteToLog(sLog, Logger.LogLevel.Debug);
                }

                return retval;
            }

            public void Reset()
            {
                // Resets the printer this object was created for, by passing its own alias to the
                // overload below.
                Reset(_prnAlias);
            }
            /// <summary>
            /// Connects, sends "R", and on success blocks for 20 seconds before calling resetSilex
            /// with the same address, then disconnects. Connect and command failures are only
            /// logged at Debug level, so callers get no error from this method.
            /// </summary>
            public void Reset(string ipAddress)
            {
                int iRetVal = 0;
                string sRetData = string.Empty;

                if (Connect(ipAddress, 15.0f))
                {
                    sendCommand("R", out sRetData, out iRetVal);

                    if (iRetVal == (int)ErrorMessage.ZBRERR_SUCCESS)
                    {
                        // Give a chance for the printer to reset...
                        Thread.Sleep(20 * 1000);    // sleep 20 seconds

                        resetSilex(ipAddress);
                    }
                    else
                    {
                        string sLog = string.Format("Z3SDK:Reset - sendCommand failed for ipAddr:{0}, Error:{1}", ipAddress, iRetVal);
                        Logger.WriteToLog(sLog, Logger.LogLevel.Debug);
                    }
                    Disconnect();
                }
                else
                {
                    string sLog = string.Format("Z3SDK:Reset - connect failed for ipAddr {0}.", ipAddress);
                    Logger.WriteToLog(sLog, Logger.LogLevel.Debug);
                }
            }
        }
    }
}
