/*
 * Turns the job's graphic entries into one printer layer image per side and moves commands and
 * bulk data over the printer socket. getColorData, getMonoData and getOverlayData each walk the
 * shared jobData array and keep the entries for one side and layer code. They rewrite those images
 * in place: portrait images are turned to landscape, and anything wider than 1024 or taller than
 * 640 is cropped. The images are drawn onto one ZMotifGraphics canvas, which is returned as bitmap
 * bytes. The I/O helpers share the sock field: sendCommand and sendGSCommand frame a command with
 * ESC, readResponse requests and parses the reply, and sendBufferData streams large payloads in 4
 * KB chunks.
 */
using System;
using System.Drawing;
using System.Text;
using System.Net.Sockets;
using GallaVo.ObroRio;
using ZMTGraphics;


namespace EVVIFEN
{
  internal partial class MELVARIO
  {
    #region Z3SerSDK
    public partial class Z3SDK : IZBRSDK, IDisposable
    {
      #region networkmodule
      #region networkmodule

      /// <summary>
      /// Helper class to support send zxp3 print job.
      /// </summary>
      private partial class SendZXP3PrintJob
      {
        #region ImageData
        private class ImageData
        {
          public byte[] yData { get; set; }
          public byte[] mData { get; set; }
          public byte[] cData { get; set; }
          public byte[] kData { get; set; }
          public byte[] oData { get; set; }
          public int monoStartPos { get; set; }
          public int monoEndPos { get; set; }
        }
        #endregion

        /// <summary>
        /// Layer codes compared with each jobData entry's printType: 0 is taken by getColorData, 2
        /// and 5 by getMonoData and 3 by getOverlayData, so entries with any other code are skipped
        /// by all three.
        /// </summary>
        private const int colorLayer = 0;
        private const int monoKLayer = 2;
        private const int overlayLayer = 3;
        private const int grayDyeLayer = 5;

        /// <summary>
        /// Error code placed in err when the socket is null or disconnected, a send returns -1, or
        /// a reply is empty, fills the whole receive buffer or times out.
        /// </summary>
        private const int transferFailed = 67;

        /// <summary>
        /// Every member is a distinct power of two, so values can be OR-ed into one mask and tested
        /// bit by bit.
        /// </summary>
        private enum PRINT_TYPE
        {
          Color = 1,
          MonoUV = 2,
          MonoK = 4,
          Overlay = 8,
          GrayUV = 16,
          GrayDye = 32,
          Monok_NoPanels = 64,
          Inhibit = 128,
          Helper = 256,
        }

