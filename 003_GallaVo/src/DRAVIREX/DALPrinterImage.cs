using System;
using System.Data;
using GallaVo.ObroRio;
using ObroRio = GallaVo.ObroRio;

namespace DRAVIREX
{
  /// <summary>
  /// The Data Access Layer will contain all the database access calls required to retrieve and update relevant printer image adjustment fields.
  /// </summary>
  /// <remarks>
  /// Clients view printers as different from one another. Some printer models have similar 
  /// images and yet need different adjustment for best image quality for a particular job.
  /// The RIP software sends updated RGB values in the PJL it sends to the printer.
  /// This however is a configurable option and not all media is updated.
  /// In some cases, not all RGB values need to altered but only a few.
  /// The RIP software team manually sets values (images specific to printer) to optimal settings.
  /// These values are stored in a "file" which is currently "HardwareParams.txt".
  /// For each change in hardware, this file is updated with optimal settings manually.
  /// Some settings is Windows in this file.
  /// This change is to bring these image adjustment values into a database and can help
  /// both our RIP software and IWS to have a baseline for image adjustments.
  /// The RIP software can send the values to the printer and IWS can offer the user option
  /// to overwrite them based on client needs.
  /// The mechanism to achieve these is the database and has been titled
  /// "tblPrinterImgParams". The columns are: [PrinterID], [Brightness], [Contrast],
  /// [Saturation], [Sharpen], [Gamma], [ColorScale_R], [ColorScale_G], [ColorScale_B],
  /// [Intensity_Y], [Intensity_M], [Intensity_C], [Intensity_K], [CreateDate],
  /// [UpdtDate].
  ///
  /// Data Access methods in this class:
  /// - GetParams
  /// - CreateParams
  /// - SetField
  /// - IsPrinterIDInUse
  /// </remarks>
  internal class DALPrinterImage : DRAVIREX
  {
    /// <summary>
    /// Populates PRINTER_IMAGE_PARAMS object for a printer with image adjustment parameters in DB. Throws exception on error.
    /// </summary>
    /// <param name="printerID">Printer ID of the printer for which adjustment parameters are needed.</param>
    /// <param name="imgParams">A reference will be modified to point to an object which is populated with image adjustment parameters of the printer.</param>
    public void GetParams(int printerID, ref ObroRio.PRINTER_IMAGE_PARAMS imgParams)
    {
      try
      {
        using (DataSet ds = DataSetFill(
        String.Concat("Select * From tblPrinterImgParams Where printerID = " , printerID.ToString()), "getimageparams"))
        {
          // A null data set leaves imgParams exactly as the caller passed it, with no exception.
          if (ds != null)
          {
            // Only the first row of the first table is read; if no row matches the printer ID, the
            // row index throws inside fillParams and the exception is logged and rethrown.
            fillParams(ds, ref imgParams);
          }
        }
      }
      catch (Exception ex)
      {
        // The caller's object is marked with printer ID 0 before the exception is rethrown, so a
        // caller that catches it can tell the object was not filled.
        imgParams.printerID = 0; // zero printer
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }
    }

