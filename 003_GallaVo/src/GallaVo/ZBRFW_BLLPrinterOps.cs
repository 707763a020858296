/*
 * Drives one named printer through a printer SDK object chosen from its model name. The
 * constructor picks the IZBRSDK implementation. Connect is private and lazy: the memory and
 * cleaning-interval calls invoke it, it leaves the connection open afterwards, and it records the
 * alarm code and text that the Alarm and AlarmDescr properties expose. Disconnect clears the
 * connected and busy flags even when the SDK call fails. DiscoveryList asks the SDK for visible
 * printers, connects to each one briefly, keeps those whose reported model contains this object's
 * model digit, and always finishes disconnected.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using GallaVo.ObroRio;
using DRAVIREX;
using EVVIFEN;

//---------------------------------------------------------------//
// Contains all ZBRFW VELNOVO Framework BLL routines.
//---------------------------------------------------------------//
namespace GallaVo
{
    //-----------------------------------------------------------//
    // Framework Interface
    //-----------------------------------------------------------//
    public partial class ZBRFW
    {
        //-------------------------------------------------------//
        // Printer SDK Operations Layer
        //-------------------------------------------------------//
        public partial class BLLPrinterOps : IDisposable
        {
            //---------------------------------------------------//
            // Variables
            //---------------------------------------------------//
            bool _isConnected = false;
            /// <summary>
            /// _isBusy is set only after a failed connection to a printer served by Z3SDK that
            /// reports itself busy, and Disconnect clears it. _alarm and _alarmDescr hold the
            /// values read by the last Connect.
            /// </summary>
            bool _isBusy = false;
            /// <summary>
            /// _timeout is passed unchanged to each connection attempt made by Connect, while
            /// DiscoveryList uses a fixed 2 instead.
            /// </summary>
            float _timeout;
            short _alarm;
            string _alarmDescr;
            string _model;
            string _printerAlias;

            //---------------------------------------------------//
            // Local Members
            //---------------------------------------------------//
            IZBRSDK _sdk;

            //---------------------------------------------------//
            // Class Constructor(s)
            //---------------------------------------------------//
            public BLLPrinterOps(string printerAlias, string model, float timeout)
            {
                _printerAlias = printerAlias;
                _model = model;
                _timeout = timeout;

                //-----------------------------------------------//
                // Printer Createion Factory
                //-----------------------------------------------//
                switch (_model.ToLower())
                {
                    // The model name is compared in lower case, and both the underscore and the
                    // space spellings are accepted. Series 7 and series 8 share Z8SDK. Any other
                    // name throws ArgumentException from the constructor, and a null model throws
                    // NullReferenceException from ToLower.
                    case "zxp_series_8":
                    case "zxp series 8":
                    case "zxp_series_7":
                    case "zxp series 7":
                        _sdk = new EVVIFEN.MELVARIO.Z8SDK();
                        break;

                    case "zxp_series_3":
                    case "zxp series 3":
                        _sdk = new EVVIFEN.MELVARIO.Z3SDK();
                        break;

                    case "zpl":
                        _sdk = new EVVIFEN.MELVARIO.ZPLSDK();
                        break;

                    default:
                        throw new ArgumentException("Unknown model", "model");
                }
            }
            //---------------------------------------------------//
            // Class Destructor
            //---------------------------------------------------//
            ~BLLPrinterOps()
            {
                this.Dispose();
            }

            //---------------------------------------------------//
            // Properties
            //---------------------------------------------------//
            public bool IsConnected
            {
                get { return _isConnected; }
            }

            public bool IsBusy
            {
                get { return _isBusy; }
            }

            public short Alarm
            {
                get { return _alarm; }
            }

            public string AlarmDescr
            {
                get { return _alarmDescr; }
            }

            //---------------------------------------------------//
            // Methods
            //---------------------------------------------------//
            private bool Connect()
            {
                // Connect either returns true or throws. The alarm fields are cleared first, so a
                // failed attempt leaves them as 0 and an empty string.
                bool result = false;
                _alarm = 0;
                _alarmDescr = "";

                try
                {
                    if (_sdk != null)
                    {
                        if (!_isConnected)
                        {
                            // On failure, _isBusy is cleared and then set again only when the SDK
                            // object is exactly of type Z3SDK and reports the printer busy. A
                            // caller that catches the exception can read IsBusy to tell a busy
                            // printer from one that could not be reached.
                            if (!_sdk.Connect(_printerAlias, _timeout))
                            {
                                _isBusy = false;

                                //---------------------------------------//
                                // 7.0: Z3 Workaround
                                //---------------------------------------//
                                if (_sdk.GetType() == typeof(EVVIFEN.MELVARIO.Z3SDK))
                                {
                                    if(_sdk.IsPrinterBusy)
                                        _isBusy = true;
                                }
                                
                                throw new ArgumentException("Connection Failed for [" + _printerAlias + "]");
                            }

                            // The alarm is read right after connecting, so Alarm reflects the
                            // printer's state at the moment of this connection.
                            _alarm = _sdk.alarm;
                            _alarmDescr = _sdk.alarmDescr;
                            result = _isConnected = true;
                        }
                        else
                        {
                            // When already connected, the alarm code and description are refreshed.
                            _alarm = _sdk.alarm;
                            _alarmDescr = _sdk.alarmDescr;
                            result = true;
                        }
                    }
                    else
                    {
                        throw new ArgumentNullException("Printer not supported");
                    }

                }
                catch (Exception ex)
                {
                    // Any failure, including the connection failure thrown above, marks the object
                    // as not connected before it is logged and rethrown.
                    _isConnected = false;
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return result;
            }
            //---------------------------------------------------//
            public void Disconnect()
            {
                try
                {
                    // The SDK is asked to disconnect only while a connection is recorded. An SDK
                    // error is logged but not rethrown, and the finally block always clears both
                    // flags, so the next Connect opens a fresh connection.
                    if (_sdk != null && _isConnected)
                    {
                        _sdk.Disconnect();
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }
                finally
                {
                    _isConnected = false;
                    _isBusy = false;
                }
            }
            //---------------------------------------------------//
            public int DiscoveryList(PRINTER_DISCOVERY_TYPE discoveryType, out ArrayList printerList)
            {
                // printerList is always a new list, even when discovery fails. The return value is
                // its count, meaning the matched printers, not the number discovered.
                printerList = new ArrayList();
                int recCount = 0;

                try
                {
                    object printers = null;
                    _sdk.GetPrinters(discoveryType, out printers);
                    
                    if (printers != null)
                    {
                        string modelID = string.Empty;
                        
                        // The filter digit comes from this object's model name, checked in the
                        // order 3, 7, 8, so a name containing "7" and no "3" gives "7". For "zpl"
                        // no digit is found and the pattern stays empty. Regex.IsMatch with an
                        // empty pattern matches any text, so every printer that accepts a
                        // connection is kept.
                        if (_model.Contains("3")) { modelID = "3"; }
                        else if (_model.Contains("7")) { modelID = "7"; }
                        else if (_model.Contains("8")) { modelID = "8"; }

                        // The SDK returns its list as an untyped object that must be a
                        // System.Array. Any other type throws InvalidCastException, which the
                        // outer handler logs and rethrows.
                        System.Array arr = (System.Array)printers;
                        recCount = arr.GetLength(0);

                        for (int i = 0; i < recCount; i++)
                        {
                            try
                            {
                                // Each candidate gets its own short connection with a timeout of 2
                                // rather than _timeout. The match is a case-insensitive search for
                                // the digit anywhere in the reported model text, so any model
                                // containing "7" matches the pattern "7".
                                if (_sdk.Connect(Convert.ToString(arr.GetValue(i)), 2F))
                                {
                                    DeviceInfoStruct deviceInfo = new DeviceInfoStruct();
                                    _sdk.GetDeviceInfo(ref deviceInfo);

                                    if (Regex.IsMatch(deviceInfo.model, modelID, RegexOptions.IgnoreCase))
                                        printerList.Add((string)arr.GetValue(i));
                                }
                            }
                            catch (Exception ex)
                            {
                                // A printer that fails during connection or info retrieval is
                                // logged and skipped, and the remaining printers are still probed.
                                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                            }
                            finally
                            {
                                // Disconnecting after every candidate also drops any connection
                                // this object held before discovery, so the next operation
                                // reconnects through Connect.
                                _sdk.Disconnect();
                                _isConnected = false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return printerList.Count;
            }
            //---------------------------------------------------//
            public void GetAvailableMemory(out MEMORY_PARAMS availableMemory)
            {
                // availableMemory is created before the SDK call because its ram and additional
                // fields are passed as out arguments. Connect leaves the printer connected after
                // this call.
                availableMemory = new MEMORY_PARAMS();

                try
                {
                    if (!Connect())
                        throw new ArgumentNullException("Unable to connect to: " + _printerAlias);

                    _sdk.GetAvailableMemory(out availableMemory.ram, out availableMemory.additional);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
            //---------------------------------------------------//
            public void SetCleaningIntervals(int feederPath, int atmPath, int transferPath)
            {
                try
                {
                    if (!Connect())
                        throw new ArgumentException("Unable to connect to: " + _printerAlias);

                    // The three interval values go to the SDK unchanged, with no range check in
                    // this layer, and the connection opened by Connect stays open afterwards.
                    _sdk.SetCleaningIntervals(feederPath, atmPath, transferPath);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }
        }
    }
}
