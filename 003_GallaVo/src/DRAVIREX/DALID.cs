using System;
using System.Data;
using System.Text;
using GallaVo.ObroRio;
using ObroRio = GallaVo.ObroRio;

namespace DRAVIREX
{
  /// <summary>
  /// The Data Access Layer will contain all the database access calls required for dealing with 
  /// retrieving and updating primary key fields for various applications in the database.
  ///
  /// Data Access methods in this class:
  /// - GetID
  /// </summary>
  internal class DALID : DRAVIREX
  {
    #region Variables
    private const string tableName = "tblID";
    /// <summary>
    /// All commands target the single row with ID 1, matching rowID below.
    /// </summary>
    private readonly string whereCmd = String.Format("Where ID = {0}", rowID);
    private const string insertCmd = "Insert Into tblID (ID";
    private const string updateCmd = "Update tblID Set";

    // since there is only one ID in this table we have it as row 1
    private const int rowID = 1;
    #endregion

    /// <summary>
    /// Updates table with Max ids from all Tables. Throws exception on failure.
    /// </summary>
    internal void Update()
    {
      try
      {
        // Passing 0 makes each update below read the stored value and the current maximum from its
        // own table instead of using a supplied ID.
        int defaultIDValue = 0;

        UpdateAlertContactID(defaultIDValue);
        UpdateAlertID(defaultIDValue);
        UpdateCardID(defaultIDValue);
        UpdateGroupID(defaultIDValue);
        UpdateJobDataID(defaultIDValue);
        UpdateLogEventID(defaultIDValue);
        // UpdateLogPrinterID logs errors and returns 0 instead of throwing, so a failure there
        // does not stop the remaining updates.
        UpdateLogPrinterID(defaultIDValue);
        UpdateLogUserID(defaultIDValue);
        UpdateMediaID(defaultIDValue);
        UpdatePrinterID(defaultIDValue);
        UpdateQueueID(defaultIDValue);
        UpdateUserID(defaultIDValue);
        // The updates run one by one, and a throw from any of the others stops those after it
        // while leaving earlier ones committed.
        UpdateZPSActionID(defaultIDValue);  
      }
      catch (Exception ex)
      {
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }
    }

