/*
 * Validates per-printer image settings and saves them, then loads them back, with storage handled
 * by DALPrinterImage. Add refuses a printer ID of zero or less, or one that already has a record,
 * before it creates one. GetRec accepts either an ID or a printer alias, resolves an alias through
 * DALPrinter, and fills the caller's record. Both methods log any failure as an error and rethrow
 * it.
 */
using System;

using DRAVIREX;
using GallaVo.ObroRio;

namespace GallaVo
{   
    public partial class ZBRFW
    {
        //-------------------------------------------------------------------------
        public partial class BLLPrinterImage : IDisposable
        {
            private DALPrinterImage _dal;
            //-------------------------------------------------------------------------
            public BLLPrinterImage()
            {
                // Initialises the logger before the DAL is built, so failures in later calls can
                // be written.
                InitLogger.Init();
                _dal = new DALPrinterImage();
            }
            //-------------------------------------------------------------------------
            ~BLLPrinterImage()
            {
                this.Dispose();
            }
            //-------------------------------------------------------------------------
            public void Add(PRINTER_IMAGE_PARAMS imgParams)
            {
                try
                {
                    if (imgParams.printerID <= 0)
                    {
                        throw new ArgumentException("Invalid Printer ID");
                    }
                    // Only one settings record is allowed per printer, so a second Add for the
                    // same ID throws here.
                    if (_dal.IsPrinterIDInUse(imgParams.printerID))
                    {
                        throw new ArgumentException("Printer ID [" + imgParams.printerID + "] is already in use");
                    }
                    //Create record;
                    _dal.CreateParams(imgParams);
                }
                catch (Exception ex)
                {
                    string mssg = "BLLPrinterImage:Add - Exception: " + ex.ToString();
                    Logger.WriteToLog(mssg, Logger.LogLevel.Error);
                    throw;
                }
            }
            //-------------------------------------------------------------------------
            public void GetRec(object arg, ref PRINTER_IMAGE_PARAMS rec)
            {
                try
                {
                    Int32 printerID = 0;
                    // An argument that IsInteger accepts is converted with Convert.ToInt32. Any
                    // other argument is treated as a printer alias and looked up.
                    if (arg.IsInteger())
                    {
                        printerID = Convert.ToInt32(arg);
                    }
                    else
                    {
                        using (DALPrinter dalP = new DALPrinter())
                        {
                            printerID = dalP.GetPrinterID(Convert.ToString(arg), PRINTER_FIELD.PrinterAlias);
                        }
                    }
                    // The code treats 0 as "not found", whether it came from an ID of 0 or from an
                    // alias the lookup did not match.
                    if (printerID == 0)
                    {
                        throw new ArgumentException("Printer [" + arg + "] not found");
                    }
                    //load data record;
                    _dal.GetParams(printerID, ref rec);
                }
                catch (Exception ex)
                {
                    // The caller's record is set to null before the exception goes on, so a failed
                    // call never leaves a record behind.
                    rec = null;
                    string mssg = "BLLPrinterImage:GetRec - Exception: " + ex.ToString();
                    Logger.WriteToLog(mssg, Logger.LogLevel.Error);
                    throw;
                }
            }
            //-------------------------------------------------------------------------
        }
    }
}
