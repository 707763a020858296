/*
 * Runs one card-printing job against a printer reached by IP address. It waits on a per-printer
 * named mutex and opens a socket, then checks printer status and rasterizes the front and back
 * images through the zbrRaster native library. For each copy it sends init commands and encodeMag,
 * then prints the card or only ejects it. Rasterizing turns BMP byte arrays into per-panel buffers
 * (Y, M, C, K, overlay) held in one ImageData per side; every native rasterize call runs while the
 * system-wide mutex Global\ZXP-ImageRaster is held, and native buffers are freed in finally blocks
 * once copied to managed arrays. Progress, errors and cancellation go through the shared JobStatus
 * entry for actionID, and the static Command reuses the class's command channel on a socket the
 * caller already holds.
 */
using System;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using System.Linq;
using System.Net.Sockets;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using GallaVo.ObroRio;

namespace EVVIFEN
{
    internal partial class MELVARIO
    {
        public partial class Z3SDK : IZBRSDK, IDisposable
        {
            private partial class SendZXP3PrintJob
            {
                #region job
                /// <summary>
                /// Address used for the printer mutex name, for the socket and in every log line.
                /// </summary>
                private readonly string ipAddr;
                /// <summary>
                /// Key into jobStatusStack for this job's JobStatus entry; Command passes 0 and
                /// never reads it.
                /// </summary>
                private readonly int actionID;
                /// <summary>
                /// Per-side job entries; rasterizing reads intensities from jobData[0] only, while
                /// getPanelType scans every entry for the side being rasterized.
                /// </summary>
                private readonly JOBDATA[] jobData;
                /// <summary>
                /// Requested copies; SendJob still runs one card when this is zero or negative.
                /// </summary>
                private readonly int copies;
                /// <summary>
                /// Track strings kept on the instance for the track-encoding step; Command passes
                /// null for all three.
                /// </summary>
                private readonly string trk1Data, trk2Data, trk3Data;
                /// <summary>
                /// Connection to the printer; SendJob opens and closes it, while Command borrows
                /// the caller's socket and leaves it open.
                /// </summary>
                private Socket sock;
                /// <summary>
                /// Per-printer mutex, used after openMutex succeeds and waited on before
                /// connecting, so jobs sharing the mutex name run one after another; SendJob's
                /// finally releases and closes it.
                /// </summary>
                private Mutex _mutex;
                /// <summary>
                /// Handle to the Global\ZXP-ImageRaster mutex while a rasterize helper owns it;
                /// each helper sets it back to null after releasing, so a non-null value in
                /// rasterizeImage's finally means a helper threw while still owning it.
                /// </summary>
                private Mutex _rasterMutex;

                /// <summary>
                /// How long a job waits for the printer while a connection or another job holds it.
                /// </summary>
                private const int printerWaitTime = 60000;

                /// <summary>
                /// Only stores the arguments; no connection or mutex is touched until SendJob runs.
                /// </summary>
                public SendZXP3PrintJob(string ipAddr, int actionID, JOBDATA[] jobData, int copies, string track1, string track2, string track3)
                {
                    this.ipAddr = ipAddr;
                    this.actionID = actionID;
                    this.jobData = jobData;
                    this.copies = copies;
                    trk1Data = track1;
                    trk2Data = track2;
                    trk3Data = track3;
                }

                /// <summary>
                /// The command channel on a connection that is already open, for Z3SDK's own calls.
                /// </summary>
                internal static void Command(Socket sock, string ipAddr, string command, out string respData, out int err)
                {
                    // A throwaway instance with no job data, made only so the instance method
                    // sendCommand can run; actionID 0 and the null arrays are never read on this
                    // path.
                    SendZXP3PrintJob channel = new SendZXP3PrintJob(ipAddr, 0, null, 0, null, null, null);
                    // sendCommand talks over this field, so the caller's socket is placed here;
                    // nothing in Command closes it.
                    channel.sock = sock;
                    channel.sendCommand(command, out respData, true, out err);
                }