    /// <summary>
    /// Sets the table wth the value of the latest alert contact id. Throws exception on failure.
    /// </summary>
    /// <param name="alertContactID">New alert contact id or default value to have this routine update the entry from the database directly.</param>
    /// <returns>Records affected in table.</returns>
    internal int UpdateAlertContactID(int alertContactID)
    {
      int ret = 0;
      try
      {
        // just to be careful
        if (alertContactID <= 0)
        {
          // check if the entered value is the largest
          alertContactID = GetID("alertcontact");
          // The value stored in tblID is compared with the largest ID in the alert contact table;
          // the larger is written back.
          int newAlertContactID = 0;
          using (DALAlert dalAlert = new DALAlert())
          {
            newAlertContactID = dalAlert.GetLastAlertContactID();
          }

          // Equal values mean tblID is already current, so 0 is used to skip the write.
          if (alertContactID == newAlertContactID)
          {
            alertContactID = 0;
          }
          else
          {
            // Example: stored 40 and table maximum 45 write 45; stored 50 and maximum 45 keep 50,
            // so the stored value never goes down.
            alertContactID = Math.Max(alertContactID, newAlertContactID);
          }
        }
  
        // update the id if it was larger
        if (alertContactID > 0)
        {
          StringBuilder cmd = new StringBuilder();
          // With an empty tblID the first write inserts row 1 with only this column set; later
          // calls update that row.
          if (RowCount(tableName) <= 0)
          {
            cmd.Append(String.Format("{0}, AlertContactID) Values ({1},{2})", insertCmd, rowID, alertContactID));
          }
          else
          {
            cmd.Append(String.Format("{0} AlertContactID = {1} {2}", updateCmd, alertContactID, whereCmd));
          }
          ret = DoCmd(cmd.ToString());
        }
      }
      catch (Exception ex)
      {
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }

    /// <summary>
    /// Sets the table wth the value of the latest alert id. Throws exception on failure.
    /// </summary>
    /// <param name="alertID">New alert id or default value to have this routine update the entry from the database directly.</param>
    /// <returns>Records affected in table.</returns>
    internal int UpdateAlertID(int alertID)
    {
      int ret = 0;
      try
      {
        // just to be careful
        if (alertID <= 0)
        {
          // check if the entered value is the largest
          alertID = GetID("alert");
          int newAlertID = 0;
          using (DALAlert dalAlert = new DALAlert())
          {
            newAlertID = dalAlert.GetLastAlertID();
          }

          if (alertID == newAlertID)
          {
            alertID = 0;
          }
          else
          {
            alertID = Math.Max(alertID, newAlertID);
          }
        }
        
        // update the id if it was larger
        if (alertID > 0)
        {
          StringBuilder cmd = new StringBuilder();
          if (RowCount(tableName) <= 0)
          {
            cmd.Append(String.Format("{0}, AlertID) Values ({1},{2})", insertCmd, rowID, alertID));
          }
          else
          {
            cmd.Append(String.Format("{0} AlertID = {1} {2}", updateCmd, alertID, whereCmd));
          }
          ret = DoCmd(cmd.ToString());
        }
      }
      catch (Exception ex)
      {
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }

    /// <summary>
    /// Sets the table wth the value of the latest card id. Throws exception on failure.
    /// </summary>
    /// <param name="cardID">New card id or default value to have this routine update the entry from the database directly.</param>
    /// <returns>Records affected in table.</returns>
    internal int UpdateCardID(int cardID)
    {
      int ret = 0;
      try
      {
        // just to be careful
        if (cardID <= 0)
        {
          // check if the entered value is the largest
          cardID = GetID("card");
          int newCardID = 0;
          using (DALCard dalCard = new DALCard())
          {
            newCardID = dalCard.GetLastCardID();
          }

          if (cardID == newCardID)
          {
            cardID = 0;
          }
          else
          {
            cardID = Math.Max(cardID, newCardID);
          }
        }

        // update the id if it was larger
        if (cardID > 0)
        {
          StringBuilder cmd = new StringBuilder();
          if (RowCount(tableName) <= 0)
          {
            cmd.Append(String.Format("{0}, CardID) Values ({1},{2})", insertCmd, rowID, cardID));
          }
          else
          {
            cmd.Append(String.Format("{0} CardID = {1} {2}", updateCmd, cardID, whereCmd));
          }
          ret = DoCmd(cmd.ToString());
        }
      }
      catch (Exception ex)
      {
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }

    /// <summary>
    /// Sets the table wth the value of the latest group id. Throws exception on failure.
    /// </summary>
    /// <param name="groupID">New group id or default value to have this routine update the entry from the database directly.</param>
    /// <returns>Records affected in table.</returns>
    internal int UpdateGroupID(int groupID)
    {
      int ret = 0;
      try
      {
        // just to be careful
        if (groupID <= 0)
        {
          // check if the entered value is the largest
          groupID = GetID("group");
          int newGroupID = 0;
          using (DALPrinterGroup dalPrinterGroup = new DALPrinterGroup())
          {
            newGroupID = dalPrinterGroup.GetLastPrinterGroupID();
          }

          if (groupID == newGroupID)
          {
            groupID = 0;
          }
          else
          {
            groupID = Math.Max(groupID, newGroupID);
          }
        }

        // update the id if it was larger
        if (groupID > 0)
        {
          StringBuilder cmd = new StringBuilder();
          if (RowCount(tableName) <= 0)
          {
            cmd.Append(String.Format("{0}, GroupID) Values ({1},{2})", insertCmd, rowID, groupID));
          }
          else
          {
            cmd.Append(String.Format("{0} GroupID = {1} {2}", updateCmd, groupID, whereCmd));
          }
          ret = DoCmd(cmd.ToString());
        }
      }
      catch (Exception ex)
      {
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }

    /// <summary>
    /// Sets the table wth the value of the latest job data id. Throws exception on failure.
    /// </summary>
    /// <param name="jobDataID">New job data id or default value to have this routine update the entry from the database directly.</param>
    /// <returns>Records affected in table.</returns>
    internal int UpdateJobDataID(int jobDataID)
    {
      int ret = 0;
      try
      {
        // just to be careful
        if (jobDataID <= 0)
        {
          // check if the entered value is the largest
          jobDataID = GetID("jobdata");
          int newJobDataID = 0;
          using (DALJob dalJob = new DALJob())
          {
            newJobDataID = dalJob.GetLastJobDataID();
          }

          if (jobDataID == newJobDataID)
          {
            jobDataID = 0;
          }
          else
          {
            jobDataID = Math.Max(jobDataID, newJobDataID);
          }
        }

        // update the id if it was larger
        if (jobDataID > 0)
        {
          StringBuilder cmd = new StringBuilder();
          if (RowCount(tableName) <= 0)
          {
            cmd.Append(String.Format("{0}, JobDataID) Values ({1},{2})", insertCmd, rowID, jobDataID));
          }
          else
          {
            cmd.Append(String.Format("{0} JobDataID = {1} {2}", updateCmd, jobDataID, whereCmd));
          }
          ret = DoCmd(cmd.ToString());
        }
      }
      catch (Exception ex)
      {
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }

    /// <summary>
    /// Sets the table wth the value of the latest log event id. Throws exception on failure.
    /// </summary>
    /// <param name="logEventID">New log event id or default value to have this routine update the entry from the database directly.</param>
    /// <returns>Records affected in table.</returns>
    internal int UpdateLogEventID(int logEventID)
    {
      int ret = 0;
      try
      {
        // just to be careful
        if (logEventID <= 0)
        {
          // check if the entered value is the largest
          logEventID = GetID("logevent");
          int newLogEventID = 0;
          using (DALLog dalLog = new DALLog())
          {
            newLogEventID = dalLog.GetLastLogEventID();
          }

          if (logEventID == newLogEventID)
          {
            logEventID = 0;
          }
          else
          {
            logEventID = Math.Max(logEventID, newLogEventID);
          }
        }

        // update the id if it was larger
        if (logEventID > 0)
        {
          StringBuilder cmd = new StringBuilder();
          if (RowCount(tableName) <= 0)
          {
            cmd.Append(String.Format("{0}, LogEventID) Values ({1},{2})", insertCmd, rowID, logEventID));
          }
          else
          {
            cmd.Append(String.Format("{0} LogEventID = {1} {2}", updateCmd, logEventID, whereCmd));
          }
          ret = DoCmd(cmd.ToString());
        }
      }
      catch (Exception ex)
      {
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }

    /// <summary>
    /// Sets the table wth the value of the latest log printer id. Returns 0 on failure.
    /// </summary>
    /// <param name="logPrinterID">New log printer id or default value to have this routine update the entry from the database directly.</param>
    /// <returns>Records affected in table.</returns>
    internal int UpdateLogPrinterID(int logPrinterID)
    {
      int ret = 0;
      try
      {
        // just to be careful
        if (logPrinterID <= 0)
        {
          // check if the entered value is the largest
          logPrinterID = GetID("logprinter");
          int newLogPrinterID = 0;
          using (DALLog dalLog = new DALLog())
          {
            newLogPrinterID = dalLog.GetLastLogPrinterID();
          }

          if (logPrinterID == newLogPrinterID)
          {
            logPrinterID = 0;
          }
          else
          {
            logPrinterID = Math.Max(logPrinterID, newLogPrinterID);
          }
        }

        // update the id if it was larger
        if (logPrinterID > 0)
        {
          StringBuilder cmd = new StringBuilder();
          if (RowCount(tableName) <= 0)
          {
            cmd.Append(String.Format("{0}, LogPrinterID) Values ({1},{2})", insertCmd, rowID, logPrinterID));
          }
          else
          {
            cmd.Append(String.Format("{0} LogPrinterID = {1} {2}", updateCmd, logPrinterID, whereCmd));
          }
          ret = DoCmd(cmd.ToString());
        }
      }
      catch (Exception ex)
      {
        // Unlike the other update methods, failures here are swallowed and reported as 0 affected
        // rows.
        ret = 0;
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
      }

      return ret;
    }

    /// <summary>
    /// Sets the table wth the value of the latest log user id. Throws exception on failure.
    /// </summary>
    /// <param name="logUserID">New log user id or default value to have this routine update the entry from the database directly.</param>
    /// <returns>Records affected in table.</returns>
    internal int UpdateLogUserID(int logUserID)
    {
      int ret = 0;
      try
      {
        // just to be careful
        if (logUserID <= 0)
        {
          // check if the entered value is the largest
          logUserID = GetID("loguser");
          int newLogUserID = 0;
          using (DALLog dalLog = new DALLog())
          {
            newLogUserID = dalLog.GetLastLogUserID();
          }

          if (logUserID == newLogUserID)
          {
            logUserID = 0;
          }
          else
          {
            logUserID = Math.Max(logUserID, newLogUserID);
          }
        }

        // update the id if it was larger
        if (logUserID > 0)
        {
          StringBuilder cmd = new StringBuilder();
          if (RowCount(tableName) <= 0)
          {
            cmd.Append(String.Format("{0}, LogUserID) Values ({1},{2})", insertCmd, rowID, logUserID));
          }
          else
          {
            cmd.Append(String.Format("{0} LogUserID = {1} {2}", updateCmd, logUserID, whereCmd));
          }
          ret = DoCmd(cmd.ToString());
        }
      }
      catch (Exception ex)
      {
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }

    /// <summary>
    /// Sets the table wth the value of the latest media id. Throws exception on failure.
    /// </summary>
    /// <param name="mediaID">New media id or default value to have this routine update the entry from the database directly.</param>
    /// <returns>Records affected in table.</returns>
    internal int UpdateMediaID(int mediaID)
    {
      int ret = 0;
      try
      {
        // just to be careful
        if (mediaID <= 0)
        {
          // check if the entered value is the largest
          mediaID = GetID("media");
          int newMediaID = 0;
          using (DALMedia dalMedia = new DALMedia())
          {
            newMediaID = dalMedia.GetLastMediaID();
          }

          if (mediaID == newMediaID)
          {
            mediaID = 0;
          }
          else
          {
            mediaID = Math.Max(mediaID, newMediaID);
          }
        }

        // update the id if it was larger
        if (mediaID > 0)
        {
          StringBuilder cmd = new StringBuilder();
          if (RowCount(tableName) <= 0)
          {
            cmd.Append(String.Format("{0}, MediaID) Values ({1},{2})", insertCmd, rowID, mediaID));
          }
          else
          {
            cmd.Append(String.Format("{0} MediaID = {1} {2}", updateCmd, mediaID, whereCmd));
          }
          ret = DoCmd(cmd.ToString());
        }
      }
      catch (Exception ex)
      {
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }

    /// <summary>
    /// Sets the table wth the value of the latest printer id. Throws exception on failure.
    /// </summary>
    /// <param name="printerID">New printer id or default value to have this routine update the entry from the database directly.</param>
    /// <returns>Records affected in table.</returns>
    internal int UpdatePrinterID(int printerID)
    {
      int ret = 0;
      try
      {
        // just to be careful
        if (printerID <= 0)
        {
          // check if the entered value is the largest
          printerID = GetID("printer");
          int newPrinterID = 0;
          using (DALPrinter dalPrinter = new DALPrinter())
          {
            newPrinterID = dalPrinter.GetLastPrinterID();
          }

          if (printerID == newPrinterID)
          {
            printerID = 0;
          }
          else
          {
            printerID = Math.Max(printerID, newPrinterID);
          }
        }

        // update the id if it was larger
        if (printerID > 0)
        {
          StringBuilder cmd = new StringBuilder();
          if (RowCount(tableName) <= 0)
          {
            cmd.Append(String.Format("{0}, PrinterID) Values ({1},{2})", insertCmd, rowID, printerID));
          }
          else
          {
            cmd.Append(String.Format("{0} PrinterID = {1} {2}", updateCmd, printerID, whereCmd));
          }
          ret = DoCmd(cmd.ToString());
        }
      }
      catch (Exception ex)
      {
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }

    /// <summary>
    /// Sets the table wth the value of the latest queue id. Throws exception on failure.
    /// </summary>
    /// <param name="queueID">New queue id or default value to have this routine update the entry from the database directly.</param>
    /// <returns>Records affected in table.</returns>
    internal int UpdateQueueID(int queueID)
    {
      int ret = 0;
      try
      {
        // just to be careful
        if (queueID <= 0)
        {
          // check if the entered value is the largest
          queueID = GetID("queue");
          int newQueueID = 0;
          using (DALQueue dalQueue = new DALQueue())
          {
            newQueueID = dalQueue.GetLastQueueID();
          }

          if (queueID == newQueueID)
          {
            queueID = 0;
          }
          else
          {
            queueID = Math.Max(queueID, newQueueID);
          }
        }

        // update the id if it was larger
        if (queueID > 0)
        {
          StringBuilder cmd = new StringBuilder();
          if (RowCount(tableName) <= 0)
          {
            cmd.Append(String.Format("{0}, QueueID) Values ({1},{2})", insertCmd, rowID, queueID));
          }
          else
          {
            cmd.Append(String.Format("{0} QueueID = {1} {2}", updateCmd, queueID, whereCmd));
          }
          ret = DoCmd(cmd.ToString());
        }
      }
      catch (Exception ex)
      {
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }

    /// <summary>
    /// Sets the table wth the value of the latest user id. Throws exception on failure.
    /// </summary>
    /// <param name="userID">New user id or default value to have this routine update the entry from the database directly.</param>
    /// <returns>Records affected in table.</returns>
    internal int UpdateUserID(int userID)
    {
      int ret = 0;
      try
      {
        // just to be careful
        if (userID <= 0)
        {
          // check if the entered value is the largest
          userID = GetID("user");
          int newUserID = 0;
          using (DALUser dalUser = new DALUser())
          {
            newUserID = dalUser.GetLastUserID();
          }

          if (userID == newUserID)
          {
            userID = 0;
          }
          else
          {
            userID = Math.Max(userID, newUserID);
          }
        }

        // update the id if it was larger
        if (userID > 0)
        {
          StringBuilder cmd = new StringBuilder();
          if (RowCount(tableName) <= 0)
          {
            cmd.Append(String.Format("{0}, UserID) Values ({1},{2})", insertCmd, rowID, userID));
          }
          else
          {
            cmd.Append(String.Format("{0} UserID = {1} {2}", updateCmd, userID, whereCmd));
          }
          ret = DoCmd(cmd.ToString());
        }
      }
      catch (Exception ex)
      {
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }

    /// <summary>
    /// Sets the table wth the value of the latest zps action id. Throws exception on failure.
    /// </summary>
    /// <param name="zpsActionID">New zps action id or default value to have this routine update the entry from the database directly.</param>
    /// <returns>Records affected in table.</returns>
    internal int UpdateZPSActionID(int zpsActionID)
    {
      int ret = 0;
      try
      {
        // just to be careful
        if (zpsActionID <= 0)
        {
          // check if the entered value is the largest
          zpsActionID = GetID("zpsactionid");
          int newZPSActionID = 0;
          using (DALJob dalJob = new DALJob())
          {
            newZPSActionID = dalJob.GetLastZPSActionID();
          }

          if (zpsActionID == newZPSActionID)
          {
            zpsActionID = 0;
          }
          else
          {
            zpsActionID = Math.Max(zpsActionID, newZPSActionID);
          }
        }

        // update the id if it was larger
        if (zpsActionID > 0)
        {
          StringBuilder cmd = new StringBuilder();
          if (RowCount(tableName) <= 0)
          {
            cmd.Append(String.Format("{0}, ZPSActionID) Values ({1},{2})", insertCmd, rowID, zpsActionID));
          }
          else
          {
            cmd.Append(String.Format("{0} ZPSActionID = {1} {2}", updateCmd, zpsActionID, whereCmd));
          }
          ret = DoCmd(cmd.ToString());
        }
      }
      catch (Exception ex)
      {
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }

    /// <summary>
    /// Get latest id from the table based on table type. Throws exception on failure.
    /// </summary>
    /// <param name="idType">The table for which the next id to use is being requested by the application.</param>
    /// <returns>Max id for the input table.</returns>
    internal int GetID(string idType)
    {
      int ret = 0;
      try
      {
        string fieldToSelect = string.Empty;
        // The type name is matched case-insensitively; a null idType throws here and is logged and
        // rethrown.
        switch (idType.ToLower())
        {
          case "alertcontact":
            fieldToSelect = "AlertContactID";
            break;
          case "alert":
            fieldToSelect = "AlertID";
            break;
          case "card":
            fieldToSelect = "CardID";
            break;
          case "group":
            fieldToSelect = "GroupID";
            break;
          case "jobdata":
            fieldToSelect = "JobDataID";
            break;
          case "logevent":
            fieldToSelect = "LogEventID";
            break;
          case "logprinter":
            fieldToSelect = "LogPrinterID";
            break;
          case "loguser":
            fieldToSelect = "LogUserID";
            break;
          case "media":
            fieldToSelect = "MediaID";
            break;
          case "printer":
            fieldToSelect = "PrinterID";
            break;
          case "queue":
            fieldToSelect = "QueueID";
            break;
          case "user":
            fieldToSelect = "UserID";
            break;
          case "zpsactionid":
            fieldToSelect = "ZPSActionID";
            break;
          // An unknown type leaves the field empty, so the query becomes "Max()" and the database
          // rejects it, which is then rethrown.
          default:
            break;
        }

        // Max over the single row returns that row's value, or a NULL when tblID is empty.
        using (DataSet ds = DataSetFill(String.Format("Select Max({0}) As m From tblID", fieldToSelect), "gnpid"))
        {
          if (ds != null)
          {
            // A null data set leaves the result at 0, which callers treat like an empty table.
            ret = ObroRio.Globals.ConvertDataType<int>(ds.Tables[0].Rows[0][0]);
          }
        }
      }
      catch (Exception ex)
      {
        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
        throw;
      }

      return ret;
    }
  }
}
