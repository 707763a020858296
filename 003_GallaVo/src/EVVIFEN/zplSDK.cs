/*
 * Implements printer connection and graphic-layer collection for a ZPL printer behind the IZBRSDK
 * interface. BuildGraphicLayer appends layers to an in-memory array until ClearGraphicLayers drops
 * them. Connect serialises access to one printer across processes with a named Global mutex
 * derived from its address. It then opens a TCP connection to port 9100 within the caller's
 * timeout. When the mutex cannot be taken within one second, the printer is reported busy instead.
 */
using System;
using System.Linq;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using GallaVo.ObroRio;
using System.ComponentModel;
using System.Net.NetworkInformation;

namespace EVVIFEN
{
  internal partial class MELVARIO
  {
    #region PebbleSDK
    /// <summary>
    /// Printer Language (ZPL) SDK for ZC3000
    /// </summary>
    public partial class ZPLSDK : IZBRSDK, IDisposable
    {
      #region Private member variables
      /// <summary>
      /// Grows by one entry per BuildGraphicLayer call, in call order; null means no layers have
      /// been added.
      /// </summary>
      private JOBDATA[] _jobData = null;
      private string _prnAlias = string.Empty;
      /// <summary>
      /// Once this is non-null, Connect skips all connection work and reports success.
      /// </summary>
      private Socket _sock;

      private PRINTER_IMAGE_PARAMS _imgParams;
      /// <summary>
      /// Named mutex taken in Connect before the socket is opened; _mutexName keeps its name.
      /// </summary>
      private Mutex _mutex;
      private string _mutexName = string.Empty;
      #endregion

      public ZPLSDK()
      {
        this.connected = false;
        alarm = 0;
        alarmDescr = this.msg = string.Empty;
      }

      #region IZBRWrapper Members
      public bool connected { get; set; }

      public Int16 alarm { get; set; }

      public string alarmDescr { get; set; }

      public string msg { get; set; }

      /// <summary>
      /// Becomes true when Connect cannot take the printer mutex within one second.
      /// </summary>
      public bool IsPrinterBusy
      {
        get { return printerBusy; }
      }
      private bool printerBusy = false;

      public string SetDataDirectory
      {
        set
        {
          _dataPath = value;
        }
      }

      public PRINTER_IMAGE_PARAMS SetImageParams
      {
        set
        {
          _imgParams = value;
        }
      }

      public bool HasLaminator
      {
        get
        {
          return false;
        }
      }

      /// <summary>
      /// The image bytes are stored, copied so the caller may reuse its array, with the side and
      /// position; the other parameters are ignored.
      /// </summary>
      public void BuildGraphicLayer(Int16 side, Int16 printType, Int32 x, Int32 y, 
                                    Int32 opacity, Int32 fillColor, Int16 graphicType,
                                    Byte[] jobData, Int32 reference, Int32 kConvType)
      {
        try
        {
          // Resizing a null array creates a one-element array, so both branches grow the list by
          // exactly one.
          if (_jobData == null)
            Array.Resize<JOBDATA>(ref _jobData, 1);
          else
            Array.Resize<JOBDATA>(ref _jobData, _jobData.Length + 1);

          int index = _jobData.GetUpperBound(0);
          _jobData[index] = new JOBDATA();
          _jobData[index].side = side;
          _jobData[index].x = x;
          _jobData[index].y = y;

          // A null image leaves the entry's jobData null rather than an empty array.
          if (jobData != null)
          {
            _jobData[index].jobData = new byte[jobData.Length];
            Array.Copy(jobData, _jobData[index].jobData, jobData.Length);
          }
          
        }
        catch (Exception ex)
        {
         Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
         throw;
        }
      }//BuildGraphicLayer

      public void ClearGraphicLayers()
      {
        _jobData = null;
      }//ClearGraphicLayers

      /// <summary>
      /// Returns a null list for every discovery type.
      /// </summary>
      public void GetPrinters(PRINTER_DISCOVERY_TYPE discoveryType, out object objList)
      {
        objList = null;
      }//GetPrinters

      /// <summary>
      /// performs connection to the printer
      /// </summary>
      /// <param name="printerAlias">Ip address of the printer</param>
      /// <param name="timeout">time in seconds to wait for connection.</param>
      /// <returns></returns>
      public bool Connect(string printerAlias, float timeout)
      {
        bool resVal = false;

        try
        {
          if (_sock == null)
          {
            bool createdNew = false;
            _mutexName = string.Format(@"Global\ZPL-{0}", printerAlias.Replace(".","_"));
            string sMsg = string.Format("ZPLSDK:Connect - obtaining printer mutex {0}", _mutexName);
            Logger.WriteToLog(sMsg, Logger.LogLevel.Debug);


            // Created unowned, so ownership comes only from the WaitOne below, which gives up
            // after 1000 ms.
            _mutex = new Mutex(false, _mutexName, out createdNew);
            if (_mutex.WaitOne(1000))
            {
              sMsg = string.Format("ZPLSDK:Connect - got printer mutex {0} ownership",_mutexName);
              Logger.WriteToLog(sMsg, Logger.LogLevel.Debug);

              // Create a new socket descriptor
              _sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
              
              // IPAddress.Parse throws on a host name, so printerAlias must be a literal address;
              // that exception goes through the handler below, which calls Disconnect and
              // rethrows.
              IPAddress ipAddress = IPAddress.Parse(printerAlias);
              //port number is constant
              IAsyncResult result = _sock.BeginConnect(ipAddress, 9100, null, null);

              // timeout is in seconds, so 2.5 waits 2500 ms; a connect that has not completed by
              // then counts as a failure.
              bool success = result.AsyncWaitHandle.WaitOne((int)(timeout * 1000));
              if (success && _sock.Connected)
              {
                this.setSocketOptions();
                this.connected = resVal = true;
                System.Threading.Thread.Sleep(100);
              }
              else
              {
                this.connected = resVal = false;
                Disconnect();

                sMsg = string.Format("ZPLSDK:Connect - Failed connect to ipAddress {0}", printerAlias);
                Logger.WriteToLog(sMsg, Logger.LogLevel.Debug);
              }
            }
            else
            {
              // The mutex reference is dropped without having been acquired, and the busy flag
              // records that the mutex could not be taken.
              this.printerBusy = true; // set printer_busy state
              this.connected = false; // reset connected state.
              this._mutex = null;
              resVal = false; //return from here.
              sMsg = string.Format("ZPLSDK:Connect - Mutex timed out, ipAddress {0}", printerAlias);
              Logger.WriteToLog(sMsg, Logger.LogLevel.Debug);
            }
          }
          else
          {
            // An existing socket is reported as success without opening a new connection, and
            // printerAlias is then stored as the alias.
            resVal = true;
          }
          // store the printer Alias
          if(resVal)
            _prnAlias = printerAlias;
        }
        catch (Win32Exception wEx)
        {
          // Both handlers call Disconnect, log the alias and rethrow, so resVal is returned only
          // when no exception occurred.
          resVal = false;
          Disconnect();

          string msg = string.Format("ZPLSDK:Connect - Driver Name: {0}, Exception: {1}", printerAlias, wEx.ToString());
          Logger.WriteToLog(msg, Logger.LogLevel.Error);
          throw;
        }
        catch (Exception ex)
        {
          resVal = false;
          Disconnect();

          string msg = string.Format("ZPLSDK:Connect - Driver Name: {0}, Exception: {1}", printerAlias, ex.ToString());
          Logger.WriteToLog(msg, Logger.LogLevel.Error);
          throw;
        }

        return resVal;
      }//Connect

      #endregion
    }
    #endregion
  }
}