        /// <summary>
        /// Composites every colour-layer (printType 0) entry for the given side onto one landscape
        /// canvas and returns it in colorData as RGB-converted BMP bytes. If the side has no colour
        /// entries, no canvas is made and colorData keeps whatever the caller passed in. The fill
        /// colour comes from the first matching entry only.
        /// </summary>
        private void getColorData(int side, ref byte[] colorData)
        {
          ZMotifGraphics gr = null;
          bool breadytoprint = false;
          try
          {
            for (int i = 0; i < jobData.Length; i++)
            {
              if (jobData[i].side == side && jobData[i].printType == colorLayer)
              {
                // The canvas is created lazily on the first match, so a side without colour layers
                // allocates nothing; side 0 is only flipped vertically, and any other side is also
                // turned 180 degrees.
                if (gr == null)
                {
                  gr = new ZMotifGraphics();
                  gr.PrinterModel = ZMotifGraphics.PrinterModelTypeEnum.ZXPSeries3;
                  gr.InitGraphics(0, 0, ZMotifGraphics.ImageOrientationEnum.Landscape,
                    ZMotifGraphics.RibbonTypeEnum.Color, jobData[i].fillColor);

                  if (side == 0)
                  {
                    gr.ImageRotation = ZMotifGraphics.RotationTypeEnum.RotateNoneFlipY;
                  }
                  else
                  {
                    gr.ImageRotation = ZMotifGraphics.RotationTypeEnum.Rotate180FlipY;
                  }
                }
                // The entry's image is replaced inside the shared jobData array, so any later pass
                // over the same entry sees the landscape, cropped version.
                ZMotifGraphics.ImageOrientationEnum imgOrient = getImageOrientation(jobData[i].graphicData);
                if (imgOrient == ZMotifGraphics.ImageOrientationEnum.Portrait)
                {
                  convertToLandscape(ref jobData[i].graphicData);
                }

                int imageWidth = 0;
                int imageHeight = 0;
                getImageWidthAndHeight(jobData[i].graphicData, out imageWidth, out imageHeight);
                // The 1024 by 640 limit matches the crop rectangle in cropImage; for example, a
                // 1200x640 image is cut down to its top-left 1024x640 region.
                if (imageWidth > 1024 || imageHeight > 640)
                {
                  cropImage(ref gr, ref jobData[i]);
                }

                Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:getColorData - side:{0}, jobData[{1}].graphicData len:{2}", side, i, jobData[i].graphicData.Length), Logger.LogLevel.Debug);
                int dataFlag = 0;
                // The first image is drawn with the basic overload; each later image passes white
                // as the two extra colour arguments of the longer overload.
                if (!breadytoprint)
                {
                  gr.DrawImage(ref jobData[i].graphicData, jobData[i].x, jobData[i].y, 0, 0, dataFlag);
                  breadytoprint = true;
                }
                else
                {
                  gr.DrawImage(ref jobData[i].graphicData, jobData[i].x, jobData[i].y,
                       0, 0, dataFlag, gr.IntegerFromColor(Color.White), gr.IntegerFromColor(Color.White));
                }
              }
            }

            // breadytoprint is set only after something was drawn, so inside this block gr is
            // always non-null.
            if (breadytoprint)
            {
              int dataLength = 0;
              colorData = gr.CreateBitmap(out dataLength);

              // The canvas output is decoded, converted in place by convertToRGB and saved back
              // through bitmapDataFromBitmap, so colorData ends up in BMP encoding.
              using (Bitmap bmp = bitmapFromBitmapData(colorData))
              {
                convertToRGB(bmp);
                colorData = bitmapDataFromBitmap(bmp);
              }

              Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:getColorData - actionDI:{0}, side:{1}, colorData:{2}",
                actionID, side, colorData.Length), Logger.LogLevel.Debug);

              // Closing and nulling gr here turns the finally block into a no-op on success; the
              // finally block releases the canvas only when an exception left the loop early.
              gr.ClearGraphics();
              gr.CloseGraphics();
              gr = null;
            }
          }
          finally
          {
            if (gr != null)
            {
              gr.ClearGraphics();
              gr.CloseGraphics();
              gr = null;
            }
          }
        }//getColorData

