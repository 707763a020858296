/*
 * Business-layer job operations: cancelling an active print job, clearing a printer error,
 * refreshing a job's status from the device, and reading job records and lists from the data
 * layer. The device-facing methods share one pattern: load the stored print-job record through
 * _DAL, require a non-zero printerActionID and a printer alias, resolve the model through
 * BLLPrinter, pick an SDK object for that model, use it, and dispose it in finally.
 * UpdatePrintJobStatus is the hub, since it copies device status into the record and persists it.
 * cancelActivePrintJob calls it both before deciding and after cancelling. The list methods copy
 * the first table of a DataSet into struct arrays and return the row count.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Threading;

using DRAVIREX;

namespace GallaVo
{
    public partial class ZBRFW
    {
        public partial class BLLJob : IDisposable
        {
            /// <summary>
            /// Cancels a job on its printer unless the job has reached a late stage. Returns true
            /// only when the cancel is accepted: for Z8SDK, once Connect succeeds and CancelJob
            /// returns; for the other SDKs, once the refreshed status reads as cancelled or alarm.
            /// pRec carries the caller's last known status. Any exception is logged and rethrown
            /// after the SDK is disposed. A false return therefore means too late, a failed
            /// connect, or an unconfirmed cancel.
            /// </summary>
            private bool cancelActivePrintJob(int zpsActionID, ObroRio.PRINT_JOB_REC pRec, bool byUser)
            {
                EVVIFEN.IZBRSDK sdk = null;
                bool bResult = false;

                try
                {
                    // The stored record supplies the device-side printerActionID and alias. It is
                    // kept apart from pRec, so those ids always come from storage even when pRec
                    // is replaced by a refreshed copy.
                    ObroRio.PRINT_JOB_REC rec = new ObroRio.PRINT_JOB_REC();
                    _DAL.GetPrintJobRec(zpsActionID, ref rec);

                    if (rec.printerActionID == 0)
                        throw new ArgumentException("No Printer Action ID");

                    if (String.IsNullOrEmpty(rec.printerAlias))
                        throw new ArgumentException("No Printer Alias");

                    // With no status from the caller, or when a user asked for the cancel, the
                    // decision below uses a fresh device status. UpdatePrintJobStatus also writes
                    // that status back to storage.
                    if (pRec == null || byUser)
                    {
                        pRec = new ObroRio.PRINT_JOB_REC();
                        UpdatePrintJobStatus(zpsActionID, ref pRec);
                    }

                    string szData = String.Format("BLLJob:cancelActivePrintJob - zpsActionID:{0}, printingStatus:{1}, cardPosition:{2}, errorCode:{3}, byUser:{4}",
                        zpsActionID, pRec.printingStatus, pRec.cardPosition, pRec.errorCode, byUser);

                    ObroRio.Logger.WriteToLog(szData, ObroRio.Logger.LogLevel.Debug);

                    // The cancel goes ahead when the card is outside the transfer, eject and
                    // laminate stages and the status is not cleaning_up or done_ok, or whenever
                    // errorCode is above zero. For example, cardPosition "laminating" with
                    // errorCode 0 is too late, while the same position with errorCode 5 proceeds.
                    // Matching is case-sensitive substring matching. A null cardPosition or
                    // printingStatus makes Regex.IsMatch throw, and the catch logs and rethrows
                    // it.
                    if ((!Regex.IsMatch(pRec.cardPosition, "(transferring|ejecting_eject|laminate|laminating)")
                        && !Regex.IsMatch(pRec.printingStatus, "(cleaning_up|done_ok)"))
                        || pRec.errorCode > 0)
                    {
                        String model = String.Empty;
                        // The model comes from the printer alias, not from the job's queue. An
                        // empty model is rejected just below.
                        using (var blPrinter = new BLLPrinter())
                            model = blPrinter.GetModel(rec.printerAlias);

                        szData = String.Format("BLLJob:cancelActivePrintJob - model:{0}, zpsActionID:{1}", model, zpsActionID);
                        ObroRio.Logger.WriteToLog(szData, ObroRio.Logger.LogLevel.Debug);

                        if (!String.IsNullOrEmpty(model))
                        {
                            // Only the listed model strings produce an SDK object. The first two
                            // share Z8SDK.
                            switch (model)
                            {
                                case "ZXP_SERIES_7":
                                case "ZXP_SERIES_8":
                                    sdk = new EVVIFEN.MELVARIO.Z8SDK();
                                    break;
                                case "ZXP_SERIES_3":
                                    sdk = new EVVIFEN.MELVARIO.Z3SDK();
                                    break;
                                case "ZPL":
                                    sdk = new EVVIFEN.MELVARIO.ZPLSDK();
                                    break;
                            }
                        }
                        else
                            throw new ArgumentException("Unknown printer model.");

                        szData = String.Format("BLLJob:cancelActivePrintJob - printerAlias:{0}, printerActionID:{1}", rec.printerAlias, rec.printerActionID);
                        ObroRio.Logger.WriteToLog(szData, ObroRio.Logger.LogLevel.Debug);

                        // Only Z8SDK needs an explicit Connect here. The other SDK types go
                        // straight to CancelJob.
                        if (sdk.GetType() == typeof(EVVIFEN.MELVARIO.Z8SDK))
                        {
                            if (sdk.Connect(rec.printerAlias, 2f))
                            {
                                sdk.CancelJob(rec.printerActionID, byUser);

                                // This receives the status from before the cancel, because pRec is
                                // only replaced on the next line.
                                processDeleteAfterFlag(zpsActionID, pRec.printingStatus, byUser);

                                pRec = new ObroRio.PRINT_JOB_REC();
                                UpdatePrintJobStatus(zpsActionID, ref pRec);
                                // The delete date is set only after the post-cancel status has
                                // been fetched and stored.
                                _DAL.SetDate(zpsActionID, ObroRio.JOB_DATE.DeleteDate);
                                bResult = true;
                            }
                            else
                            {
                                szData = String.Format("BLLJob:cancelActivePrintJob - connect to {0} failed", rec.printerAlias);
                                ObroRio.Logger.WriteToLog(szData, ObroRio.Logger.LogLevel.Debug);
                            }
                        }
                        else
                        {
                            // On this path success is not assumed. The status is re-read, and only
                            // a canceled, cancelled or alarm status, matched ignoring case, sets
                            // the delete date, runs the delete-after handling with the new status,
                            // and returns true.
                            sdk.CancelJob(rec.printerActionID, byUser);
                            pRec = new ObroRio.PRINT_JOB_REC();
                            UpdatePrintJobStatus(zpsActionID, ref pRec);
                            if (Regex.IsMatch(pRec.printingStatus, "(canceled|cancelled|alarm)", RegexOptions.IgnoreCase))
                            {
                                _DAL.SetDate(zpsActionID, ObroRio.JOB_DATE.DeleteDate);
                                processDeleteAfterFlag(zpsActionID, pRec.printingStatus, byUser);

                                bResult = true;
                            }
                        }

                    }
                    else
                        ObroRio.Logger.WriteToLog(String.Format("BLLJob:cancelActivePrintJob - Too late to cancel job:{0}", zpsActionID), ObroRio.Logger.LogLevel.Debug);
                }
                catch (Exception ex)
                {
                    string szError = String.Format("BLLJob:cancelActivePrintJob - zpsActionID:{0}, Error:{1}", zpsActionID, ex.ToString());
                    ObroRio.Logger.WriteToLog(szError, ObroRio.Logger.LogLevel.Error);
                    // The rethrow keeps the original stack. The finally block still disposes the
                    // SDK first.
                    throw;
                }
                finally
                {
                    // The SDK is disposed on every exit, including the too-late branch where none
                    // was created.
                    if (sdk != null)
                    {
                        sdk.Dispose();
                        sdk = null;
                    }
                }

                return bResult;
            }

            /// <summary>
            /// Clears the job's start, status and delete dates in that order, then deletes its
            /// print-job row through _DAL. The steps are not wrapped together, so a failure partway
            /// leaves the earlier ones done. The error is then logged and rethrown.
            /// </summary>
            internal void ReschedulePrintJob(int zpsActionID)
            {
                try
                {
                    ObroRio.Logger.WriteToLog(String.Format("BLLJob:ReschedulePrintJob - zpsActionID:{0}", zpsActionID), ObroRio.Logger.LogLevel.Info);

                    _DAL.ClearDate(zpsActionID, ObroRio.JOB_DATE.StartDate);
                    _DAL.ClearDate(zpsActionID, ObroRio.JOB_DATE.StatusDate);
                    _DAL.ClearDate(zpsActionID, ObroRio.JOB_DATE.DeleteDate);
                    _DAL.DeletePrintJob(zpsActionID);
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Sends a clear-error command to the printer that holds the job. It uses the same
            /// record checks and model-to-SDK selection as cancelActivePrintJob. Unlike most
            /// methods here, it logs and swallows every exception, so the caller gets no signal
            /// that the clear failed.
            /// </summary>
            public void ClearError(int zpsActionID)
            {
                EVVIFEN.IZBRSDK sdk = null;

                try
                {
                    ObroRio.PRINT_JOB_REC rec = new ObroRio.PRINT_JOB_REC();
                    _DAL.GetPrintJobRec(zpsActionID, ref rec);

                    if (rec.printerActionID == 0)
                        throw new ArgumentException("No Printer Action ID");

                    if (String.IsNullOrEmpty(rec.printerAlias))
                        throw new ArgumentException("No Printer Alias");

                    String model = String.Empty;
                    using (var blPrinter = new ZBRFW.BLLPrinter())
                        model = blPrinter.GetModel(rec.printerAlias);

                    if (!String.IsNullOrEmpty(model))
                    {
                        switch (model)
                        {
                            case "ZXP_SERIES_7":
                            case "ZXP_SERIES_8":
                                sdk = new EVVIFEN.MELVARIO.Z8SDK();
                                break;
                            case "ZXP_SERIES_3":
                                sdk = new EVVIFEN.MELVARIO.Z3SDK();
                                break;
                            case "ZPL":
                                sdk = new EVVIFEN.MELVARIO.ZPLSDK();
                                break;
                        }
                    }
                    else
                        throw new ArgumentException("Unknown printer model.");

                    // Here every SDK type is connected first, unlike the status and cancel paths,
                    // which connect only for Z8SDK. A failed connect is logged at debug level
                    // only.
                    if (sdk.Connect(rec.printerAlias, 2f))
                        sdk.ClearError();
                    else
                    {
                        var szData = String.Format("BLLJob:ClearError - connect to {0} failed", rec.printerAlias);
                        ObroRio.Logger.WriteToLog(szData, ObroRio.Logger.LogLevel.Debug);
                    }
                }
                catch (Exception ex)
                {
                    var szError = String.Format("BLLJob:ClearError - zpsActionID:{0}, Error:{1}", zpsActionID, ex.ToString());
                    ObroRio.Logger.WriteToLog(szError, ObroRio.Logger.LogLevel.Error);
                }
                finally
                {
                    if (sdk != null)
                    {
                        sdk.Dispose();
                        sdk = null;
                    }
                }
            }

            /// <summary>
            /// Returns the data layer's count of active jobs for the alias unchanged. Errors are
            /// logged and rethrown.
            /// </summary>
            public int GetActiveJobsForPrinter(string printerAlias)
            {
                int nResult = 0;
                try
                {
                    nResult = _DAL.GetActiveJobsForPrinter(printerAlias);
                }
                catch (Exception ex)
                {
                    nResult = 0;
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }

                return nResult;
            }

            /// <summary>
            /// Thin wrapper that fills rec through _DAL and adds error logging before rethrowing.
            /// </summary>
            public void GetJobRec(int zpsActionID, ref ObroRio.JOB_REC rec)
            {
                try
                {
                    _DAL.GetJobRec(zpsActionID, ref rec);
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Same wrapper for the print-job record. Unlike UpdatePrintJobStatus, it reads storage
            /// only and never contacts the device.
            /// </summary>
            public void GetPrintJobRec(int zpsActionID, ref ObroRio.PRINT_JOB_REC jRec)
            {
                try
                {
                    _DAL.GetPrintJobRec(zpsActionID, ref jRec);
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Picks the next queue through DALQueue, then the next job in it. A queue id of 0
            /// means nothing to do, and the outputs keep their initial 0 and empty values. The
            /// outputs are assigned before the try so they are always set. The queue's check date
            /// is updated whenever a queue was chosen, even if no job id came back.
            /// </summary>
            public void GetNextJob(out int zpsActionID, out string queueName)
            {
                zpsActionID = 0;
                queueName = string.Empty;
                try
                {
                    int queueID = 0;

                    using (DALQueue dalQueue = new DALQueue())
                    { 
                        // dalQueue stays open inside this using block because the queue-name
                        // fallback below needs it.
                        queueID = dalQueue.GetNextQueue();

                        if (queueID != 0)
                        {
                            _DAL.GetNextJob(queueID, out zpsActionID, out queueName);

                            if (String.IsNullOrEmpty(queueName))
                                queueName = dalQueue.GetQueueName(queueID); // fallback when _DAL.GetNextJob returned no queue name

                            // By this point queueName is the value from _DAL or from the fallback,
                            // and that value is passed to UpdateCheckDate.
                            using (var blQueue = new BLLQueue())
                            {
                                blQueue.UpdateCheckDate(queueName);
                            }
                        }                        
                    }

                    String szData = String.Format("BLLJob:GetNextJob - zpsActionID:{0}", zpsActionID);
                    ObroRio.Logger.WriteToLog(szData, ObroRio.Logger.LogLevel.Debug);
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Copies the status fields of the stored print-job record into jobStatus without
            /// contacting the printer. The values are whatever was last stored, for example by
            /// UpdatePrintJobStatus.
            /// </summary>
            public void GetJobStatus(int zpsActionID, ref ObroRio.JOB_STATUS jobStatus)
            {
                try
                {
                    ObroRio.PRINT_JOB_REC rec = new ObroRio.PRINT_JOB_REC();

                    _DAL.GetPrintJobRec(zpsActionID, ref rec);

                    jobStatus.errorCode = rec.errorCode;
                    jobStatus.cardPosition = rec.cardPosition;
                    jobStatus.copiesCompleted = rec.copiesCompleted;
                    jobStatus.copiesRequested = rec.copiesRequested;
                    jobStatus.printingStatus = rec.printingStatus;
                    jobStatus.magStatus = rec.magStatus;
                    jobStatus.contactStatus = rec.contactStatus;
                    jobStatus.contactlessStatus = rec.contactlessStatus;
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Returns the next action id exactly as the data layer produces it. Errors are logged
            /// and rethrown.
            /// </summary>
            public int GetNextZPSActionID()
            {
                int nResult = 0;

                try
                {
                    nResult = _DAL.GetNextZPSActionID();
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }

                return nResult;
            }

            /// <summary>
            /// Resolves a model through the job's queue record, unlike the device methods, which
            /// resolve it from the printer alias. Any failure is logged and yields an empty string,
            /// so callers cannot tell a failure from a queue with no model.
            /// </summary>
            private string getModel(int zpsActionID)
            {
                string result = string.Empty;

                try
                {
                    ObroRio.JOB_REC rec = new ObroRio.JOB_REC();
                    this.GetJobRec(zpsActionID, ref rec);
                    using (var bl = new BLLQueue())
                    {
                        ObroRio.QUEUE_REC qRec = new ObroRio.QUEUE_REC();
                        bl.GetRec(rec.queueName, ref qRec);
                        result = qRec.model;
                    }
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    result = string.Empty;
                }

                return result;
            }

            /// <summary>
            /// Interlocked.Exchange writes 1 atomically with a full memory fence. Nothing in this
            /// file resets the flag.
            /// </summary>
            public void SetRollbackRequiredFlag()
            {
                Interlocked.Exchange(ref _rollbackRequired, 1);             
            }
           
            /// <summary>
            /// Pass-through to the data layer, with error logging and rethrow.
            /// </summary>
            public void UpdateDeleteJobFlag(int zpsActionID)
            {
                try
                {
                    _DAL.UpdateDeleteJobFlag(zpsActionID);
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Pass-through that stores the new priority level. Errors are logged and rethrown.
            /// </summary>
            public void UpdateJobPriority(int zpsActionID, short priorityLevel)
            {
                try
                {
                    _DAL.UpdateJobPriority(zpsActionID, priorityLevel);
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Refreshes a job's status from its printer and persists it. printJobRec is first
            /// filled from storage, which supplies the action id and alias. The device status then
            /// overwrites the status fields, and the result is saved with UpdatePrintJobStatusRec.
            /// The caller's record is updated through the ref parameter. When the device reports
            /// that the action id is unknown, the job is deleted if it had not already finished.
            /// </summary>
            public void UpdatePrintJobStatus(int zpsActionID, ref ObroRio.PRINT_JOB_REC printJobRec)
            {
                EVVIFEN.IZBRSDK sdk = null;

                try
                {
                    // Fields the device does not report keep their stored values in printJobRec.
                    _DAL.GetPrintJobRec(zpsActionID, ref printJobRec);

                    if (printJobRec.printerActionID == 0)
                        throw new ArgumentException("No Printer Action ID");

                    if (String.IsNullOrEmpty(printJobRec.printerAlias))
                        throw new ArgumentException("No Printer Alias");

                    string szModel = string.Empty;
                    using (var blPrinter = new ZBRFW.BLLPrinter())
                        szModel = blPrinter.GetModel(printJobRec.printerAlias);

                    string szData = String.Format("BLLJob:UpdatePrintJobStatus - Device Model: {0}", szModel);
                    ObroRio.Logger.WriteToLog(szData, ObroRio.Logger.LogLevel.Debug);

                    if (!String.IsNullOrEmpty(szModel))
                    {
                        switch (szModel)
                        {
                            case "ZXP_SERIES_7":
                            case "ZXP_SERIES_8":
                                sdk = new EVVIFEN.MELVARIO.Z8SDK();
                                break;
                            case "ZXP_SERIES_3":
                                sdk = new EVVIFEN.MELVARIO.Z3SDK();
                                break;
                            case "ZPL":
                                sdk = new EVVIFEN.MELVARIO.ZPLSDK();
                                break;
                        }
                    }
                    else
                        throw new ArgumentException("Unknown printer model.");

                    EVVIFEN.JobStatusStruct jobStatusStruct = null;

                    // For Z8SDK a failed Connect is not an error. jobStatusStruct stays null, only
                    // the debug line below is logged, and nothing is written.
                    if (sdk.GetType() == typeof(EVVIFEN.MELVARIO.Z8SDK))
                    {
                        //reconnect to printer to keep socket connection in sync
                        if (sdk.Connect(printJobRec.printerAlias, 2f))
                            sdk.GetJobStatus(printJobRec.printerActionID, ref jobStatusStruct);
                    }
                    else
                        sdk.GetJobStatus(printJobRec.printerActionID, ref jobStatusStruct);

                    if (jobStatusStruct != null)
                    {
                        printJobRec.zpsActionID = zpsActionID;
                        printJobRec.errorCode = jobStatusStruct.errorCode;
                        printJobRec.cardPosition = jobStatusStruct.cardPosition;
                        // The (short) casts wrap in an unchecked context. For example, 40000
                        // copies would be stored as -25536.
                        printJobRec.copiesCompleted = (short)jobStatusStruct.copiesCompleted;
                        printJobRec.copiesRequested = (short)jobStatusStruct.copiesRequested;
                        printJobRec.printingStatus = jobStatusStruct.printingStatus;
                        printJobRec.magStatus = jobStatusStruct.magStatus;
                        printJobRec.contactStatus = jobStatusStruct.contactStatus;
                        printJobRec.contactlessStatus = jobStatusStruct.contactlessStatus;


                        // Storage is written only when the device returned a status, so a missing
                        // reply never blanks the stored values.
                        _DAL.UpdatePrintJobStatusRec(zpsActionID,
                            printJobRec.errorCode,
                            printJobRec.cardPosition,
                            printJobRec.copiesCompleted,
                            printJobRec.copiesRequested,
                            printJobRec.printingStatus,
                            printJobRec.magStatus,
                            printJobRec.contactStatus,
                            printJobRec.contactlessStatus);
                    }
                    else
                        ObroRio.Logger.WriteToLog("BLLJob:UpdatePrintJobStatus - JobStatusStruct is null", ObroRio.Logger.LogLevel.Debug);
                }
                catch (System.Runtime.InteropServices.COMException interopEx)
                {
                    string szError = String.Format("BLLJob:UpdatePrintJobStatus - zpsActionID:{0}, COMException: {1}", zpsActionID, interopEx.ToString());
                    ObroRio.Logger.WriteToLog(szError, ObroRio.Logger.LogLevel.Error);
                    // Masking with 0xffff keeps the low 16 bits of the HRESULT. The case match
                    // therefore ignores the severity and facility bits.
                    int i = interopEx.ErrorCode & 0xffff;
                    switch (i)
                    {
                        case 13003: // Unable to locate action id
                            ObroRio.Logger.WriteToLog(String.Format("BLLJob:UpdatePrintJobStatus - ActionID {0} not found", zpsActionID), ObroRio.Logger.LogLevel.Debug);

                            ObroRio.PRINT_JOB_REC tempRec = new ObroRio.PRINT_JOB_REC();
                            // A fresh copy is read from storage to decide, instead of reusing
                            // printJobRec.
                            _DAL.GetPrintJobRec(zpsActionID, ref tempRec);

                            // A job whose stored status is not terminal is deleted. For example,
                            // "printing" leads to DeleteJob, while "done_ok" or
                            // "cancelled_by_user" keep the job. Matching ignores case and accepts
                            // substrings.
                            if (!Regex.IsMatch(tempRec.printingStatus, "(done_error|done_ok|cancelled_by_user|cancelled_by_error)", RegexOptions.IgnoreCase))
                            {
                                string szData = String.Format("BLLJob:UpdatePrintJobStatus - Deleting job, zpsActionID:{0}", zpsActionID);
                                ObroRio.Logger.WriteToLog(szData, ObroRio.Logger.LogLevel.Debug);
                                _DAL.DeleteJob(zpsActionID);
                            }
                            else
                            {
                                ObroRio.Logger.WriteToLog(String.Format("BLLJob:UpdatePrintJobStatus - Job {0} completed ({1}) so do not set delete date", zpsActionID, tempRec.printingStatus), ObroRio.Logger.LogLevel.Debug);
                            } 

                            break;
                        default:
                            // Other COM codes are rethrown. A sibling catch clause does not see
                            // them, so they are logged only once, above.
                            throw;
                    }
                }
                catch (Exception ex)
                {
                    string szError = String.Format("BLLJob:UpdatePrintJobStatus - zpsActionID:{0}, Exception:{1}", zpsActionID, ex.ToString());
                    ObroRio.Logger.WriteToLog(szError, ObroRio.Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    // Dispose has its own try so a disposal error is logged rather than replacing
                    // an exception that is already propagating.
                    try
                    {
                        if (sdk != null)
                        {
                            sdk.Dispose();
                            sdk = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    }
                }
            }
         
            /// <summary>
            /// Lists jobs in the given state. The row count of the first table is returned, and
            /// list is replaced with an array of exactly that size. A null DataSet returns 0 and
            /// leaves list unchanged. Text columns go through ToString, so a DBNull value becomes
            /// an empty string. receivedDate stays text.
            /// </summary>
            public int JobList(ObroRio.JOB_STATE jobState, ref ObroRio.JOB_LIST[] list)
            {
                int nResult = 0;

                try
                {
                    // The using block disposes the DataSet once the rows have been copied out.
                    using (DataSet dsResult = _DAL.dsJobList(jobState))
                    {
                        if (dsResult != null)
                        {
                            nResult = dsResult.Tables[0].Rows.Count;
                            list = new ObroRio.JOB_LIST[nResult];

                            for (int i = 0; i < nResult; i++)
                            {
                                list[i].zpsActionID = ObroRio.Globals.ConvertDataType<int>(dsResult.Tables[0].Rows[i]["ZPSActionID"]);
                                list[i].queueName = dsResult.Tables[0].Rows[i]["QueueName"].ToString();
                                list[i].senderUUID = dsResult.Tables[0].Rows[i]["SenderUUID"].ToString();
                                list[i].receivedDate = dsResult.Tables[0].Rows[i]["ReceivedDate"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    nResult = 0;
                    throw;
                }

                return nResult;
            }

            /// <summary>
            /// Same mapping as the other JobList overload. The date strings and order type go to
            /// the data layer unchanged, so any filtering or sorting happens there.
            /// </summary>
            public int JobList(ObroRio.JOB_STATE jobState, string startDt, string endDt, ObroRio.ORDER_TYPE orderType, ref ObroRio.JOB_LIST[] list)
            {
                int nResult = 0;
                try
                {
                    using (DataSet dsResult = _DAL.dsJobList(jobState, startDt, endDt, orderType))
                    {
                        if (dsResult != null)
                        {
                            nResult = dsResult.Tables[0].Rows.Count;
                            list = new ObroRio.JOB_LIST[nResult];

                            for (int i = 0; i < nResult; i++)
                            {
                                list[i].zpsActionID = ObroRio.Globals.ConvertDataType<int>(dsResult.Tables[0].Rows[i]["ZPSActionID"]);
                                list[i].queueName = dsResult.Tables[0].Rows[i]["QueueName"].ToString();
                                list[i].senderUUID = dsResult.Tables[0].Rows[i]["SenderUUID"].ToString();
                                list[i].receivedDate = dsResult.Tables[0].Rows[i]["ReceivedDate"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    nResult = 0;
                    throw;
                }

                return nResult;
            }

            /// <summary>
            /// Returns one record per stored side of the job. Numeric and enum columns are
            /// converted with Globals.ConvertDataType. The empty and null results behave as in
            /// JobList.
            /// </summary>
            public int JobSideList(int zpsActionID, ref ObroRio.JOB_SIDE_REC[] list)
            {
                int nResult = 0;
                try
                {
                    using (DataSet dsResult = _DAL.dsJobSide(zpsActionID))
                    {
                        if (dsResult != null)
                        {
                            nResult = dsResult.Tables[0].Rows.Count;
                            list = new ObroRio.JOB_SIDE_REC[nResult];

                            for (int i = 0; i < nResult; i++)
                            {
                                list[i].zpsActionID = ObroRio.Globals.ConvertDataType<int>(dsResult.Tables[0].Rows[i]["ZPSActionID"]);
                                list[i].kMode = ObroRio.Globals.ConvertDataType<short>(dsResult.Tables[0].Rows[i]["KMode"]);
                                list[i].orientation = ObroRio.Globals.ConvertDataType<ObroRio.ORIENTATION>(dsResult.Tables[0].Rows[i]["Orientation"]);
                                list[i].rotation = ObroRio.Globals.ConvertDataType<ObroRio.ROTATION>(dsResult.Tables[0].Rows[i]["Rotation"]);
                                list[i].sharpness = ObroRio.Globals.ConvertDataType<ObroRio.SHARPNESS>(dsResult.Tables[0].Rows[i]["Sharpness"]);
                                list[i].side = ObroRio.Globals.ConvertDataType<ObroRio.SIDE>(dsResult.Tables[0].Rows[i]["Side"]);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    nResult = 0;
                    throw;
                }

                return nResult;
            }

            /// <summary>
            /// Returns the stored print data rows for one side of a job. Note that column
            /// MonoConvType fills kConvType and column Overprint fills overPrint.
            /// </summary>
            public int JobDataList(int zpsActionID, short side, ref ObroRio.JOB_DATA_REC[] list)
            {
                int nResult = 0;
                try
                {
                    using (DataSet dsResult = _DAL.dsJobData(zpsActionID, side))
                    {
                        if (dsResult != null)
                        {
                            nResult = dsResult.Tables[0].Rows.Count;
                            list = new ObroRio.JOB_DATA_REC[nResult];

                            for (int i = 0; i < nResult; i++)
                            {
                                list[i].zpsActionID = ObroRio.Globals.ConvertDataType<int>(dsResult.Tables[0].Rows[i]["ZPSActionID"]);
                                list[i].fillColor = ObroRio.Globals.ConvertDataType<int>(dsResult.Tables[0].Rows[i]["FillColor"]);
                                list[i].obscure = ObroRio.Globals.ConvertDataType<bool>(dsResult.Tables[0].Rows[i]["Obscure"]);
                                list[i].overPrint = ObroRio.Globals.ConvertDataType<bool>(dsResult.Tables[0].Rows[i]["Overprint"]);
                                list[i].placement = ObroRio.Globals.ConvertDataType<int>(dsResult.Tables[0].Rows[i]["Placement"]);
                                list[i].reference = ObroRio.Globals.ConvertDataType<short>(dsResult.Tables[0].Rows[i]["Reference"]);
                                list[i].x = ObroRio.Globals.ConvertDataType<int>(dsResult.Tables[0].Rows[i]["X"]);
                                list[i].y = ObroRio.Globals.ConvertDataType<int>(dsResult.Tables[0].Rows[i]["Y"]);
                                list[i].opacity = ObroRio.Globals.ConvertDataType<ObroRio.OPACITY>(dsResult.Tables[0].Rows[i]["Opacity"]);
                                list[i].printType = ObroRio.Globals.ConvertDataType<ObroRio.PRINT_TYPE>(dsResult.Tables[0].Rows[i]["PrintType"]);
                                list[i].side = ObroRio.Globals.ConvertDataType<ObroRio.SIDE>(dsResult.Tables[0].Rows[i]["Side"]);
                                list[i].kConvType = ObroRio.Globals.ConvertDataType<int>(dsResult.Tables[0].Rows[i]["MonoConvType"]);
                                list[i].preheat = ObroRio.Globals.ConvertDataType<short>(dsResult.Tables[0].Rows[i]["Preheat"]);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    nResult = 0;
                    throw;
                }

                return nResult;
            }

            /// <summary>
            /// Returns the magnetic-encoding rows of a job. data is the raw column text through
            /// ToString. The other fields go through ConvertDataType into shorts, bools and enums.
            /// </summary>
            public int JobMagList(int zpsActionID, ref ObroRio.JOB_MAG_REC[] list)
            {
                int nResult = 0;
                try
                {
                    using (DataSet dsResult = _DAL.dsJobMag(zpsActionID))
                    {
                        if (dsResult != null)
                        {
                            nResult = dsResult.Tables[0].Rows.Count;
                            list = new ObroRio.JOB_MAG_REC[nResult];

                            for (int i = 0; i < nResult; i++)
                            {
                                list[i].zpsActionID = ObroRio.Globals.ConvertDataType<int>(dsResult.Tables[0].Rows[i]["ZPSActionID"]);
                                list[i].data = dsResult.Tables[0].Rows[i]["Data"].ToString();
                                list[i].track = ObroRio.Globals.ConvertDataType<short>(dsResult.Tables[0].Rows[i]["Track"]);
                                list[i].verify = ObroRio.Globals.ConvertDataType<bool>(dsResult.Tables[0].Rows[i]["Verify"]);
                                list[i].encodeType = ObroRio.Globals.ConvertDataType<ObroRio.MAG_ENCODING_TYPE>(dsResult.Tables[0].Rows[i]["EncodeType"]);
                                list[i].coercivity = ObroRio.Globals.ConvertDataType<ObroRio.MAG_COERCIVITY>(dsResult.Tables[0].Rows[i]["Coercivity"]);
                                list[i].format = ObroRio.Globals.ConvertDataType<ObroRio.MAG_DATA_FORMAT>(dsResult.Tables[0].Rows[i]["Format"]);
                                list[i].side = ObroRio.Globals.ConvertDataType<ObroRio.SIDE>(dsResult.Tables[0].Rows[i]["Side"]);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    nResult = 0;
                    throw;
                }

                return nResult;
            }

            /// <summary>
            /// Detaches a printer from its queue by setting its QueueID field to 0. The printer is
            /// found by alias, its record is loaded, and the update is keyed on rec.printerID.
            /// Returns true when no exception occurs. Failures are logged and return false.
            /// </summary>
            internal bool RemovePrinterFromQueue(string printerAlias)
            {
                bool bResult = false;
                try
                {
                    using (var dalPrinter = new DALPrinter())
                    {
                        int nPrinterid = dalPrinter.GetPrinterID(printerAlias, true);
                        ObroRio.PRINTER_REC rec = new ObroRio.PRINTER_REC();
                        dalPrinter.GetPrinterRec(nPrinterid, ref rec);

                        dalPrinter.UpdateField(rec.printerID, ObroRio.PRINTER_FIELD.QueueID, 0);
                    }
                    bResult = true;
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    bResult = false;
                }

                return bResult;
            }

            /// <summary>
            /// Records an Edit event in the Queue category under the user "Admin". Errors while
            /// adding the event are logged and swallowed.
            /// </summary>
            internal bool LogEvent(String queueName, String logMsg)
            {
                bool bResult = false;

                try
                {
                    // Every apostrophe is removed before the message is stored. For example,
                    // "printer's queue" becomes "printers queue".
                    logMsg = logMsg.Replace("'", ""); // remove single quotes
                    using (var blLog = new ZBRFW.BLLLog())
                    {
                        blLog.AddLogEvent("Admin", queueName, ObroRio.EVENT_CATEGORY.Queue, ObroRio.EVENT_ACTION_TYPE.Edit, logMsg);
                    }
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(String.Format("BLLJob:ProcessJobs:logPrinterRemoved - add log event error:{0}", ex.ToString()), ObroRio.Logger.LogLevel.Error);
                    bResult = false;
                }

                return bResult;
            }

        }
    }
}