    /// <summary>
    /// Populates PRINTER_IMAGE_PARAMS object for a printer. Throws exception on error.
    /// </summary>
    /// <param name="ds">Dataset containing adjustment values.</param>
    /// <param name="imgParams">A reference will be modified to point to an object which is populated with image adjustment parameters of the printer.</param>
    private void fillParams(DataSet ds, ref ObroRio.PRINTER_IMAGE_PARAMS imgParams)
    {
      try
      {
        // Every value comes from row 0 of table 0, so a result with no rows throws before any
        // field is changed.
        imgParams.printerID = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["PrinterID"]);
        imgParams.brightness = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["Brightness"]);
        imgParams.contrast = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["Contrast"]);
        imgParams.saturation = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["Saturation"]);
        imgParams.sharpen = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["Sharpen"]);
        imgParams.gamma = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["Gamma"]);
        imgParams.rColorScale = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["ColorScale_R"]);
        imgParams.gColorScale = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["ColorScale_G"]);
        imgParams.bColorScale = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["ColorScale_B"]);
        imgParams.yIntensity = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["Intensity_Y"]);
        imgParams.mIntensity = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["Intensity_M"]);
        imgParams.cIntensity = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["Intensity_C"]);
        imgParams.kIntensity = Globals.ConvertDataType<int>(ds.Tables[0].Rows[0]["Intensity_K"]);
        // The dates are read as nullable DateTime and turned into text, so a null column gives an
        // empty string rather than an exception.
        imgParams.createDate = Globals.ConvertDataType<System.Nullable<DateTime>>(ds.Tables[0].Rows[0]["CreateDate"]).ToString();
        imgParams.updateDate = Globals.ConvertDataType<System.Nullable<DateTime>>(ds.Tables[0].Rows[0]["UpdtDate"]).ToString();
      }
      catch (Exception ex)
      {
        // Fields assigned before the failing column keep their new values; only the printer ID is
        // reset to 0 to mark the object as incomplete.
        imgParams.printerID = 0; // zero printer
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }
    }

    /// <summary>
    /// Creates image adjustment value table entry for new printer added in DB. Throws exception on error.
    /// </summary>
    /// <param name="imgParams">Object populated with default adjustment values when new printer is added.</param>
    /// <returns>True on success and falsw on failure.</returns>
    public bool CreateParams(ObroRio.PRINTER_IMAGE_PARAMS imgParams)
    {
      bool ret = false;
      try
      {
        // Only CreateDate is written here; UpdtDate is left for SetField to fill on the first
        // change.
        int rows = DoCmd(
            "Insert Into tblPrinterImgParams " +
            "(PrinterID,Brightness,Contrast,Saturation,Sharpen,Gamma,ColorScale_R,ColorScale_G,ColorScale_B, " +
            "Intensity_Y,Intensity_M,Intensity_C,Intensity_K,CreateDate) " +
            "Values(" +
            imgParams.printerID.ToString() + "," +
            imgParams.brightness.ToString() + "," +
            imgParams.contrast.ToString() + "," +
            imgParams.saturation.ToString() + "," +
            imgParams.sharpen.ToString() + "," +
            imgParams.gamma.ToString() + "," +
            imgParams.rColorScale.ToString() + "," +
            imgParams.gColorScale.ToString() + "," +
            imgParams.bColorScale.ToString() + "," +
            imgParams.yIntensity.ToString() + "," +
            imgParams.mIntensity.ToString() + "," +
            imgParams.cIntensity.ToString() + "," +
            imgParams.kIntensity.ToString() + "," +
            GetDateTime() + ")"
            );

        // An insert that touches no row is turned into an exception so the catch below logs it and
        // the caller never receives false.
        if (rows == 0)
        {
          throw new ArgumentException(String.Concat("ImageParams for [", imgParams.printerID, "] not added"));
        }

        ret = true;
      }
      catch (Exception ex)
      {
        ret = false;
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }
      // This point is reached only on success, so the method returns true or throws and never
      // returns false.
      return ret;
    }

    /// <summary>
    /// Sets an image adjustment value for a printer. Throws exception on error.
    /// </summary>
    /// <param name="printerID">Printer ID of the printer whose adjustment parameter is to be updated in DB.</param>
    /// <param name="field">Image adjustment field that needs to be updated.</param>
    /// <param name="value">New value for the field.</param>
    /// <returns>Number of rows affected in database.</returns>
    public int SetField(int printerID, ObroRio.PRINTER_IMAGE_FIELD field, int value)
    {
      int ret = 0;

      try
      {
        // The column name is the enum member's name, so each PRINTER_IMAGE_FIELD member must be
        // spelled like a column in tblPrinterImgParams.
        string cmd = "Update tblPrinterImgParams Set " + field.ToString() + " = ";
        cmd += value.ToString() + ",";
        // Every change also stamps UpdtDate, so the date always shows the last single-field
        // update.
        cmd += " UpdtDate = " + GetDateTime() + " Where PrinterID = " + printerID.ToString();

        // The count is returned as is; 0 means no settings row exists for this printer, and no
        // exception is raised for that.
        ret = DoCmd(cmd);
      }
      catch (Exception ex)
      {
        string errorMessage = string.Format("DALPrinterImage:SetField - printerID:{0}, field:{1}, value:{2}, Exception:{3}", printerID, field, value, ex.ToString());
        ObroRio.Logger.WriteToLog(errorMessage, ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }

    /// <summary>
    /// Indicates if image parameters are available in the database for a printer. Throws exception on error.
    /// </summary>
    /// <param name="printerID">Printer ID of the printer.</param>
    /// <returns>True if printer exists false otherwise.</returns>
    public bool IsPrinterIDInUse(int printerID)
    {
      bool ret = false;
      try
      {
        // The printer ID is compared as quoted text here, while the other queries compare it as a
        // number.
        using (DataSet ds = DataSetFill(
            "Select PrinterID From tblPrinterImgParams Where PrinterID = '" + printerID.ToString() + "'", "isprn"))
        {
          // A null data set is reported as "not in use" rather than as an error.
          if (ds != null)
          {
            if (ds.Tables[0].Rows.Count > 0)
            {
              ret = true;
            }
          }
        }
      }

      catch (Exception ex)
      {
        ret = false;
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }
  }
}