        /// <summary>
        /// Same pipeline as getColorData, but for printType 2 and 5 entries merged onto one canvas;
        /// the canvas bytes are returned without the RGB conversion step, and monoData is left
        /// untouched when the side has no such entries.
        /// </summary>
        private void getMonoData(int side, ref byte[] monoData)
        {
          ZMotifGraphics gr = null;
          bool breadytoprint = false;
          try
          {
            for (int i = 0; i < jobData.Length; i++)
            {
              if (jobData[i].side == side)
              {
                if (jobData[i].printType == monoKLayer || jobData[i].printType == grayDyeLayer)
                {
                  if (gr == null)
                  {
                    // The ribbon type is fixed by the first matching entry: a code-5 entry makes
                    // the whole canvas GrayDye, otherwise it is MonoK, even if later entries use
                    // the other code.
                    ZMotifGraphics.RibbonTypeEnum ribbonColor = ZMotifGraphics.RibbonTypeEnum.MonoK;
                    if (jobData[i].printType == grayDyeLayer)
                    {
                      ribbonColor = ZMotifGraphics.RibbonTypeEnum.GrayDye;
                    }

                    gr = new ZMotifGraphics();
                    gr.PrinterModel = ZMotifGraphics.PrinterModelTypeEnum.ZXPSeries3;
                    gr.InitGraphics(0, 0, ZMotifGraphics.ImageOrientationEnum.Landscape, ribbonColor, jobData[i].fillColor);

                    if (side == 0)
                    {
                      gr.ImageRotation = ZMotifGraphics.RotationTypeEnum.RotateNoneFlipY;
                    }
                    else
                    {
                      gr.ImageRotation = ZMotifGraphics.RotationTypeEnum.Rotate180FlipY;
                    }
                  }

                  ZMotifGraphics.ImageOrientationEnum imgOrient = getImageOrientation(jobData[i].graphicData);
                  if (imgOrient == ZMotifGraphics.ImageOrientationEnum.Portrait)
                  {
                    convertToLandscape(ref jobData[i].graphicData);
                  }

                  int imageWidth = 0;
                  int imageHeight = 0;
                  getImageWidthAndHeight(jobData[i].graphicData, out imageWidth, out imageHeight);
                  if (imageWidth > 1024 || imageHeight > 640)
                  {
                    cropImage(ref gr, ref jobData[i]);
                  }

                  Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:getMonoData - side:{0}, jobData[{1}].graphicData len:{2}", side, i, jobData[i].graphicData.Length), Logger.LogLevel.Debug);
                  int dataFlag = 0;
                  if (!breadytoprint)
                  {
                    gr.DrawImage(ref jobData[i].graphicData, jobData[i].x, jobData[i].y,
                      0, 0, dataFlag);
                    breadytoprint = true;
                  }
                  else
                  {
                    gr.DrawImage(ref jobData[i].graphicData, jobData[i].x, jobData[i].y,
                     0, 0, dataFlag, gr.IntegerFromColor(Color.White), gr.IntegerFromColor(Color.White));
                  }
                }
              }
            }

            if (breadytoprint)
            {
              int dataLength = 0;
              monoData = gr.CreateBitmap(out dataLength);
              Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:getMonoData - actionID:{0}, side:{1}, colorData:{2}",
                actionID, side, monoData.Length), Logger.LogLevel.Debug);

              gr.ClearGraphics();
              gr.CloseGraphics();
              gr = null;
            }
          }
          finally
          {
            if (gr != null)
            {
              gr.ClearGraphics();
              gr.CloseGraphics();
              gr = null;
            }
          }
        }//getMonoData

        /// <summary>
        /// Builds the overlay layer for one side. applyOv becomes true as soon as any overlay entry
        /// for that side exists, even one without image bytes. ovData is replaced only when at
        /// least one such entry carries an image.
        /// </summary>
        private void getOverlayData(int side, ref byte[] ovData, out bool applyOv)
        {
          ZMotifGraphics gr = null;
          bool breadytoprint = false;
          applyOv = false;
          try
          {
            for (int i = 0; i < jobData.Length; i++)
            {
              if (jobData[i].side == side && jobData[i].printType == overlayLayer)
              {
                applyOv = true;

                // Entries without image bytes still set applyOv, but they draw nothing and never
                // create the canvas.
                if (jobData[i].graphicData != null)
                {

                  if (gr == null)
                  {
                    gr = new ZMotifGraphics();
                    gr.PrinterModel = ZMotifGraphics.PrinterModelTypeEnum.ZXPSeries3;
                    gr.InitGraphics(0, 0, ZMotifGraphics.ImageOrientationEnum.Landscape,
                       ZMotifGraphics.RibbonTypeEnum.Overlay, jobData[i].fillColor);

                    if (side == 0)
                    {
                      gr.ImageRotation = ZMotifGraphics.RotationTypeEnum.RotateNoneFlipY;
                    }
                    else
                    {
                      gr.ImageRotation = ZMotifGraphics.RotationTypeEnum.Rotate180FlipY;
                    }
                  }


                  ZMotifGraphics.ImageOrientationEnum imgOrient = getImageOrientation(jobData[i].graphicData);
                  if (imgOrient == ZMotifGraphics.ImageOrientationEnum.Portrait)
                  {
                    convertToLandscape(ref jobData[i].graphicData);
                  }

                  int imageWidth = 0;
                  int imageHeight = 0;
                  getImageWidthAndHeight(jobData[i].graphicData, out imageWidth, out imageHeight);
                  if (imageWidth > 1024 || imageHeight > 640)
                  {
                    cropImage(ref gr, ref jobData[i]);
                  }

                  Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:getOverlayData - side:{0}, jobData[{1}].graphicData len:{2}", side, i, jobData[i].graphicData.Length), Logger.LogLevel.Debug);
                  int dataFlag = 0;

                  if (!breadytoprint)
                  {
                    gr.DrawImage(ref jobData[i].graphicData, jobData[i].x, jobData[i].y,
                         0, 0, dataFlag);
                    breadytoprint = true;
                  }
                  else
                  {
                    gr.DrawImage(ref jobData[i].graphicData, jobData[i].x, jobData[i].y,
                         0, 0, dataFlag, gr.IntegerFromColor(Color.White), gr.IntegerFromColor(Color.White));
                  }
                }
              }
            }

            if (breadytoprint)
            {
              int dataLength = 0;
              ovData = gr.CreateBitmap(out dataLength);

              Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:getOverlayData - actionID:{0}, side:{1}, colorData:{2}",
                actionID, side, ovData.Length), Logger.LogLevel.Debug);

              gr.ClearGraphics();
              gr.CloseGraphics();
              gr = null;
            }
          }
          finally
          {
            if (gr != null)
            {
              gr.ClearGraphics();
              gr.CloseGraphics();
              gr = null;
            }
          }
        }//getOverlayData

        /// <summary>
        /// Replaces the entry's image with its top-left 1024x640 region. Because the entry is
        /// passed by ref, the resized array lands in the caller's jobData element. The old bytes
        /// are zeroed before the resize, and errors are logged and rethrown.
        /// </summary>
        private void cropImage(ref ZMotifGraphics gr, ref Z3SDK.JOBDATA jobData)
        {
          try
          {
            Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:cropImage - jobData.graphicData len:{0}", jobData.graphicData.Length), Logger.LogLevel.Debug);

            byte[] croppedImage = null;
            gr.CropImage(ref jobData.graphicData, 0, 0, 1024, 640, ref croppedImage);

            Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:cropImage - cropped imgLen:{0}", croppedImage.Length), Logger.LogLevel.Debug);

            Array.Clear(jobData.graphicData, 0, jobData.graphicData.Length);
            // Array.Resize allocates a new array of the cropped length; the following copy then
            // overwrites all of it, because both lengths are equal.
            Array.Resize<byte>(ref jobData.graphicData, croppedImage.Length);
            Array.Copy(croppedImage, jobData.graphicData, croppedImage.Length);

            Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:cropImage - jobData.graphicData datalen:{0}", jobData.graphicData.Length), Logger.LogLevel.Debug);
          }
          catch (Exception ex)
          {
            Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
            throw;
          }
        }//cropImage

        /// <summary>
        /// Decodes the image bytes only to read the pixel size; a decode failure is logged and
        /// rethrown, so the zero defaults never reach a caller on error.
        /// </summary>
        private void getImageWidthAndHeight(byte[] imgData, out int width, out int height)
        {
          width = 0;
          height = 0;
          try
          {
            using (Bitmap bmp = bitmapFromBitmapData(imgData))
            {
              width = bmp.Width;
              height = bmp.Height;
            }

            Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:getImageWidthAndHeight - width:{0}, height:{1}", width, height), Logger.LogLevel.Debug);
          }
          catch (Exception ex)
          {
            Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
            throw;
          }
        }//getImageWidthAndHeight

        /// <summary>
        /// Returns Portrait only when height is strictly greater than width, so square images count
        /// as Landscape.
        /// </summary>
        private ZMotifGraphics.ImageOrientationEnum getImageOrientation(byte[] imgData)
        {
          ZMotifGraphics.ImageOrientationEnum imgOrientation = ZMotifGraphics.ImageOrientationEnum.Landscape;
          using (Bitmap bmp = bitmapFromBitmapData(imgData))
          {

            if (bmp.Height > bmp.Width)
            {
              imgOrientation = ZMotifGraphics.ImageOrientationEnum.Portrait;
            }
          }

          return imgOrientation;
        }//getImageOrientation

        /// <summary>
        /// Rotates a portrait image 90 degrees clockwise and re-encodes it as a 300 dpi BMP; for
        /// example, 640x1024 becomes 1024x640. Landscape or square images leave imgData untouched,
        /// so calling this after getImageOrientation repeats the same test harmlessly.
        /// </summary>
        private void convertToLandscape(ref byte[] imgData)
        {
          using (Bitmap bmp = bitmapFromBitmapData(imgData))
          {
            if (bmp.Height > bmp.Width)
            {
              bmp.SetResolution((float)300.0, (float)300.0);
              bmp.RotateFlip(RotateFlipType.Rotate90FlipNone);

              imgData = bitmapDataFromBitmap(bmp);
            }
          }
        }

        /// <summary>
        /// Scans a width by height pixel buffer for black pixels and returns the leftmost and
        /// rightmost columns holding any, across all rows. Example: width 4, with black pixels at
        /// column 3 in row 0 and column 1 in row 2, gives start 1 and end 3. Returns false with the
        /// defaults 0 and 1024 when the pointer is zero or no black pixel exists. The buffer must
        /// hold width*height bytes, or three times that when bOneBytePerPixel is false.
        /// </summary>
        private unsafe bool getMonochromeDataStartEndPosition(IntPtr buffer, int nBufWidth,
          int nBufHeight, out int nStartPos, out int nEndPos, bool bOneBytePerPixel)
        {
          bool res = false;


          nStartPos = 0; //still helpful, as it assigns
          nEndPos = 1024; //a useful default

          if (buffer == IntPtr.Zero) return res;
          byte* ptrBuffer = (byte*)buffer.ToPointer();

          if (bOneBytePerPixel)
          {
            int index = 0;
            for (int i = 0; i < nBufHeight; i++)
            {
              for (int j = 0; j < nBufWidth; j++)
              {
                index = i * nBufWidth + j;
                if (ptrBuffer[index] == 0)
                {
                  if (!res)
                  {
                    // The first black pixel seeds both bounds and later ones only widen them, so
                    // the scan order does not affect the result.
                    nStartPos = nEndPos = j;
                    res = true;
                  }
                  else
                  {
                    if (nStartPos > j)
                    {
                      nStartPos = j;
                    }
                    if (nEndPos < j)
                    {
                      nEndPos = j;
                    }
                  }
                }
              }
            }
          }
          else
          {
            // Three-byte pixels are first reduced to a one-byte mask, 0 when all three bytes are 0
            // and 255 otherwise, which the second loop scans exactly like the one-byte path.
            byte[] rawbuffer = new byte[nBufWidth * nBufHeight];
            int index = 0;
            int offset = 0;

            if (rawbuffer != null)
            {
              for (int i = 0; i < nBufHeight; i++)
              {
                for (int j = 0; j < nBufWidth; j++)
                {
                  index = (i * nBufWidth + j) * 3;
                  if (ptrBuffer[index] == 0 && ptrBuffer[index + 1] == 0 && ptrBuffer[index + 2] == 0)
                  {
                    rawbuffer[offset] = 0;
                  }
                  else
                  {
                    rawbuffer[offset] = 255;
                  }

                  offset++;
                }
              }

              index = 0;
              for (int i = 0; i < nBufHeight; i++)
              {
                for (int j = 0; j < nBufWidth; j++)
                {
                  index = i * nBufWidth + j;
                  if (rawbuffer[index] == 0)
                  {
                    if (!res)
                    {
                      nStartPos = nEndPos = j;
                      res = true;
                    }
                    else
                    {
                      if (nStartPos > j)
                      {
                        nStartPos = j;
                      }
                      if (nEndPos < j)
                      {
                        nEndPos = j;
                      }
                    }
                  }
                }
              }

              if (rawbuffer != null)
              {
                rawbuffer = null;
              }
            }
            else
            {
              nStartPos = 0;
              nEndPos = 1024;
              res = false;
            }
          }

          return res;
        }//getMonochromeDataStartEndPosition

        private void swap<T>(ref T a, ref T b)
        {
          try
          {
            T swap = b;
            b = a;
            a = swap;
          }
          catch (Exception ex)
          {
            Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
          }
        }//swap

        /// <summary>
        /// The MemoryStream is not disposed, because a GDI+ Bitmap built from a stream needs that
        /// stream for its whole lifetime; callers dispose only the Bitmap.
        /// </summary>
        private Bitmap bitmapFromBitmapData(byte[] BitmapData)
        {
          System.IO.MemoryStream ms = new System.IO.MemoryStream(BitmapData);
          return new Bitmap((System.IO.Stream)ms);
        }//bitmapFromBitmapData

        /// <summary>
        /// Encodes the bitmap as BMP. GetBuffer exposes the stream's internal array, which can be
        /// longer than the written data, so only ms.Length bytes are copied.
        /// </summary>
        private byte[] bitmapDataFromBitmap(Bitmap objBitmap)
        {
          byte[] bitmapData = null;
          using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
          {
            objBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            bitmapData = new byte[ms.Length];
            Array.Copy(ms.GetBuffer(), 0, bitmapData, 0, bitmapData.Length);
          }

          return bitmapData;
        }//bitmapDataFromBitmap


        /// <summary>
        /// Sends one track's data with the &amp;B command; for example, track 2 with data 1234 is
        /// formatted as &amp;B 2 1234 before sendCommand frames it. Null or empty data sends
        /// nothing and returns false, and a sent command returns true only when err comes back 0.
        /// </summary>
        private bool bufferMagData(int trackNumber, string trackData)
        {
          bool res = false;

          string command = "&B";
          if (!string.IsNullOrEmpty(trackData))
          {
            string sendCmd = string.Format("{0} {1} {2}", command, trackNumber, trackData);
            int err = 0;
            string respStr = string.Empty;
            sendCommand(sendCmd, out respStr, true, out err);
            if (err == 0)
            {
              res = true;
            }
          }

          return res;
        }//bufferMagData

        /// <summary>
        /// Returns err exactly as sendCommand sets it: 0 when the reply carried no error, and
        /// transferFailed when the socket is missing or disconnected.
        /// </summary>
        private int encodeMagData()
        {
          int err = 0;
          string respStr = string.Empty;

          string sendCmd = "&E*";
          sendCommand(sendCmd, out respStr, true, out err);

          return err;
        }//encodeMagData

        /// <summary>
        /// Send ZXP3 commands
        /// Example: Send "\x1BW" to read status, this will first send "\x1B" followed by "W\r" as single data packet via socket
        /// </summary>
        /// <param name="command"></param>
        /// <param name="respData"></param>
        /// <param name="readResp"></param>
        /// <param name="err"></param>
        private void sendCommand(string command, out string respData, bool readResp, out int err)
        {
          err = 0;
          respData = string.Empty;
          Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:sendCommand - command:{0}", command), Logger.LogLevel.Debug);

          // A null or disconnected socket yields transferFailed without sending anything; the
          // reply is read only when readResp is true, and otherwise err stays 0.
          if (sock != null && sock.Connected)
          {
            byte[] data = Encoding.ASCII.GetBytes(String.Format("{0}{1}\r", Convert.ToChar(0x1b), command));
            if (sock.Send(data) != -1)
            {
              if (readResp)
              {
                readResponse(out respData, out err);
              }
            }
          }
          else
          {
            err = transferFailed;
          }
        }//sendCommand

        /// <summary>
        /// Same as sendCommand except that no carriage return follows the command, so only ESC and
        /// the raw command text are sent; the log line reuses the sendCommand label.
        /// </summary>
        private void sendGSCommand(string command, out string respData, bool readResp, out int err)
        {
          err = 0;
          respData = string.Empty;
          Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:sendCommand - command:{0}", command), Logger.LogLevel.Debug);

          if (sock != null && sock.Connected)
          {
            byte[] data = Encoding.ASCII.GetBytes(String.Format("{0}{1}", Convert.ToChar(0x1b), command));
            if (sock.Send(data) != -1)
            {
              if (readResp)
              {
                readResponse(out respData, out err);
              }
            }
          }
          else
          {
            err = transferFailed;
          }
        }//sendGSCommand

        /// <summary>
        /// Streams a payload in chunks of at most 4096 bytes after appending a carriage return.
        /// Example: 10000 bytes become 10001, sent as 4096, 4096 and 1809. The resize rebinds only
        /// the local parameter, so the caller's array keeps its length. A SocketException sets err
        /// to its ErrorCode, any other exception to 65535, and a null or disconnected socket to
        /// transferFailed.
        /// </summary>
        private void sendBufferData(byte[] data, out int err)
        {
          err = 0;
          try
          {
            if (sock != null)
            {
              if (sock.Connected)
              {
                string msg = string.Format("Z3SDK:SendZXP3PrintJob:sendBufferData - data length:{0}", data.Length);
                Logger.WriteToLog(msg, Logger.LogLevel.Debug);

                Array.Resize<byte>(ref data, data.Length + 1);
                data[data.GetUpperBound(0)] = 13; //Carriage Return

                int bufferSize = 4 * 1024; //4 Kb
                byte[] buffer = new byte[bufferSize];

                int numBytes = data.Length;
                int totalBytes = 0;
                int i = 0;
                while (numBytes > 0)
                {
                  if (numBytes >= bufferSize)
                  {
                    Array.Copy(data, i++ * bufferSize, buffer, 0, bufferSize);
                  }
                  else
                  {
                    // Only the final partial chunk shrinks the buffer, so Send is given exactly
                    // the remaining byte count.
                    Array.Resize<byte>(ref buffer, numBytes);
                    Array.Copy(data, i++ * bufferSize, buffer, 0, numBytes);
                  }

                  int dataWritten = 0;
                  if ((dataWritten = sock.Send(buffer, buffer.Length, SocketFlags.None)) == -1)
                  {
                    msg = string.Format("Z3SDK:SendZXP3PrintJob:sendBufferData - send failed for {0}", ipAddr);
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    err = transferFailed;
                    break;
                  }

                  numBytes = numBytes - dataWritten;
                  totalBytes = totalBytes + dataWritten;

                }

                msg = string.Format("Z3SDK:SendZXP3PrintJob:sendBufferData - dataWritten:{0}", totalBytes);
                Logger.WriteToLog(msg, Logger.LogLevel.Info);
              }
              else
              {
                err = transferFailed;
              }
            }
            else
            {
              err = transferFailed;
            }

          }
          catch (SocketException sEx)
          {
            string msg = string.Format("Z3SDK:SendZXP3PrintJob:sendBufferData - SocketException ipAddress:{0}, Error:{1}", ipAddr, sEx.ToString());
            Logger.WriteToLog(msg, Logger.LogLevel.Error);
            err = sEx.ErrorCode;
          }
          catch (Exception ex)
          {
            string msg = string.Format("Z3SDK:SendZXP3PrintJob:sendBufferData - Exception ipAddress:{0}, Error:{1}", ipAddr, ex.ToString());
            Logger.WriteToLog(msg, Logger.LogLevel.Error);
            err = UInt16.MaxValue;
          }

        }//sendBufferData

        /// <summary>
        /// Sends ESC, E 2 and a carriage return, then waits up to 30 seconds for a single receive
        /// of at most 1024 bytes. A timeout, an empty read, a read that fills all 1024 bytes or a
        /// failed send sets err to transferFailed. Unexpected exceptions are logged and rethrown.
        /// </summary>
        private void readResponse(out string respData, out int err)
        {
          err = 0;
          respData = string.Empty;

          try
          {
            if (sock != null)
            {
              if (sock.Connected)
              {
                byte[] data = Encoding.ASCII.GetBytes(String.Format("{0}{1}\r", Convert.ToChar(0x1b), "E 2"));
                if (sock.Send(data) != -1)
                {
                  int BUFFER_SIZE = 1024;
                  byte[] buffer = new byte[BUFFER_SIZE];
                  IAsyncResult poolResult = sock.BeginReceive(buffer, 0, BUFFER_SIZE, SocketFlags.None, null, null);
                  if (poolResult.AsyncWaitHandle.WaitOne(30000))
                  {
                    int bytesRecvd = sock.EndReceive(poolResult);
                    Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:readResponse - bytesReceived:{0}", bytesRecvd), Logger.LogLevel.Debug);

                    Array.Resize<byte>(ref buffer, bytesRecvd);
                    if (bytesRecvd < BUFFER_SIZE)
                    {
                      if (bytesRecvd > 0)
                      {
                        // A trailing ACK (byte 6) is dropped from the text, but a single-byte
                        // reply is kept as it is. A reply starting with NAK (byte 21) carries a
                        // two-digit ASCII code, so NAK followed by 05 gives err 5; a NAK reply
                        // shorter than three bytes gives 65535.
                        if (bytesRecvd > 1 && buffer[bytesRecvd - 1] == 6)
                        {
                          bytesRecvd = bytesRecvd - 1; // Acks packet contains only one byte
                        }
                        else if (bytesRecvd > 1 && buffer[0] == 21) // check for NAK
                        {
                          if (bytesRecvd >= 3)
                            err = Convert.ToInt16(Encoding.ASCII.GetString(buffer, 1, 2));
                          else err = UInt16.MaxValue;
                          string msg = string.Format("Z3SDK:SendZXP3PrintJob:readResponse - received NACK, Error:{0}", err);
                          Logger.WriteToLog(msg, Logger.LogLevel.Debug);
                        }

                        // Only a reply without a NAK error becomes respData: NUL padding is
                        // trimmed, and err is then recomputed from the raw buffer by
                        // Z3SDK.getErrorCode.
                        if (err == 0)
                        {
                          string recData = Encoding.ASCII.GetString(buffer, 0, bytesRecvd);
                          char[] trimChars = { '\0' };
                          respData = recData.Trim(trimChars);
                          err = Z3SDK.getErrorCode(buffer);
                          string msg = string.Format("Z3SDK:SendZXP3PrintJob:readResponse - response: {0}", respData);
                          Logger.WriteToLog(msg, Logger.LogLevel.Debug);
                        }
                      }
                      else
                      {
                        Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:readResponse - bytesRecvd:{0} <= 0", bytesRecvd), Logger.LogLevel.Error);
                        err = transferFailed;
                      }
                    }
                    else
                    {
                      Logger.WriteToLog(string.Format("Z3SDK:SendZXP3PrintJob:readResponse - bytesRecvd:{0} > StateObject.BUFFER_SIZE:{1}", bytesRecvd, BUFFER_SIZE), Logger.LogLevel.Error);
                      err = transferFailed;
                    }
                  }
                  else
                  {
                    err = transferFailed;
                  }
                }
                else
                {
                  err = transferFailed;
                }
              }
              else
              {
                err = transferFailed;
              }
            }
            else
            {
              err = transferFailed;
            }
          }
          catch (Exception ex)
          {
            Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
            throw;
          }
        }//readResponse
      }
      #endregion
      #endregion
    }
    #endregion
  }
}