                /// <summary>
                /// Runs on the thread pool. It waits for the printer, rasterizes the sides, then for
                /// each copy feeds the card, encodes the tracks and prints (or only ejects a card
                /// that has no image). The job's entry ends readable: jobComplete, or errorCode
                /// with status done_error, or cancelled; cancelEvent is set either way.
                /// </summary>
                public void SendJob(object state)
                {
                    // Entry shared with other threads: this method writes status, errorCode and
                    // the completion flags, and reads jobCancelled, which can change while it
                    // runs.
                    JobStatus js = jobStatusStack[actionID];
                    // Set only when WaitOne succeeds, so finally releases only a mutex this thread
                    // owns.
                    bool hasMutex = false;
                    // Milliseconds openMutex has already spent; the following WaitOne gets only
                    // what is left of printerWaitTime.
                    int timeWaited = 0;

                    try
                    {
                        js.status = "in_progress";
                        // One budget covers both steps: if openMutex spends 15000 ms, WaitOne gets
                        // 45000 ms. Short-circuit evaluation leaves hasMutex false when openMutex
                        // fails, and either failure reports transferFailed.
                        if (!openMutex(printerMutexName(ipAddr), printerWaitTime, ref timeWaited) ||
                            !(hasMutex = _mutex.WaitOne(printerWaitTime - timeWaited)))
                        {
                            js.errorCode = transferFailed;
                            throw new Exception("Printer not available");
                        }

                        // A job cancelled while it waited for the printer skips the connect; 15.0f
                        // is passed straight to openSocket.
                        sock = js.jobCancelled ? null : openSocket(ipAddr, 15.0f);
                        if (sock == null)
                        {
                            // A cancelled job keeps errorCode 0, and because jobCancelled is set
                            // the catch block also leaves its status alone.
                            js.errorCode = js.jobCancelled ? 0 : transferFailed;
                            throw new Exception("Connect failed");
                        }

                        // A job whose entries are all magOnly needs no LUTs, ribbon or
                        // rasterizing, and its cards are only ejected; an empty jobData array also
                        // counts as no image.
                        bool hasImage = jobData.Any(jd => !jd.magOnly);
                        // LUT failure reports UInt16.MaxValue (65535), the same generic code the
                        // catch block and rasterizeImage use.
                        if (hasImage && !loadRasterLuts())
                        {
                            js.errorCode = UInt16.MaxValue;
                            throw new Exception("Raster LUTs not loaded");
                        }

                        // A non-zero printer status stops the job before rasterizing, since the
                        // following setup only runs while errorCode is 0.
                        checkStatus(out js.errorCode);

                        string ribbonType = string.Empty;
                        bool dualSided = false, multiFlip = false;
                        // Both start empty; a side that is not rasterized keeps null buffers,
                        // which is what frontData and printCard then see.
                        ImageData imgFront = new ImageData(), imgBack = new ImageData();
                        // Ribbon, duplex and rasterizing are only done for jobs with an image and
                        // a clean printer status.
                        if (js.errorCode == 0 && hasImage)
                        {
                            // The ribbon string decides the KDO path and the panel types inside
                            // rasterizeImage, so it is read before either side is rasterized.
                            getRibbonType(out ribbonType);
                            dualSided = isJobDualSided();

                            // -1 is a side without image data, which prints nothing.
                            int err = js.errorCode == 0 ? rasterizeImage((int)eSIDE.FRONT, ribbonType, out imgFront) : 0;
                            // The back is rasterized only when the front returned 0 or -1; a
                            // positive front error skips it. If the front has no data (-1) and the
                            // back succeeds, err ends at 0, and if both return -1 the job goes on
                            // with empty images.
                            if (err <= 0 && dualSided && js.errorCode == 0)
                            {
                                err = rasterizeImage((int)eSIDE.BACK, ribbonType, out imgBack);
                            }
                            if (err > 0)
                            {
                                js.errorCode = err;
                            }
                            // Reads the rasterized buffers of both sides, so it must run after
                            // them.
                            multiFlip = dualSided && isMultiFlipRequired(ribbonType, imgFront, imgBack);
                        }
                        // Catches both a printer status error and a rasterize error before any
                        // card is fed.
                        if (js.errorCode != 0)
                        {
                            throw new Exception("Job setup failed");
                        }

                        // True when the front has any Y, K or overlay buffer; the M and C buffers
                        // are not checked here.
                        bool frontData = imgFront.yData != null || imgFront.kData != null || imgFront.oData != null;
                        // Set only after every setup step passed, just before the first card.
                        js.jobStarted = true;
                        // Cancellation is checked before each card, so a cancel lets the current
                        // card finish and stops the rest; copies of 0 or less still give one card.
                        for (int copy = 0; copy < Math.Max(copies, 1) && !js.jobCancelled; copy++)
                        {
                            // A new card: the previous one's ejecting status no longer holds.
                            js.status = "in_progress";
                            // Each card gets its own init commands with the front, duplex and flip
                            // flags found during setup; the errorCode from this call decides
                            // whether track encoding runs.
                            sendJobInitCommands(frontData, dualSided, multiFlip, out js.errorCode);
                            if (js.errorCode == 0)
                            {
                                // Runs for every copy, before the card is printed or ejected; a
                                // non-zero code from either step ends the job through the catch
                                // block.
                                encodeMag(out js.errorCode);
                            }
                            if (js.errorCode != 0)
                            {
                                throw new Exception("Card setup failed");
                            }

                            // Image jobs hand each card to printCard with the values from setup;
                            // magOnly jobs eject the card after its track step.
                            if (hasImage)
                            {
                                printCard(ribbonType, dualSided, multiFlip, imgFront, imgBack);
                            }
                            else
                            {
                                ejectCard();
                            }
                        }

                        // Complete only when no cancel was seen and errorCode is still 0 after the
                        // last card.
                        js.jobComplete = !js.jobCancelled && js.errorCode == 0;
                    }
                    catch (Exception ex)
                    {
                        // Every failure path, including the deliberate throws above, ends here
                        // with the exception logged.
                        Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:SendJob - actionID:{0}, ipAddress:{1}, Error:{2}", actionID, ipAddr, ex.ToString()), Logger.LogLevel.Error);
                        // A cancelled job keeps whatever status and errorCode it had, so a cancel
                        // is not reported as an error.
                        if (!js.jobCancelled)
                        {
                            // Guarantees that done_error always comes with a non-zero errorCode,
                            // even when the exception came from a step that set none.
                            if (js.errorCode == 0)
                            {
                                js.errorCode = UInt16.MaxValue;
                            }
                            js.status = "done_error";
                        }
                    }
                    finally
                    {
                        // Runs after success, error and cancel alike; the socket is closed before
                        // the printer mutex is released, so the next waiting job gets the mutex
                        // only after this connection is gone.
                        if (sock != null)
                        {
                            sock.Close();
                            sock = null;
                        }
                        // Only a mutex this thread acquired is released; ReleaseMutex on a mutex
                        // the thread does not own throws ApplicationException.
                        if (hasMutex)
                        {
                            _mutex.ReleaseMutex();
                        }
                        // The handle is closed even when the wait failed or timed out.
                        if (_mutex != null)
                        {
                            _mutex.Close();
                            _mutex = null;
                        }
                        // Set after the connection and mutex are freed, so a thread woken by
                        // cancelEvent sees this entry's final values.
                        js.readStatus = true;
                        js.cancelEvent.Set();
                    }
                }

                /// <summary>
                /// Swaps the red and blue bytes of every pixel, so the BMP written from bmp holds
                /// its pixels in R, G, B order, the order the rasterizer reads.
                /// </summary>
                private void convertToRGB(System.Drawing.Bitmap bmp)
                {
                    // LockBits with Format24bppRgb gives three bytes per pixel, which GDI+ stores
                    // in memory as B, G, R.
                    var rect = new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height);
                    BitmapData bd = bmp.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
                    try
                    {
                        // Copies the whole locked area, row padding included, so one managed array
                        // covers every row.
                        byte[] px = new byte[bd.Stride * bd.Height];
                        Marshal.Copy(bd.Scan0, px, 0, px.Length);
                        for (int row = 0; row < bd.Height; row++)
                        {
                            // Each row starts at row * Stride and only its Width * 3 pixel bytes
                            // are touched, so padding is left alone: width 3 gives Stride 12, and
                            // bytes 9 to 11 of each row are skipped.
                            for (int i = row * bd.Stride, end = i + bd.Width * 3; i < end; i += 3)
                            {
                                // Swaps byte 0 and byte 2 of the pixel: a pixel stored as 10, 20,
                                // 30 becomes 30, 20, 10.
                                byte b = px[i];
                                px[i] = px[i + 2];
                                px[i + 2] = b;
                            }
                        }
                        // Writes the swapped bytes back before UnlockBits, which the finally
                        // always runs.
                        Marshal.Copy(px, 0, bd.Scan0, px.Length);
                    }
                    finally
                    {
                        bmp.UnlockBits(bd);
                    }
                }
                #endregion

