/*
 * Validates and stores per-printer image adjustments through the data-access object _dal:
 * brightness, contrast, saturation, sharpening, gamma, RGB color scale and YMCK intensity. Each
 * public setter checks its value against a fixed range and resolves the printer with getPrinterID,
 * from either an integer ID or an alias string. It then writes one field per value with
 * _dal.SetField, treating a return of 0 as failure. Every setter logs any exception with its own
 * method name and rethrows it, so callers still see the original error. getPrinterID is the one
 * member that swallows its own exceptions, reporting failure as 0. Dispose releases _dal and
 * clears the reference.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace GallaVo
{
    public partial class ZBRFW
    {
        public partial class BLLPrinterImage : IDisposable
        {
            /// <summary>
            /// Accepts -25 through 25 inclusive. For example, 25 is stored, while 26 throws
            /// ArgumentOutOfRangeException before the printer is looked up or anything is written.
            /// </summary>
            public void SetBrightness(object arg, int brightness)
            {
                try
                {
                    if ((brightness < -25) || (brightness > 25))
                    {
                        throw new ArgumentOutOfRangeException("brightness", "Value must be between -25 and 25.");
                    }

                    // getPrinterID runs here, after the range check. A SetField result of 0 is
                    // turned into a generic Exception so that a rejected write is not silent.
                    if (_dal.SetField(getPrinterID(arg), ObroRio.PRINTER_IMAGE_FIELD.Brightness, brightness) == 0)
                    {
                        throw new Exception("SetBrightness failed.");
                    }
                }
                catch (Exception e)
                {
                    // This catch also receives the method's own validation exceptions.
                    // e.ToString() records the type, message and stack trace, and the bare throw
                    // keeps the original stack for the caller.
                    string msg = "BLLPrinterImage:SetBrightness - Exception: " + e.ToString();
                    ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Uses the same validate, resolve, write, log-and-rethrow sequence as SetBrightness,
            /// on the Contrast field with the -25 to 25 range.
            /// </summary>
            public void SetContrast(object arg, int contrast)
            {
                try
                {
                    if ((contrast < -25) || (contrast > 25))
                    {
                        throw new ArgumentOutOfRangeException("contrast", "Value must be between -25 and 25.");
                    }

                    if (_dal.SetField(getPrinterID(arg), ObroRio.PRINTER_IMAGE_FIELD.Contrast, contrast) == 0)
                    {
                        throw new Exception("SetContrast failed.");
                    }
                }
                catch (Exception e)
                {
                    string msg = "BLLPrinterImage:SetContrast - Exception: " + e.ToString();
                    ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Uses the same sequence on the Saturation field, with the range -25 to 25.
            /// </summary>
            public void SetSaturation(object arg, int saturation)
            {
                try
                {
                    if ((saturation < -25) || (saturation > 25))
                    {
                        throw new ArgumentOutOfRangeException("saturation", "Value must be between -25 and 25.");
                    }

                    if (_dal.SetField(getPrinterID(arg), ObroRio.PRINTER_IMAGE_FIELD.Saturation, saturation) == 0)
                    {
                        throw new Exception("SetSaturation failed.");
                    }
                }
                catch (Exception e)
                {
                    string msg = "BLLPrinterImage:SetSaturation - Exception: " + e.ToString();
                    ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Unlike the other single-value setters, sharpening runs from 0 through 100 and cannot
            /// be negative. -1 and 101 both throw, while 0 and 100 are written to the Sharpen
            /// field.
            /// </summary>
            public void SetSharpening(object arg, int sharpness)
            {
                try
                {
                    if ((sharpness < 0) || (sharpness > 100))
                    {
                        throw new ArgumentOutOfRangeException("sharpness", "Value must be between 0 and 100.");
                    }

                    if (_dal.SetField(getPrinterID(arg), ObroRio.PRINTER_IMAGE_FIELD.Sharpen, sharpness) == 0)
                    {
                        throw new Exception("SetSharpening failed.");
                    }
                }
                catch (Exception e)
                {
                    string msg = "BLLPrinterImage:SetSharpening - Exception: " + e.ToString();
                    ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Uses the same sequence on the Gamma field, with the range -25 to 25.
            /// </summary>
            public void SetGamma(object arg, int gamma)
            {
                try
                {
                    if ((gamma < -25) || (gamma > 25))
                    {
                        throw new ArgumentOutOfRangeException("gamma", "Value must be between -25 and 25.");
                    }

                    if (_dal.SetField(getPrinterID(arg), ObroRio.PRINTER_IMAGE_FIELD.Gamma, gamma) == 0)
                    {
                        throw new Exception("SetGamma failed.");
                    }
                }
                catch (Exception e)
                {
                    string msg = "BLLPrinterImage:SetGamma - Exception: " + e.ToString();
                    ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Each channel is optional: null leaves that channel's stored value untouched, so
            /// SetColorScale(p, 5, null, null) writes only ColorScale_R. Channels are handled in
            /// red, green, blue order and validated one at a time. An out-of-range green therefore
            /// stops the call after red has already been written.
            /// </summary>
            public void SetColorScale(object arg, int? red, int? green, int? blue)
            {
                try
                {
                    // The printer is resolved once, before any range check, and the same ID is
                    // used for all three writes.
                    int printerID = getPrinterID(arg);

                    if (red != null)
                    {
                        if ((red < -25) || (red > 25))
                        {
                            throw new ArgumentOutOfRangeException("red", "Value must be between -25 and 25.");
                        }

                        // The cast cannot fail here because the null case was excluded just above.
                        if (_dal.SetField(printerID, ObroRio.PRINTER_IMAGE_FIELD.ColorScale_R, (int)red) == 0)
                        {
                            throw new Exception("SetColorScale 'red' failed.");
                        }
                    }

                    if (green != null)
                    {
                        if ((green < -25) || (green > 25))
                        {
                            throw new ArgumentOutOfRangeException("green", "Value must be between -25 and 25.");
                        }

                        if (_dal.SetField(printerID, ObroRio.PRINTER_IMAGE_FIELD.ColorScale_G, (int)green) == 0)
                        {
                            throw new Exception("SetColorScale 'green' failed.");
                        }
                    }

                    if (blue != null)
                    {
                        if ((blue < -25) || (blue > 25))
                        {
                            throw new ArgumentOutOfRangeException("blue", "Value must be between -25 and 25.");
                        }

                        if (_dal.SetField(printerID, ObroRio.PRINTER_IMAGE_FIELD.ColorScale_B, (int)blue) == 0)
                        {
                            throw new Exception("SetColorScale 'blue' failed.");
                        }
                    }
                }
                catch (Exception e)
                {
                    string msg = "BLLPrinterImage:SetColorScale - Exception: " + e.ToString();
                    ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Only printers whose model string matches ZXP_SERIES_3 are accepted; other models
            /// throw before any value is checked or written. The four channels are optional and
            /// processed in yellow, magenta, cyan, black order, each in the range -100 to 100. As
            /// in SetColorScale, a failing later channel leaves earlier ones already written.
            /// </summary>
            public void SetIntensity(object arg, int? yellow, int? magenta, int? cyan, int? monoK)
            {

                try
                {
                    int printerID = getPrinterID(arg);
                    // The BLLPrinter is created only for the model lookup and is disposed by the
                    // using block before any field is written.
                    using (BLLPrinter bllPrinter = new BLLPrinter())
                    {
                        // Regex.IsMatch finds the pattern anywhere in the model string, so any
                        // model name containing ZXP_SERIES_3 passes, not only an exact match.
                        if (Regex.IsMatch(bllPrinter.GetModel(bllPrinter.GetPrinterAlias(printerID)), @"ZXP_SERIES_3") == false)
                        {
                            throw new ArgumentException("arg", string.Format("Printer model not supported"));
                        }
                    }

                    // Intensity uses a wider range than the other adjustments: -100 through 100.
                    if (yellow != null)
                    {
                        if ((yellow < -100) || (yellow > 100))
                        {
                            throw new ArgumentOutOfRangeException("yellow", "Value must be between -100 and 100.");
                        }

                        if (_dal.SetField(printerID, ObroRio.PRINTER_IMAGE_FIELD.Intensity_Y, (int)yellow) == 0)
                        {
                            throw new Exception("SetIntensity 'yellow' failed.");
                        }
                    }

                    if (magenta != null)
                    {
                        if ((magenta < -100) || (magenta > 100))
                        {
                            throw new ArgumentOutOfRangeException("magenta", "Value must be between -100 and 100.");
                        }

                        if (_dal.SetField(printerID, ObroRio.PRINTER_IMAGE_FIELD.Intensity_M, (int)magenta) == 0)
                        {
                            throw new Exception("SetIntensity 'magenta' failed.");
                        }
                    }

                    if (cyan != null)
                    {
                        if ((cyan < -100) || (cyan > 100))
                        {
                            throw new ArgumentOutOfRangeException("cyan", "Value must be between -100 and 100.");
                        }

                        if (_dal.SetField(printerID, ObroRio.PRINTER_IMAGE_FIELD.Intensity_C, (int)cyan) == 0)
                        {
                            throw new Exception("SetIntensity 'cyan' failed.");
                        }
                    }

                    if (monoK != null)
                    {
                        if ((monoK < -100) || (monoK > 100))
                        {
                            throw new ArgumentOutOfRangeException("monoK", "Value must be between -100 and 100.");
                        }

                        if (_dal.SetField(printerID, ObroRio.PRINTER_IMAGE_FIELD.Intensity_K, (int)monoK) == 0)
                        {
                            throw new Exception("SetIntensity 'monoK' failed.");
                        }
                    }
                }
                catch (Exception e)
                {
                    string msg = "BLLPrinterImage:SetIntensity - Exception: " + e.ToString();
                    ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Resolves the caller's printer argument to a numeric ID. An integer-like argument is
            /// used directly, and anything else is treated as an alias and looked up. Failure is
            /// logged and reported as 0 rather than thrown.
            /// </summary>
            private int getPrinterID(object arg)
            {
                int printerID = 0;

                try
                {
                    if (ObroRio.Globals.IsInteger(arg) == true)
                    {
                        printerID = Convert.ToInt32(arg);
                    }
                    else
                    {
                        using (DRAVIREX.DALPrinter dalPrinter = new DRAVIREX.DALPrinter())
                        {
                            // The argument is cast to string. A value that is neither integer-like
                            // nor a string throws InvalidCastException, which the catch below
                            // turns into a return of 0.
                            printerID = dalPrinter.GetPrinterID((string)arg, ObroRio.PRINTER_FIELD.PrinterAlias);
                        }
                    }

                    // 0 marks an unknown printer, whether it comes from the alias lookup or from
                    // an integer argument of 0. The exception thrown here only feeds the logging
                    // in the catch.
                    if (printerID == 0)
                    {
                        throw new ArgumentException("Printer [" + arg + "] not found");
                    }
                }
                catch (Exception e)
                {
                    // Exceptions stop here. The method returns 0 instead of rethrowing, so callers
                    // get a 0 ID rather than an error from this step.
                    printerID = 0;
                    string msg = "BLLPrinterImage:getPrinterID - Exception: " + e.ToString();
                    ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Error);
                }

                return printerID;
            }

            /// <summary>
            /// Disposes _dal and then sets it to null, so a second Dispose call does nothing.
            /// GC.SuppressFinalize tells the runtime not to run this object's finalizer.
            /// </summary>
            public void Dispose()
            {
                if (_dal != null)
                {
                    _dal.Dispose();
                    _dal = null;
                }

                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// The explicit interface implementation forwards to the public Dispose, so both entry
            /// points release _dal the same way.
            /// </summary>
            void IDisposable.Dispose()
            {
                this.Dispose();
                System.GC.SuppressFinalize(this);
            }
        }
    }
}