                #region private functions
                /// <summary>
                /// Returns 0 when the side rasterized, -1 when it has no image data, 65535 when any
                /// step threw, or the command error from getYOffset; SendJob goes on for 0 and -1
                /// and stops on a positive value. Results land in imgData, which starts empty, so a
                /// panel that failed or was skipped stays null.
                /// </summary>
                private int rasterizeImage(int side, string ribbonType, out ImageData imgData)
                {
                    int err = 0;
                    imgData = new ImageData();
                    
                    try
                    {
                        var imgParams = new zbrRaster.IMAGEPARAMS();

                        // The printer's Y offset for this side goes into the IMAGEPARAMS passed to
                        // every rasterize call; a command error skips the whole side and that
                        // error is returned.
                        getYOffset(side, out imgParams.yOffset, out err);

                        if (err == 0)
                        {
                            #region initialize raster
                            // Resets the native scale and bias settings before the
                            // setRasterUserScaleBias calls below set this side's values.
                            zbrRaster.ZBRResetAllUserScalesBiases();
                            #endregion
                            #region send printing data to raster to convert to print data
                            byte[] colorData = null, monoData = null, ovData = null;
                            bool applyOv = false;

                            // A false return, which means fetching threw, is logged and handled
                            // like a side with no data.
                            if(getImageData(side, out colorData, out monoData, out ovData, out applyOv))
                            {
                                // A side counts as empty only when no colour, mono or overlay data
                                // arrived and no overlay was requested.
                                if (colorData == null && monoData == null && ovData == null && !applyOv)
                                {
                                    Logger.WriteToLog(string.Format(
                                    "Z3SDK:SendZXP3PrintJob:rasterizeImage - ipAddress:{0}, No image data for side {1}",
                                    ipAddr, side + 1), Logger.LogLevel.Debug);

                                    err = -1;
                                }
                                else
                                {
                                    // On a ribbon string containing KDO, matched
                                    // case-insensitively anywhere in it, colour data is moved into
                                    // monoData and colorData is cleared, so it goes down the mono
                                    // path instead of the YMC path.
                                    if (colorData != null && Regex.IsMatch(ribbonType, "KDO", RegexOptions.IgnoreCase))
                                    {
                                        Logger.WriteToLog("Z3SDK:SendZXP3PrintJob:rasterizeImage - Received color data for KDO print", Logger.LogLevel.Debug);
                                        monoData = new byte[colorData.Length];
                                        Array.Copy(colorData, monoData, colorData.Length);
                                        colorData = null;
                                    }

                                    byte[] tmpArr = null;
                                    // The colour pass also runs for a side that has only an
                                    // overlay, since ZBRRasterize2 produces the overlay panel.
                                    if (colorData != null || applyOv)
                                    {
                                        // The Y, M and C biases come from jobData[0] for every
                                        // side; scale is 0, so only the bias changes.
                                        if (colorData != null)
                                        {
                                            // YMC
                                            setRasterUserScaleBias(0, 0, jobData[0].yIntensity);    // Y
                                            setRasterUserScaleBias(1, 0, jobData[0].mIntensity);    // M
                                            setRasterUserScaleBias(2, 0, jobData[0].cIntensity);    // C
                                        }

                                        if (colorData != null)
                                            rasterizeYData(side, colorData, ref tmpArr, ref imgData, ref imgParams);

                                        // Must run before rasterizeMCOData, which passes
                                        // imgData.oData into ZBRRasterize2; rasterizeYData must
                                        // also run first, because it fills tmpArr with the pixel
                                        // bytes that call reads.
                                        makeOvData(ovData, applyOv, ref imgData);

                                        if (colorData != null || applyOv)
                                            rasterizeMCOData(side, colorData, tmpArr, applyOv, ref imgData, ref imgParams);
                                    }

                                    // err is always 0 here, since every earlier failure either
                                    // returned -1 or threw; monoData holds either a mono image or
                                    // colour data moved over for a KDO ribbon.
                                    if (err == 0 && monoData != null)
                                    {
                                        bool isGray = false;
                                        // monoData is read as a BMP file: offset 28 is bits per
                                        // pixel, 18 and 22 are width and height, and offset 10 is
                                        // the 32-bit pixel-data offset. An 8bpp image is
                                        // treated as gray dye and is dithered. Any other depth is
                                        // handled as 1bpp.
                                        if (monoData[28] == 8) // 8bpp
                                        {
                                            isGray = true;
                                            Logger.WriteToLog("Z3SDK:SendZXP3PrintJob:rasterizeImage - isGrayDye = true", Logger.LogLevel.Debug);
                                        }

                                        #region convert monoData to 1bpp with dimensions
                                        // Width and height are used only by the 8bpp dither path
                                        // below.
                                        int w = BitConverter.ToInt32(monoData, 18);
                                        int h = BitConverter.ToInt32(monoData, 22);

                                        Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:rasterizeImage - width:{0}, height:{1}", w, h), Logger.LogLevel.Error);
                                        // The full 32-bit value at offset 10 is used, so this
                                        // strips headers of any length. The resulting
                                        // tmpArr holds the pixel rows only.
                                        tmpArr = new byte[monoData.Length - BitConverter.ToInt32(monoData, 10)];
                                        Array.Copy(monoData, BitConverter.ToInt32(monoData, 10), tmpArr, 0, tmpArr.Length);

                                        int size = 0;
                                        IntPtr kData = IntPtr.Zero, p24Bpp = IntPtr.Zero;

                                        // Non-KDO ribbons turn mono data into one byte per pixel
                                        // here; KDO ribbons keep the pixel bytes, widened first
                                        // when they are 1bpp, for ZBRRasterizeKd.
                                        if (!Regex.IsMatch(ribbonType, "KDO", RegexOptions.IgnoreCase))
                                        {
                                            #region Monochrome Options
                                            try
                                            {
                                                if (!isGray)
                                                {
                                                    // Each packed 1bpp byte expands to up to eight
                                                    // output bytes, so the buffer is eight times the
                                                    // input: 128 packed bytes need 1024.
                                                    kData = Marshal.AllocHGlobal(tmpArr.Length * 8);
                                                    // On failure imgData.kData keeps its earlier value
                                                    // and only the log records it.
                                                    if (!convert1BppTo1Byte(tmpArr, ref kData, out size))
                                                    {
                                                        Logger.WriteToLog("Z3SDK:SendZXP3PrintJob:rasterizeImage - convert1BppTo1Byte failed", Logger.LogLevel.Error);
                                                    }
                                                    else
                                                    {
                                                        // Reads the positions from the native buffer before
                                                        // it is copied and freed in finally.
                                                        getMonoStartEndPositions(kData, ref imgData);

                                                        Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:rasterizeImage - size:{0}", size), Logger.LogLevel.Debug);
                                                        imgData.kData = new byte[size];
                                                        Marshal.Copy(kData, imgData.kData, 0, size);
                                                    }
                                                }
                                                else
                                                {
                                                    // Dithering
                                                    try
                                                    {
                                                        // Each gray byte is repeated into three bytes
                                                        // because ZBRHalfToneMono is given a 24-bit buffer.
                                                        byte[] srcBuf = convert8bppTo24bpp(tmpArr, w, h);
                                                        int nDitherBits = 0;
                                                        // Stride of a 1bpp row, rounded down to a multiple
                                                        // of four bytes: w = 1024 gives 1055 / 8 = 131, and
                                                        // 131 & ~3 = 128; w = 100 gives 16. The buffer holds
                                                        // that many bytes for each of |h| rows.
                                                        long dwStride = (long)(((w + 31) / 8) & 0xFFFFFFFC);
                                                        p24Bpp = Marshal.AllocHGlobal((int)(dwStride * Math.Abs(h)));
                                                        // nDitherBits is used as the number of bytes to copy
                                                        // out of p24Bpp; the dithered 1bpp result then goes
                                                        // through the same expansion to one byte per pixel
                                                        // as a plain mono image.
                                                        zbrRaster.ZBRHalfToneMono(srcBuf, h, w, out nDitherBits, ref p24Bpp);

                                                        Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:rasterizeImage - ditherbits:{0}", nDitherBits), Logger.LogLevel.Debug);
                                                        
                                                        byte[] tmpBuf = new byte[nDitherBits];
                                                        Marshal.Copy(p24Bpp, tmpBuf, 0, tmpBuf.Length);

                                                        // Allocated inside the dither path; the finally
                                                        // below frees it together with p24Bpp.
                                                        kData = Marshal.AllocHGlobal(tmpBuf.Length * 8);
                                                        convert1BppTo1Byte(tmpBuf, ref kData, out size);
                                                        Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:rasterizeImage - kdye size:{0}", size), Logger.LogLevel.Debug);

                                                        getMonoStartEndPositions(kData, ref imgData);

                                                        imgData.kData = new byte[size];
                                                        Marshal.Copy(kData, imgData.kData, 0, size);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                                                        throw;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                                                throw;
                                            }
                                            finally
                                            {
                                                // Both native buffers are freed on success and
                                                // failure alike; imgData.kData already holds a
                                                // managed copy.
                                                if (p24Bpp != IntPtr.Zero)
                                                {
                                                    Marshal.FreeHGlobal(p24Bpp);
                                                    p24Bpp = IntPtr.Zero;
                                                }

                                                if (kData != IntPtr.Zero)
                                                {
                                                    Marshal.FreeHGlobal(kData);
                                                    kData = IntPtr.Zero;
                                                }
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            #region KDO mono
                                            // On a KDO ribbon, the pixel bytes after the header
                                            // are passed on. rasterizeMonoData converts them later
                                            // with ZBRRasterizeKd. A 1bpp image is first expanded
                                            // to one byte per pixel, which is then read as gray,
                                            // as an 8bpp image is.
                                            if (monoData[28] == 1)
                                            {
                                                // Same eight-to-one expansion; the expanded bytes
                                                // replace tmpArr and the native buffer is freed
                                                // right after the copy.
                                                kData = Marshal.AllocHGlobal(tmpArr.Length * 8);
                                                convert1BppTo1Byte(tmpArr, ref kData, out size);
                                                tmpArr = new byte[size];
                                                Marshal.Copy(kData, tmpArr, 0, size);
                                                Marshal.FreeHGlobal(kData);
                                                // From here the widened image is treated as gray, so
                                                // rasterizeMonoData passes isMono true to
                                                // ZBRRasterizeKd.
                                                isGray = true;
                                            }
                                            // imgData.kData gets its own copy of the pixel bytes,
                                            // which rasterizeMonoData reads and then replaces with
                                            // the rasterized panel.
                                            imgData.kData = new byte[tmpArr.Length];
                                            Array.Copy(tmpArr, imgData.kData, tmpArr.Length);
                                            #endregion
                                        }
                                        #endregion
                                        // Defaults only; getPanelType overwrites all three.
                                        zbrRaster.PanelTypes panelType = zbrRaster.PanelTypes.eKDiffM;
                                        bool useAdjPrevMethod = false;
                                        bool isKdO = false;

                                        getPanelType(side, ribbonType, out panelType, out useAdjPrevMethod, out isKdO);

                                        double bias = 0;
                                        // The printer's mono value is added to
                                        // jobData[0].kIntensity as the K bias in
                                        // rasterizeMonoData; a reply that fails to parse throws,
                                        // and rasterizeImage then returns 65535.
                                        getMonoValueFromDevice(out bias);

                                        // imgData is passed by ref, so its kData is replaced by
                                        // the rasterized K panel or set to null when rasterizing
                                        // fails.
                                        rasterizeMonoData(side, (int)panelType, bias, ref imgData, imgParams, isKdO, useAdjPrevMethod, isGray);
                                    }
                                }
                            }
                            else
                            {
                                Logger.WriteToLog(string.Format(
                                    "Z3SDK:SendZXP3PrintJob:rasterizeImage - ipAddress:{0}, No image data for side {1}",
                                    ipAddr, side + 1), Logger.LogLevel.Debug);

                                err = -1;
                            }
                            #endregion
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the steps above, including parse errors in printer
                        // replies, becomes 65535, which SendJob treats as a setup error.
                        err = 65535;

                        var strErr = string.Format(
                            "Z3SDK:SendZXP3PrintJob:rasterizeImage - Exception ipAddress:{0}, Error:{1}",
                            ipAddr, ex.ToString());
                        Logger.WriteToLog(strErr, Logger.LogLevel.Error);
                    }
                    finally
                    {
                        // Helpers null _rasterMutex after releasing it, so this releases and
                        // closes the named mutex only when a helper threw while owning it.
                        if (_rasterMutex != null)
                        {
                            _rasterMutex.ReleaseMutex();

                            _rasterMutex.Close();
                            _rasterMutex = null;
                        }
                    }

                    return err;
                }
                /// <summary>
                /// Expands each gray byte to three equal bytes: gray 10, 200 becomes
                /// 10,10,10,200,200,200. The source index is row * width + column, so tmpArr is
                /// read as exactly width bytes per row.
                /// </summary>
                private byte[] convert8bppTo24bpp(byte[] tmpArr, int width, int height)
                {
                    byte[] srcBuf = new byte[width * height * 3];   // G*3: total length to return

                    int pixel = 0;
                    for (int i = 0; i < height; i++)
                    {
                        for (int j = 0; j < width; j++)
                        {
                            pixel = i * width + j;
                            srcBuf[pixel * 3] = tmpArr[pixel];
                            srcBuf[pixel * 3 + 1] = tmpArr[pixel];
                            srcBuf[pixel * 3 + 2] = tmpArr[pixel];
                        }
                    }
                    return srcBuf;
                }
                /// <summary>
                /// Scales an intensity for the native library: bias is divided by 1000 and scale
                /// becomes 1 + scale / 1000. For a panel that matches one of the listed
                /// zbrRaster.Panel values, a non-zero bias or scale is doubled: bias 50 gives 0.05,
                /// then 0.1; scale 100 gives 1.1, then 1.2. A scale of 0 stays at 1.0 either way.
                /// </summary>
                private void setRasterUserScaleBias(int panel, double scale, double bias)
                {
                    try
                    {
                        double newBias = bias / 1000.0;
                        double newScale = (scale * 0.001) + 1;
                        // The panel argument is compared as an int against zbrRaster.Panel values,
                        // whether the caller passed a plain index or a PanelTypes value.
                        if (panel == (int)zbrRaster.Panel.Y || panel == (int)zbrRaster.Panel.C || panel == (int)zbrRaster.Panel.M
                                || panel == (int)zbrRaster.Panel.K || panel == (int)zbrRaster.Panel.O
                                || panel == (int)zbrRaster.Panel.OC || panel == (int)zbrRaster.Panel.OM
                                || panel == (int)zbrRaster.Panel.OY || panel == (int)zbrRaster.Panel.D)
                        {
                            if (bias != 0)
                            {
                                newBias *= 2.0;
                            }
                            if (scale != 0)
                            {
                                newScale = 1.0 + (newScale - 1.0) * 2.0;
                            }
                        }
                        // Exceptions from the native call are logged and rethrown to
                        // rasterizeImage, which returns 65535.
                        zbrRaster.ZBRSetUserScaleBias(panel, newScale, newBias);
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                        throw;
                    }
                }
                /// <summary>
                /// Returns true only when the native call returns 1 and reports a positive size.
                /// kData must already point at a buffer large enough for the output, which callers
                /// size at eight bytes per input byte.
                /// </summary>
                private bool convert1BppTo1Byte(byte[] tmpArr, ref IntPtr kData, out int size)
                {
                    bool res = false;
                    size = 0;

                    int err = zbrRaster.ZBRConvert1BPPTo1Byte(tmpArr, tmpArr.Length, ref kData, out size, 1);
                    if (err == 1 && size > 0)
                    {
                        res = true;
                    }

                    return res;
                }
                /// <summary>
                /// Passes a fixed 1024 by 640 layout for the K buffer, whatever size the source
                /// image had, and stores the two positions on imgData.
                /// </summary>
                private void getMonoStartEndPositions(IntPtr kData, ref ImageData imgData)
                {
                    int kdxSize = 1024;
                    int kdySize = 640;

                    int monoStart = 0, monoEnd = 0;

                    getMonochromeDataStartEndPosition(kData, kdxSize, kdySize, out monoStart, out monoEnd, true);

                    imgData.monoStartPos = monoStart;
                    imgData.monoEndPos = monoEnd;
                    Logger.WriteToLog(string.Format(
                        "Z3SDK:SendZXP3PrintJob:getMonoStartEndPositions - getMonochromeDataStartEndPosition ipAddress:{2}, monoStart:{0}, monoEnd:{1}",
                        imgData.monoStartPos, imgData.monoEndPos, ipAddr),
                        Logger.LogLevel.Debug);
                }
                /// <summary>
                /// First colour pass: strips the BMP header, rasterizes the pixel bytes with
                /// ZBRRasterize1 and keeps the resulting Y panel. tmpArr is handed back by ref
                /// because rasterizeMCOData needs the same header-less pixels.
                /// </summary>
                private void rasterizeYData(int side, byte[] colorData, ref byte[] tmpArr, ref ImageData imgData, ref zbrRaster.IMAGEPARAMS imgParams)
                {
                    IntPtr pTmpKBuff = IntPtr.Zero, pNullData = IntPtr.Zero;
                    int kSize = 0, nullSize = 0;
                    try
                    {
                        bool tacAtOn = true;
                        var mutexName = "Global\\ZXP-ImageRaster";

                        // The header length is read from the single byte at offset 10, so it can
                        // express an offset of at most 255.
                        tmpArr = new byte[colorData.Length - colorData[10]];
                        Array.Copy(colorData, colorData[10], tmpArr, 0, tmpArr.Length);
                        // A mutex name with the Global\ prefix is shared by every process on the
                        // machine, so only one rasterize helper anywhere holds it at a time;
                        // WaitOne has no timeout and blocks until the holder releases it.
                        _rasterMutex = new Mutex(false, mutexName);
                        var _logMsg = string.Format(
                            "Z3SDK:SendZXP3PrintJob:rasterizeYData - obtaining mutex {0}",
                            mutexName);
                        Logger.WriteToLog(_logMsg, Logger.LogLevel.Debug);
                        _rasterMutex.WaitOne();
                        _logMsg = string.Format(
                            "Z3SDK:SendZXP3PrintJob:rasterizeYData - got mutex {0} ownership",
                            mutexName);
                        Logger.WriteToLog(_logMsg, Logger.LogLevel.Debug);
                        // Fixed-size output buffer for the Y panel; kSize reports how much of it
                        // the library filled.
                        pTmpKBuff = Marshal.AllocHGlobal(786432);

                        // tacAtOn goes in by ref as true; its value after the call is not read
                        // here.
                        int result_code = zbrRaster.ZBRRasterize1(
                            tmpArr, 
                            ref imgParams, 
                            ref pTmpKBuff, 
                            out kSize, 
                            ref pNullData, 
                            out nullSize, 
                            true, 
                            ref tacAtOn,
                            false, 0, 0, 0);

                        // Released before the result is copied, so other rasterizing threads wait
                        // only for the native call; the field is nulled so rasterizeImage's
                        // finally does not release it again.
                        _rasterMutex.ReleaseMutex();
                        _rasterMutex.Close();
                        _rasterMutex = null;

                        Logger.WriteToLog(
                            "Z3SDK:SendZXP3PrintJob:rasterizeYData - released mutex",
                            Logger.LogLevel.Debug);
                        // Yields the rest of this time slice, so a thread waiting on the mutex can
                        // run.
                        Thread.Sleep(0);

                        // On any other result imgData.yData stays null.
                        if (result_code == 1 && kSize > 0)
                        {
                            imgData.yData = new byte[kSize];
                            Marshal.Copy(pTmpKBuff, imgData.yData, 0, kSize);
                            Logger.WriteToLog(string.Format(
                                "Z3SDK:SendZXP3PrintJob:rasterizeYData - side:{0}, imgData.yData.Length:{1}",
                                side, imgData.yData.Length), Logger.LogLevel.Debug);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                        throw;
                    }
                    finally
                    {
                        // Freed on both outcomes; the managed yData copy does not depend on these
                        // buffers.
                        if (pNullData != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(pNullData);
                            pNullData = IntPtr.Zero;
                        }

                        if (pTmpKBuff != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(pTmpKBuff);
                            pTmpKBuff = IntPtr.Zero;
                        }
                    }
                }
                /// <summary>
                /// Second colour pass: ZBRRasterize2 takes the header-less pixels from
                /// rasterizeYData and the overlay bytes from makeOvData, and fills M, C and overlay
                /// buffers. Which outputs are kept depends on whether colour data arrived and
                /// whether an overlay was requested.
                /// </summary>
                private void rasterizeMCOData(int side, byte[] colorData, byte[] tmpArr, bool applyOv, ref ImageData imgData, ref zbrRaster.IMAGEPARAMS imgParams)
                {
                    IntPtr pMData = IntPtr.Zero, pCData = IntPtr.Zero, pOData = IntPtr.Zero;
                    int mSize = 0, cSize = 0, oSize = 0;

                    try
                    {
                        var mutexName = "Global\\ZXP-ImageRaster";

                        _rasterMutex = new Mutex(false, mutexName);
                        var _logMsg = string.Format("Z3SDK:SendZXP3PrintJob:rasterizeMCOData - obtaining mutex {0}", mutexName);
                        Logger.WriteToLog(_logMsg, Logger.LogLevel.Debug);
                        _rasterMutex.WaitOne();
                        _logMsg = string.Format("Z3SDK:SendZXP3PrintJob:rasterizeMCOData - got mutex {0} ownership", mutexName);
                        Logger.WriteToLog(_logMsg, Logger.LogLevel.Debug);
                        // Three fixed-size buffers, one per output panel, all freed in finally.
                        pMData = Marshal.AllocHGlobal(786432);
                        pCData = Marshal.AllocHGlobal(786432);
                        pOData = Marshal.AllocHGlobal(786432);
                        int result_code = zbrRaster.ZBRRasterize2(tmpArr, imgData.oData, ref imgParams,
                            ref pMData, out mSize, ref pCData, out cSize, ref pOData, out oSize);
                        _logMsg = string.Format("Z3SDK:SendZXP3PrintJob:rasterizeMCOData - ZBRRasterize2 result:{0}, mDataSize:{1}, cDataSize:{2}, oDataSize:{3}", result_code, mSize, cSize, oSize);
                        Logger.WriteToLog(_logMsg, Logger.LogLevel.Debug);

                        // Same release-then-null as rasterizeYData, done before any result is
                        // copied.
                        _rasterMutex.ReleaseMutex();
                        _rasterMutex.Close();
                        _rasterMutex = null;
                        Logger.WriteToLog("Z3SDK:SendZXP3PrintJob:rasterizeMCOData - released mutex", Logger.LogLevel.Debug);
                        Thread.Sleep(0);

                        // A zero size leaves the matching array as it was, which for M and C is
                        // null on a fresh ImageData.
                        if (result_code == 1)
                        {
                            if (colorData != null)
                            {
                                if (mSize > 0)
                                {
                                    imgData.mData = new byte[mSize];
                                    Marshal.Copy(pMData, imgData.mData, 0, mSize);
                                    Logger.WriteToLog(string.Format(
                                        "Z3SDK:SendZXP3PrintJob:rasterizeMCOData - side:{0}, imgData.mData.Length:{1}",
                                        side, imgData.mData.Length), Logger.LogLevel.Debug);
                                }
                                if (cSize > 0)
                                {
                                    imgData.cData = new byte[cSize];
                                    Marshal.Copy(pCData, imgData.cData, 0, cSize);
                                    Logger.WriteToLog(string.Format(
                                        "Z3SDK:SendZXP3PrintJob:rasterizeMCOData - side:{0}, imgData.cData.Length:{1}",
                                        side, imgData.cData.Length), Logger.LogLevel.Debug);
                                }
                            }
                            else
                            {
                                // A side that only has an overlay keeps no M or C panel, whatever
                                // the library returned for them.
                                imgData.mData = null;
                                imgData.cData = null;
                            }

                            // Without applyOv the overlay field is left untouched; with it,
                            // imgData.oData is replaced by the rasterized overlay, or cleared when
                            // none came back.
                            if (applyOv)
                            {
                                if (oSize > 0)
                                {
                                    imgData.oData = new byte[oSize];
                                    Marshal.Copy(pOData, imgData.oData, 0, oSize);
                                    Logger.WriteToLog(string.Format(
                                        "Z3SDK:SendZXP3PrintJob:rasterizeMCOData - side:{0}, imgData.oData.Length:{1}",
                                        side, imgData.oData.Length), Logger.LogLevel.Debug);
                                }
                                else
                                {
                                    imgData.oData = null;
                                }
                            }
                        }
                        else
                        {
                            // A failed call clears all three panels, including any overlay bytes
                            // made by makeOvData.
                            Logger.WriteToLog(string.Format(
                                "Z3SDK:SendZXP3PrintJob:rasterizeMCOData - side:{0}, nulling arrays (m,c,o)",
                                side), Logger.LogLevel.Debug);

                            imgData.mData = null;
                            imgData.cData = null;
                            imgData.oData = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                        throw;
                    }
                    finally
                    {
                        if (pOData != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(pOData);
                            pOData = IntPtr.Zero;
                        }

                        if (pCData != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(pCData);
                            pCData = IntPtr.Zero;
                        }

                        if (pMData != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(pMData);
                            pMData = IntPtr.Zero;
                        }
                    }
                }
                /// <summary>
                /// Rasterizes the K panel from imgData.kData, with ZBRRasterizeKr for ordinary
                /// ribbons and ZBRRasterizeKd for KDO. The result replaces imgData.kData, or nulls
                /// it on failure.
                /// </summary>
                private void rasterizeMonoData(int side, int panelType, double bias, ref ImageData imgData, zbrRaster.IMAGEPARAMS imgParams, bool isKdO, bool useAdjPrevMethod, bool isGrayDye)
                {
                    var mutexName = "Global\\ZXP-ImageRaster";
                    bool tacAtOn = false;

                    // K bias is the job intensity plus the device value: kIntensity 20 with a
                    // device bias of -5 gives 15, then 0.015, doubled to 0.03 when panelType
                    // matches one of the listed panels.
                    setRasterUserScaleBias(panelType, 0, jobData[0].kIntensity + bias);

                    // Acquired before the try, so if a rasterize call throws, the mutex stays held
                    // with _rasterMutex set, and rasterizeImage's finally releases it.
                    _rasterMutex = new Mutex(false, mutexName);
                    var _logMsg = string.Format(
                        "Z3SDK:SendZXP3PrintJob:rasterizeMonoData - obtaining mutex {0}, side:{1}", 
                        mutexName, side);
                    Logger.WriteToLog(_logMsg, Logger.LogLevel.Debug);
                    _rasterMutex.WaitOne();
                    _logMsg = string.Format(
                        "Z3SDK:SendZXP3PrintJob:rasterizeMonoData - got mutex {0} ownership, side:{1}", 
                        mutexName, side);
                    Logger.WriteToLog(_logMsg, Logger.LogLevel.Debug);

                    int err = 0, kSize = 0;
                    IntPtr pKBuff = IntPtr.Zero;
                    try
                    {
                        // tacAtOn starts false and is passed by ref to ZBRRasterizeKr; below, the
                        // result is kept only if it is still false after the call.
                        if (!isKdO)
                        {
                            pKBuff = Marshal.AllocHGlobal(786432);
                            err = zbrRaster.ZBRRasterizeKr(imgData.kData, ref imgParams, ref pKBuff, out kSize, ref tacAtOn, true, panelType, false, 0, 0, 0, useAdjPrevMethod);
                        }
                        else
                        {
                            bool isMono = false;
                            // Colour pixels are averaged to gray in place before ZBRRasterizeKd;
                            // data that is already gray skips this and is flagged with isMono.
                            if(!isGrayDye)
                                convertToKdO(ref imgData);
                            else
                                isMono = true;

                            Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:rasterizeMonoData - isMono:{0}", isMono), Logger.LogLevel.Debug);
                            pKBuff = Marshal.AllocHGlobal(786432);
                            err = zbrRaster.ZBRRasterizeKd(imgData.kData, ref imgParams, ref pKBuff, out kSize, isMono);
                        }

                        _rasterMutex.ReleaseMutex();
                        _rasterMutex.Close();
                        _rasterMutex = null;
                        _logMsg = string.Format("Z3SDK:SendZXP3PrintJob:rasterizeMonoData - released mutex, side:{0}", side);
                        Logger.WriteToLog(_logMsg, Logger.LogLevel.Debug);
                        Thread.Sleep(0);

                        // ZBRRasterizeKd never receives tacAtOn, so on that path only err and
                        // kSize decide whether the result is kept.
                        if (err == 1 && kSize > 0 && !tacAtOn)
                        {
                            imgData.kData = new byte[kSize];
                            Marshal.Copy(pKBuff, imgData.kData, 0, kSize);
                            Logger.WriteToLog(string.Format(
                                "Z3SDK:SendZXP3PrintJob:rasterizeMonoData - side:{0}, imgData.kData.Length:{1}",
                                side, imgData.kData.Length), Logger.LogLevel.Debug);
                        }
                        else
                            imgData.kData = null;
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                        throw;
                    }
                    finally
                    {
                        if (pKBuff != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(pKBuff);
                            pKBuff = IntPtr.Zero;
                        }
                    }
                }
                /// <summary>
                /// Builds the overlay input for ZBRRasterize2. With applyOv but no overlay image, a
                /// uniform overlay of 655360 bytes of value 100 is made; with an image and applyOv,
                /// its 1bpp pixels are expanded to one byte each; without applyOv nothing changes.
                /// </summary>
                private void makeOvData(byte[] ovData, bool applyOv, ref ImageData imgData)
                {
                    IntPtr pOData = IntPtr.Zero;
                    try
                    {
                        if (ovData == null && applyOv == true)
                        {
                            #region build default overlay
                            Logger.WriteToLog("Z3SDK:SendZXP3PrintJob:rasterizeOData - static overlay", Logger.LogLevel.Debug);
                            imgData.oData = new byte[655360];

                            int newVal = 100;
                            for (int i = 0; i < imgData.oData.Length; i++)
                            {
                                imgData.oData[i] = (byte)newVal;
                            }
                            #endregion
                        }
                        else if (ovData != null)
                        {
                            #region build overlay from image
                            // only apply the image for overlay if applyOv is true
                            if (applyOv)
                            {
                                Logger.WriteToLog("Z3SDK:SendZXP3PrintJob:rasterizeOData - image based overlay", Logger.LogLevel.Debug);

                                // Same single-byte header offset as in rasterizeYData.
                                byte[] tmpArr = new byte[ovData.Length - ovData[10]];
                                Array.Copy(ovData, ovData[10], tmpArr, 0, tmpArr.Length);

                                int size = 0;
                                pOData = Marshal.AllocHGlobal(tmpArr.Length * 8);

                                var err = zbrRaster.ZBRConvert1BPPTo1Byte(tmpArr, tmpArr.Length, ref pOData, out size, 1);
                                Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:rasterizeOData - image based overlay, result:{0}, size:{1}", err, size), Logger.LogLevel.Debug);
                                // On failure oData is left as it was, and rasterizeMCOData
                                // receives whatever imgData.oData held before.
                                if (err == 1 && size > 0)
                                {
                                    imgData.oData = new byte[size];
                                    Marshal.Copy(pOData, imgData.oData, 0, size);
                                }
                            }
                            #endregion
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                        throw;
                    }
                    finally
                    {
                        if (pOData != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(pOData);
                            pOData = IntPtr.Zero;
                        }
                    }
                }
                /// <summary>
                /// Averages each 3-byte pixel to gray in place over a fixed 640 rows of 1024
                /// pixels: 30, 60, 90 becomes 60, 60, 60. kData must hold at least 1966080 bytes
                /// (640 × 1024 × 3), or indexing throws.
                /// </summary>
                private void convertToKdO(ref ImageData imgData)
                {
                    Logger.WriteToLog("Z3SDK:SendZXP3PrintJob:convertToKdO", Logger.LogLevel.Debug);

                    long pixel = 0;
                    int color = 0;

                    for (int i = 0; i < 640; i++)
                    {
                        for (int j = 0; j < 1024; j++)
                        {
                            pixel = (i * 1024 + j) * 3;

                            // The sum of three bytes is at most 765, so the average always fits
                            // back into a byte.
                            color = (int)(
                                        imgData.kData[pixel] +
                                        imgData.kData[pixel + 1] +
                                        imgData.kData[pixel + 2]
                                     ) / 3;

                            imgData.kData[pixel] = (byte)color;
                            imgData.kData[pixel + 1] = (byte)color;
                            imgData.kData[pixel + 2] = (byte)color;
                        }
                    }
                }
                /// <summary>
                /// Sends +OY for the front and +OYB for any other side value, then parses the reply
                /// with Convert.ToSingle, which uses the current culture and throws on text that is
                /// not a number.
                /// </summary>
                private void getYOffset(int side, out float offset, out int err)
                {
                    err = 0;
                    offset = 0;

                    var strCmd = string.Empty;
                    if (side == (int)eSIDE.FRONT)
                        strCmd = "+OY";
                    else
                        strCmd = "+OYB";

                    var strRes = string.Empty;
                    sendCommand(strCmd, out strRes, true, out err);
                    if (err == 0)
                        offset = Convert.ToSingle(strRes);
                }
                /// <summary>
                /// Sends +MONO and parses the first space-separated token as a double; a reply that
                /// does not parse throws, and a command error leaves bias at 0.
                /// </summary>
                private void getMonoValueFromDevice(out double bias)
                {
                    bias = 0;

                    var err = 0;
                    var strRes = string.Empty;
                    sendCommand("+MONO", out strRes, true, out err);

                    if (err == 0)
                    {
                        // Empty entries are removed, so leading or repeated spaces do not shift
                        // which token is read first.
                        var parsed = strRes.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                        if (!double.TryParse(parsed[0], out bias))
                            throw new Exception("Error parsing +MONO value");

                        Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:getMonoValueFromDevice - bias:{0}", bias), Logger.LogLevel.Debug);
                    }
                }
                /// <summary>
                /// Chooses the K panel type. A ribbon string containing KDO always gives eKd with
                /// isKdO set. Otherwise each jobData entry for this side with a mono or colour
                /// request sets the type from kConvType, and the last such entry wins, because the
                /// breaks leave only the switch, not the loop.
                /// </summary>
                private void getPanelType(int side, string ribbonType, out zbrRaster.PanelTypes panelType, out bool useAdjPrevMethod, out bool isKdO)
                {
                    panelType = zbrRaster.PanelTypes.eKDiffM;
                    useAdjPrevMethod = false;
                    isKdO = false;

                    if (!Regex.IsMatch(ribbonType, "KDO", RegexOptions.IgnoreCase))
                    {
                        foreach (var jd in jobData)
                        {
                            if (jd.side == side)
                            {
                                if (jd.printType == (int)eREQ.REQ_MONO || jd.printType == (int)eREQ.REQ_COLOR)
                                {
                                    switch (jd.kConvType)
                                    {
                                        case (int)eKConv.DIFF:	// 0
                                            {
                                                // The exact ribbon names YMCKO, YMCKOK, HALF and KRO
                                                // select the M variant of each type; this comparison
                                                // is case-sensitive, unlike the KDO match. Example:
                                                // kConvType HALF on YMCKO gives eKHalfM with
                                                // useAdjPrevMethod true.
                                                if (ribbonType == "YMCKO" || ribbonType == "YMCKOK" || ribbonType == "HALF" || ribbonType == "KRO")
                                                {
                                                    panelType = zbrRaster.PanelTypes.eKDiffM;
                                                }
                                                else
                                                {
                                                    panelType = zbrRaster.PanelTypes.eKDiff;
                                                }
                                                useAdjPrevMethod = true;
                                                break;
                                            }
                                        case (int)eKConv.HALF:	// 1
                                            {
                                                if (ribbonType == "YMCKO" || ribbonType == "YMCKOK" || ribbonType == "HALF" || ribbonType == "KRO")
                                                {
                                                    panelType = zbrRaster.PanelTypes.eKHalfM;
                                                }
                                                else
                                                {
                                                    panelType = zbrRaster.PanelTypes.eKHalf;
                                                }
                                                useAdjPrevMethod = true;
                                                break;
                                            }
                                        case (int)eKConv.K:		// 2
                                            {
                                                if (ribbonType == "YMCKO" || ribbonType == "YMCKOK" || ribbonType == "HALF" || ribbonType == "KRO")
                                                {
                                                    panelType = zbrRaster.PanelTypes.eKm;
                                                }
                                                else
                                                {
                                                    panelType = zbrRaster.PanelTypes.eK;
                                                }
                                                useAdjPrevMethod = false;
                                                break;
                                            }
                                        case (int)eKConv.K_TAC:	// 3
                                            {
                                                if (ribbonType == "YMCKO" || ribbonType == "YMCKOK" || ribbonType == "HALF" || ribbonType == "KRO")
                                                {
                                                    panelType = zbrRaster.PanelTypes.eKtM;
                                                }
                                                else
                                                {
                                                    panelType = zbrRaster.PanelTypes.eKt;
                                                }
                                                useAdjPrevMethod = false;
                                                break;
                                            }
                                        // Unknown conversion types get the same choice as DIFF.
                                        default:
                                            {
                                                if (ribbonType == "YMCKO" || ribbonType == "YMCKOK" || ribbonType == "HALF" || ribbonType == "KRO")
                                                {
                                                    panelType = zbrRaster.PanelTypes.eKDiffM;
                                                }
                                                else
                                                {
                                                    panelType = zbrRaster.PanelTypes.eKDiff;
                                                }
                                                useAdjPrevMethod = true;
                                                break;
                                            }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        isKdO = true;
                        panelType = zbrRaster.PanelTypes.eKd;
                    }

                    Logger.WriteToLog(
                        string.Format("Z3SDK:SendZXP3PrintJob:getPanelType - panelType:{0}, useAdjPrevMethod:{1}, isKdO:{2}",
                        panelType, useAdjPrevMethod, isKdO), Logger.LogLevel.Debug);
                }
                /// <summary>
                /// Collects the colour, mono and overlay inputs for one side through three helpers;
                /// true means every call completed, even when all outputs are null. Any exception
                /// is logged and turns into false, and the outs may then hold what the helpers
                /// filled before it.
                /// </summary>
                private bool getImageData(int side, out byte[] colorData, out byte[] monoData, out byte[] ovData, out bool applyOv)
                {
                    Logger.WriteToLog(string.Format(
                        "Z3SDK:SendZXP3PrintJob:getImageData - actionID:{0}, side:{1}",
                        actionID, side), Logger.LogLevel.Debug);

                    bool res = false;
                    colorData = null;
                    monoData = null;
                    ovData = null;
                    applyOv = false;

                    try
                    {
                        getColorData(side, ref colorData);
                        Thread.Sleep(0);

                        getMonoData(side, ref monoData);
                        Thread.Sleep(0);

                        getOverlayData(side, ref ovData, out applyOv);

                        res = true;
                    }
                    catch (Exception ex)
                    {
                        var strErr = string.Format(
                            "Z3SDK:SendZXP3PrintJob:getImageData - Exception ipAddress:{0}, Error:{1}",
                            ipAddr, ex.ToString());
                        Logger.WriteToLog(strErr, Logger.LogLevel.Error);

                        res = false;
                    }

                    return res;
                }
                #endregion
            }
        }
    }
}
