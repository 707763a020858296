/*
 * Sends one queued print job per worker thread. SendJob repeatedly takes a printer from the named
 * queue, picks an SDK class from the printer's model, checks how many jobs the printer holds,
 * connects, builds the job, sends it and records the printer's action ID, moving to another
 * printer after a refusal, alarm, failed connection or error. The chkdPrinters counter is passed
 * by ref into the helpers that reject a printer, and the loop stops once it reaches the maxJobs
 * value handed in through the thread argument. An EventWaitHandle from that same argument is set
 * once the job is built, or at thread exit if no pass got that far. Many helpers wrap their own
 * BLL or DAL objects in using blocks and log and rethrow, leaving SendJob to decide whether to
 * delete the job. Dispose at the top releases BLLJob's data access object after committing or
 * rolling back its open transaction.
 */
using System;
using System.ServiceProcess;
using System.Collections.Generic;
using System.Threading;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using ObroRio = GallaVo.ObroRio;
using Oracle.DataAccess.Client;
using log4net;

namespace GallaVo
{
    /// <summary>
    /// Entry point to the print server framework. Contains business logic for processing print jobs.
    /// </summary>
    public partial class ZBRFW
    {

        public partial class BLLJob : IDisposable
        {
            /// <summary>
            /// Ends the unit of work held in _DAL: if the transaction is still valid, a nonzero
            /// _rollbackRequired rolls it back and zero commits it, then the DAL is disposed and
            /// cleared. Because _DAL is set to null in the finally block, a second call only
            /// suppresses finalization again.
            /// </summary>
            public void Dispose()
            {
                if (_DAL != null)
                {
                    try
                    {
                        try
                        {
                            if (_DAL.IsTransactionValid())
                            {
                                // _rollbackRequired is read with Interlocked.Read, so it is a
                                // 64-bit field other threads may write; Convert.ToBoolean maps 0
                                // to commit and any other value, such as 1, to rollback.
                                if (System.Convert.ToBoolean(Interlocked.Read(ref _rollbackRequired)))
                                {
                                    ObroRio.Logger.WriteToLog("BLLJob:Dispose - Rolling back database transaction", ObroRio.Logger.LogLevel.Debug);
                                    _DAL.RollbackTransaction();
                                }
                                else
                                {
                                    ObroRio.Logger.WriteToLog("BLLJob:Dispose - Committing transaction to database", ObroRio.Logger.LogLevel.Debug);
                                    _DAL.CommitTransaction();
                                    // The ID updates through BLLID run only after a commit, never
                                    // after a rollback; if CommitTransaction throws anything but
                                    // InvalidOperationException, they are skipped and the
                                    // exception leaves Dispose once the finally block has released
                                    // the DAL.
                                    using (ZBRFW.BLLID pId = new ZBRFW.BLLID())
                                    {
                                        pId.UpdateJobDataID();
                                        pId.UpdateZPSActionID();
                                    }
                                }
                            }
                        }
                        catch (InvalidOperationException ioe)
                        {
                            // Only InvalidOperationException from the transaction check, rollback,
                            // commit or ID updates is logged and swallowed here; other exception
                            // types still reach the caller.
                            string strMsg = string.Format("BLLJob::Dispose - Exception: {0}", ioe.ToString());

                            ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Error);
                        }
                    }
                    finally
                    {
                        // Runs whether or not the commit or rollback succeeded, so the DAL is
                        // released in every case and cannot be reused by this object.
                        _DAL.Dispose();
                        _DAL = null;
                    }
                }
                System.GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Calls made through the IDisposable interface, including the ones from using blocks,
            /// resolve to this explicit implementation, which forwards to the public Dispose.
            /// </summary>
            void IDisposable.Dispose()
            {
                Dispose();
                System.GC.SuppressFinalize(this);
            }

            private partial class ProcessJobs
            {
                /// <summary>
                /// Thread entry for one send attempt on a queue. args must be an object[] holding
                /// the queue name, the zps action ID, the maximum number of printer tries and an
                /// EventWaitHandle. The loop ends when the job is recorded, found deleted or its
                /// queue is pending deletion; refusals, alarms and errors add one to chkdPrinters
                /// and retry until it reaches maxJobs or the queue offers no printer.
                /// </summary>
                public void SendJob(object args)
                {
                    //This is the method that is pending on the thread (the 1 per printer thread)
                    bool hasSentJob = false;
                    // Set true when the queue yields no printer, and also passed as the ref flag
                    // that SendPrintJob raises when a job has neither image nor mag data.
                    bool isPrintersUnavailable = false;
                    
                    // Declared outside the loop and never reset, so once any pass finishes
                    // buildJob it stays true for the exception handling of later passes.
                    bool jobBuilt = false;
                    
                    // Printer-side action ID returned by SendPrintJob; zero means the printer took
                    // no job or there was nothing to send.
                    int actionID = 0;
                    
                    //Initialize checkedPrinters to 0
                    int chkdPrinters = 0;

                    //Default this value, just in case it doesn't get set at all.
                    short alarm = 0;
                    // Becomes true only at the end of a pass that finishes without exception,
                    // whether the job was recorded, found deleted or its queue is pending
                    // deletion; every other exit from the loop is a break.
                    bool done = false;
                    string strMsg = string.Empty;
                    // Created per pass by getPrinterModel and disposed and cleared in that pass's
                    // finally block, so each retry connects with a fresh instance.
                    EVVIFEN.IZBRSDK sdk = null;

                    ObroRio.JOB_PROCESS_STATE jobProcessState = ObroRio.JOB_PROCESS_STATE.Unknown;
                    // Signalled once a job has been built, or in the outer finally if no pass got
                    // that far, so the waiting thread is released on both paths.
                    System.Threading.EventWaitHandle waitHandle = null;
                    string printerAlias = String.Empty;

                    int zpsActionID = 0;
                    int maxJobs = 0;
                    string queueName = String.Empty;

                    try
                    {
                        //The way queue-level threads are set up, there is a related 
                        //thread for each printer.
                        //"args" represent the operating queue Name
                        if (args != null)
                        {
                            // A cast failure here, such as a missing element or a wrong type, is
                            // caught by the outer catch rather than the per-pass one. With null
                            // args maxJobs stays 0 and the first pass breaks at once.
                            object[] queueInfo = (object[])args;
                            queueName = (string)queueInfo[0];
                            zpsActionID = (int)queueInfo[1];
                            maxJobs = (int)queueInfo[2];
                            waitHandle = (EventWaitHandle)queueInfo[3];
                        }

                        do
                        {
                            try
                            {
                                strMsg = String.Format("BLLJob:ProcessJobs:SendJob (do/while) - Number of checked printers:{0}", chkdPrinters);
                                ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Debug);

                                // maxJobs bounds failed printer tries, not jobs: with maxJobs 3,
                                // three refusals, alarms or errors end the loop before a fourth
                                // printer is asked.
                                if (chkdPrinters >= maxJobs)
                                {
                                    break;
                                }

                                // getNextPrinter logs and rethrows queue errors, which land in the
                                // per-pass catch below and count as one checked printer.
                                printerAlias = getNextPrinter(queueName);

                                // An empty alias means the queue has no printer to offer; the loop
                                // ends without sending, and the state is logged after the loop.
                                if (String.IsNullOrEmpty(printerAlias))
                                {
                                    jobProcessState = ObroRio.JOB_PROCESS_STATE.PrintersUnavailable;
                                    isPrintersUnavailable = true;
                                    break;
                                }
                                //for now just use a single printer string to get the model then it will be used to instatiate the right sdk.

                                bool contOuter = false;

                                string model = string.Empty;

                                // Always true at this point, because sdk starts null and the
                                // per-pass finally clears it, so every pass looks up the model of
                                // the printer it was given.
                                if (sdk == null)
                                {
                                    int printerMaxJobs = 0;
                                    // Fills sdk with the model's SDK class and printerMaxJobs with
                                    // how many jobs that model may hold at once; an unknown or
                                    // missing model throws, which the general catch below counts
                                    // and may turn into deleting a job that was never built.
                                    getPrinterModel(ref sdk, printerAlias, ref model, ref printerMaxJobs);
                                    // Compares the printer's active job count with printerMaxJobs;
                                    // when the printer is full it adds one to chkdPrinters and
                                    // sets contOuter.
                                    checkActiveJobs(printerAlias, printerMaxJobs, ref chkdPrinters, ref contOuter);

                                    //Skip to the next printer if we have maxed out for the current one.
                                    if (contOuter)
                                    {
                                        // continue in a do-while jumps to the !done test; done is
                                        // still false, so the finally disposes the SDK and the
                                        // next pass asks the queue for another printer.
                                        continue;
                                    }
                                }

                                // A failed connection is counted as a checked printer and skipped
                                // the same way as a full printer.
                                connectToPrinter(sdk, printerAlias, zpsActionID, ref chkdPrinters, ref contOuter);

                                if (contOuter)
                                {
                                    continue;
                                }

                                ObroRio.JOB_REC jobRec = null;

                                bool isGraphic = false;

                                // Fills jobRec with the current job record, which buildJob later
                                // receives; a job already carrying a delete date is not sent and
                                // the pass ends with done set.
                                if (!isJobDeleteDateSet(zpsActionID, ref jobRec))
                                {
                                    // When the flag cannot be read, isQueueDeletePending logs and
                                    // returns false, so sending goes ahead.
                                    if (!isQueueDeletePending(queueName))
                                    {
                                        using(DRAVIREX.DALPrinter dalPrinter = new DRAVIREX.DALPrinter())
                                        {
                                            // The printer's job date is set through the DAL before
                                            // the build starts, so it is updated even when
                                            // building throws.
                                            int printerID = dalPrinter.GetPrinterID(printerAlias,true);
                                            dalPrinter.SetJobDate(printerID);
                                        }

                                        int magCount = 0;
                                        string[] trackData = null;

                                        // buildJob either returns true or throws, so jobBuilt
                                        // keeps its earlier value only when the build threw.
                                        jobBuilt = buildJob(printerAlias, zpsActionID, sdk, ref jobRec, ref isGraphic, ref magCount, ref trackData);

                                        //If there is an exception in buildJob, we need to see JobDate.datStart 
                                        //to confirm if the job was sent to the printer. It is not set when an
                                        //excpetion occurs in buildJob, and is set when an exception occurs in SendPrintJob.
                                        try
                                        {
                                            // Releases the waiting thread as soon as the job is
                                            // built, before it is sent; if Set throws, the error
                                            // is only logged and hasSentJob stays false, so the
                                            // outer finally tries again.
                                            waitHandle.Set();
                                            hasSentJob = true;
                                        }
                                        catch (Exception wexp)
                                        {
                                            ObroRio.Logger.WriteToLog(string.Format("BLLJob:ProcessJobs:SendJob - EventWaitHandle error:{0}", wexp.ToString()), ObroRio.Logger.LogLevel.Error);
                                        }

                                        // isPrintersUnavailable is passed as SendPrintJob's done
                                        // flag: it comes back true only when the job had neither
                                        // image nor mag data, and then actionID is 0 and alarm is
                                        // unchanged.
                                        actionID = SendPrintJob(zpsActionID, printerAlias, sdk, jobRec, isGraphic, magCount, trackData, ref alarm, ref isPrintersUnavailable);

                                        // A job with no data is deleted from the queue and flagged
                                        // canceled_by_error, and the loop ends by break without
                                        // done being set.
                                        if (isPrintersUnavailable)
                                        {
                                            strMsg = string.Format("Job ID {0} Deleted - No job data.", zpsActionID);
                                            deleteJob(queueName, zpsActionID, strMsg);
                                            using (ZBRFW.BLLJob bllJobInner = new ZBRFW.BLLJob())
                                            {
                                                bllJobInner.processDeleteAfterFlag( zpsActionID,"canceled_by_error",false);
                                            }
                                            break;
                                        }

                                        // A zero action ID means the printer took no job; the
                                        // printer is counted and the next pass tries another one.
                                        if (actionID == 0)
                                        {
                                            strMsg = string.Format("{0} did not accept the job", printerAlias);
                                            ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Debug);
                                            chkdPrinters++;
                                            continue;
                                        }

                                        // A nonzero alarm from the print call makes handleAlarm
                                        // cancel that printer job, clear the job start date and
                                        // count the printer, after which the job is retried on
                                        // another printer.
                                        if (alarm != 0)
                                        {
                                            ObroRio.Logger.WriteToLog(string.Format("BLLJob:ProcessJobs:SendJob - Printer Alarm:{0}", alarm), ObroRio.Logger.LogLevel.Debug);

                                            handleAlarm(actionID, zpsActionID, ref chkdPrinters, sdk);
                                            continue;
                                        }
                                        // Only a job that was accepted without an alarm is
                                        // recorded; addJobRecToDB checks again for a delete that
                                        // arrived while sending.
                                        addJobRecToDB(actionID, zpsActionID, printerAlias, sdk);
                                    }
                                    else
                                    {
                                        ObroRio.Logger.WriteToLog(string.Format("BLLJob:ProcessJobs:SendJob - Queue {0} is pending deletion", queueName), ObroRio.Logger.LogLevel.Debug);
                                    }
                                }
                                else
                                {
                                    strMsg = string.Format("BLLJob:ProcessJobs:SendJob - zpsActionID:{0} was marked as deleted prior to sending job", zpsActionID);
                                    ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Debug);
                                }
                                done = true;   // Job Processing is complete - 1 printer for each...
                            }
                            catch (COMException COMExcep)
                            {
                                strMsg = "BLLJob:ProcessJobs:SendJob - COMException: " + COMExcep.ToString();
                                ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Error);
                                // Clears the job start date and sets the printer's job date before
                                // the error code is examined; if this throws, the exception leaves
                                // the loop for the outer catch.
                                setCOMExceptionJobDates(zpsActionID, printerAlias);

                                // Keeps only the low 16 bits of ErrorCode: an HRESULT whose low
                                // word is 0x0BCA gives 3018, and one ending in 0xFDF0 gives 65008.
                                int code = COMExcep.ErrorCode & 0xFFFF;

                                switch (code)
                                {
                                    case 3018:
                                        //Cancel job as a prior instance of this job is already running.

                                        strMsg = string.Format("BLLJob:ProcessJobs:SendJob - Duplicate StartAction, Canceling zpsActionID:{0}, printer:{1}, queue:{2}", zpsActionID, printerAlias, queueName);
                                        ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Error);
                                        // Action ID 0 cancels every unfinished job on this
                                        // printer, the prior instance included. done stays false
                                        // after this case, so the loop runs again and its next
                                        // pass is bounded by chkdPrinters against maxJobs.
                                        sdk.CancelJob(0, false);
                                        chkdPrinters++;
                                        break;

                                    case 65008:// Did not get an ARQ from Printer.  Printer may have been disconnected.

                                        chkdPrinters++;
                                        // Deletes the job only if it was never built or its record
                                        // already has a start date; otherwise the record is kept
                                        // while the next pass tries another printer. An exception
                                        // raised inside handleJobException escapes to the outer
                                        // catch and ends the thread's work.
                                        handleJobException(queueName, zpsActionID, jobBuilt, COMExcep.Message);
                                        break;

                                    case 65025:
                                        // Invalid media is only logged and counted; no call here
                                        // removes the printer from the queue.
                                        strMsg = string.Format("BLLJob:ProcessJobs:SendJob - Invalid media detected, printer:{0}, queue:{1}", printerAlias, queueName);
                                        ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Error);
                                        chkdPrinters++;
                                        continue;

                                    default:
                                        // Any other COM error code is logged with the full
                                        // exception and counted as one checked printer before the
                                        // next pass.
                                        strMsg = string.Format("BLLJob:ProcessJobs:SendJob - default, zpsActionID:{0}, printer:{1}, queue:{2}, Exception:{3}", zpsActionID, printerAlias, queueName, COMExcep.ToString());
                                        ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Error);
                                        chkdPrinters++;
                                        continue;
                                }
                            }
                            catch (System.Exception ExSend)
                            {
                                // Non-COM exceptions, including those rethrown by the helpers,
                                // count the printer and then go through handleJobException with
                                // jobBuilt as it stands after any earlier passes.
                                chkdPrinters++;
                                handleJobException(queueName, zpsActionID, jobBuilt, ExSend.Message);
                                strMsg = string.Format("BLLJob:ProcessJobs:SendJob(0) - zpsActionID:{0}, Exception:{1}", zpsActionID, ExSend.ToString());
                                ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Error);
                            }
                            finally
                            {
                                // Runs after every pass, including the continue and break paths,
                                // so an SDK never outlives the pass that created it.
                                if (sdk != null)
                                {
                                    sdk.Dispose();
                                    sdk = null;
                                }
                            }

                        } while (!done);
                        // Only the empty-printer break sets this state; every other exit leaves it
                        // Unknown.
                        if (jobProcessState.Equals(ObroRio.JOB_PROCESS_STATE.PrintersUnavailable))
                        {
                            ObroRio.Logger.WriteToLog("BLLJob:ProcessJobs:SendJob - Printers Unavailable", ObroRio.Logger.LogLevel.Debug);
                        }
                        strMsg = String.Format("BLLJob:ProcessJobs:SendJob - (for/each) Number of checked printers:{0}", chkdPrinters);
                        ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Debug);
                        // True when the try limit ended the loop; with maxJobs 0 it is also true
                        // after the very first pass.
                        if (chkdPrinters >= maxJobs)
                        {
                            ObroRio.Logger.WriteToLog("BLLJob:ProcessJobs:SendJob - All printer options exhausted", ObroRio.Logger.LogLevel.Debug);
                        }
                    }
                    catch (System.Exception ExSend)
                    {
                        // Reached only by exceptions raised outside the per-pass try or from its
                        // catch blocks, such as a bad args cast or a failure in
                        // setCOMExceptionJobDates or handleJobException; the printer's job date is
                        // set only when an alias was obtained.
                        using(DRAVIREX.DALPrinter prn = new DRAVIREX.DALPrinter())
                        {
                           if(!String.IsNullOrEmpty(printerAlias)) 
                           {
                            prn.SetJobDate(prn.GetPrinterID(printerAlias, true));
                           }
                        }
                        strMsg = string.Format("BLLJob:Process:SendJob(1) - zpsActionID:{0}, Exception: {1}", zpsActionID, ExSend.ToString());
                        ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Error);
                    }
                    finally
                    {
                        // If no pass reached the Set after buildJob, the handle is set here so the
                        // waiting thread is not left blocked.
                        if (!hasSentJob)
                        {
                            waitHandle.Set();
                        }

                        if (sdk != null)
                        {
                            sdk.Dispose();
                            sdk = null;
                        }
                    }
                    // Logged on every exit unless the finally block itself throws; Thread.Name is
                    // null for an unnamed thread, which formats as an empty string.
                    ObroRio.Logger.WriteToLog(string.Format("BLLJob:Process:SendJob - Thread {0} Exiting", Thread.CurrentThread.Name), ObroRio.Logger.LogLevel.Info);
                }

                /// <summary>
                /// Decides whether a failed send removes the job: it reloads the job record and
                /// deletes the job, flagging it canceled_by_error, when the job was never built or
                /// already has a start date. Example: jobBuilt true with an empty startDate keeps
                /// the job, while jobBuilt false deletes it whatever the dates. DAL errors are not
                /// caught here and reach the caller.
                /// </summary>
                private void handleJobException(string queueName, int zpsActionID, bool jobBuilt, string exceptionMsg)
                {
                    ObroRio.JOB_REC jobRec = null;
                    using (DRAVIREX.DALJob dalJob = new DRAVIREX.DALJob())
                    {
                        jobRec = new ObroRio.JOB_REC();
                        dalJob.GetJobRec(zpsActionID, ref jobRec);
                    }

                    ObroRio.Logger.WriteToLog(string.Format("BLLJob:ProcessJobs:handleJobException(0) - zpsActionID:{0}, startDate:{1}, jobBuilt:{2}",
                        zpsActionID, jobRec.startDate, jobBuilt), ObroRio.Logger.LogLevel.Error);

                    //Delete the job if it was never built, or if it was already started on the printer.
                    if (!jobBuilt || !String.IsNullOrEmpty(jobRec.startDate))
                    {
                        string strMsg = string.Format("Job ID: {0} Deleted: {1}", zpsActionID, exceptionMsg);
                        deleteJob(queueName, zpsActionID, strMsg);
                        using (ZBRFW.BLLJob bllJob = new ZBRFW.BLLJob())
                        {
                            bllJob.processDeleteAfterFlag(zpsActionID, "canceled_by_error", false);
                        }
                    }
                }

                /// <summary>
                /// Asks BLLQueue for the queue's next printer alias; an empty string tells SendJob
                /// that no printer is available, and any exception is logged and rethrown.
                /// </summary>
                private string getNextPrinter(string queueName)
                {
                    string printerAlias = string.Empty;
                    try
                    {
                        using (BLLQueue bllQueue = new BLLQueue())
                        {
                            printerAlias = bllQueue.GetNextPrinter(queueName);
                        }
                    }
                    catch (Exception ex)
                    {
                        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                        throw;
                    }

                    return printerAlias;
                }

                /// <summary>
                /// Replaces the caller's jobRec with a freshly loaded record and returns true when
                /// its deleteDate is non-empty; SendJob reuses the loaded record for buildJob.
                /// Errors are logged and rethrown.
                /// </summary>
                private bool isJobDeleteDateSet(int zpsActionID, ref ObroRio.JOB_REC jobRec)
                {
                    bool isDeleteSet = false;
                    try
                    {
                        using (BLLJob job = new BLLJob())
                        {
                            jobRec = new ObroRio.JOB_REC();
                            job.GetJobRec(zpsActionID, ref jobRec);
                        }

                        if (!String.IsNullOrEmpty(jobRec.deleteDate))
                        {
                            isDeleteSet = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                        throw;
                    }

                    return isDeleteSet;
                }

                /// <summary>
                /// Swallows exceptions after logging, so a failed lookup reads as no delete
                /// pending.
                /// </summary>
                private bool isQueueDeletePending(string queueName)
                {
                    bool queueDeletePending = false;
                    try
                    {
                        using (BLLQueue bllQueue = new BLLQueue())
                        {
                            queueDeletePending = bllQueue.GetDeletePendingFlag(queueName);
                        }
                    }
                    catch (Exception ex)
                    {
                        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    }
                    return queueDeletePending;
                }

                /// <summary>
                /// Clears the job's StartDate and, when an alias is known, sets that printer's job
                /// date; printerAlias keeps the previous pass's value, so it is empty only if no
                /// pass has yet obtained one. Errors are logged and rethrown to SendJob's outer
                /// catch.
                /// </summary>
                private void setCOMExceptionJobDates(int zpsActionID, string printerAlias)
                {
                    try
                    {
                        using (DRAVIREX.DALJob dalJob = new DRAVIREX.DALJob())
                        {
                            dalJob.ClearDate(zpsActionID, ObroRio.JOB_DATE.StartDate);
                        }
                        using (DRAVIREX.DALPrinter dalPrn = new DRAVIREX.DALPrinter())
                        {
                           if(!String.IsNullOrEmpty(printerAlias))
                            {
                             dalPrn.SetJobDate(dalPrn.GetPrinterID(printerAlias,true));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                        throw;
                    }
                }

                /// <summary>
                /// Detaches printerAlias from the queue, logs a detach event on the queue, sets
                /// prnCount from the return value of BLLQueue.PrinterList and resets chkdPrinters
                /// to 0 so the printers are counted afresh; any failure is logged and rethrown.
                /// </summary>
                private void invalidMedia(string printerAlias, string queueName, ref int prnCount, ref int chkdPrinters)
                {
                    string strMsg = string.Format("BLLJob:ProcessJobs:invalidMedia - Invalid media detected, removing {0} from queue {1}", printerAlias, queueName);
                    ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Debug);

                    try
                    {
                        using (BLLJob bllJob = new BLLJob())
                        {
                            bllJob.RemovePrinterFromQueue(printerAlias);
                            string eventMsg = string.Format("{0} Detached: Invalid Media.", printerAlias);
                            bllJob.LogEvent(queueName, eventMsg);
                        }
                        using (BLLQueue bllQueue = new BLLQueue())
                        {
                            ObroRio.PRINTER_LIST[] printerLst = null;

                            // printerLst is filled only because PrinterList takes it by ref; only
                            // the return value is kept.
                            prnCount = bllQueue.PrinterList(queueName, ObroRio.PRINTER_ORDER_BY.PrinterAlias, ObroRio.ORDER_TYPE.Ascending, ref printerLst);
                        }
                        chkdPrinters = 0;
                    }
                    catch (System.Exception ExInvalidMedia)
                    {
                        ObroRio.Logger.WriteToLog(ExInvalidMedia.ToString(), ObroRio.Logger.LogLevel.Error);
                        throw;
                    }
                }

                /// <summary>
                /// Cancel a printer job which is throwing an alarm.
                /// </summary>
                /// <param name="actionID">The action ID of the printer job to be canceled.</param>
                /// <param name="zpsActionID">The zps action ID of the printer job to be deleted.</param>
                /// <param name="chkdPrinters">So we can keep track of the number of printers we've seen.</param>
                /// <param name="sdk">The ZPS/ZBR SDK instance to be used (can refer to any model type).</param>
                private void handleAlarm(int actionID, int zpsActionID, ref int chkdPrinters, EVVIFEN.IZBRSDK sdk)
                {
                    try
                    {
                        try
                        {
                            string strMsg = string.Format("BLLJob:ProcessJobs:handleAlarm - Cancelling job:{0}", zpsActionID);

                            ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Debug);
                            // Cancel failures are logged at Debug and ignored, so the start date
                            // is still cleared and the printer still counted.
                            sdk.CancelJob(actionID, false);
                        }
                        catch (System.Exception ex)
                        {   //Note this delete sometimes throws an LT ERROR - ignore for now
                            string strMsg = "BLLJob:ProcessJobs:handleAlarm - Exception: " + ex.ToString();
                            ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Debug);
                        }
                        using (DRAVIREX.DALJob jobDAL = new DRAVIREX.DALJob())
                        {
                            jobDAL.ClearDate(zpsActionID, ObroRio.JOB_DATE.StartDate);
                        }
                        // A DAL error while clearing the start date is rethrown before this
                        // increment, so that failure leaves chkdPrinters unchanged here and is
                        // counted by SendJob's per-pass catch instead.
                        chkdPrinters += 1;
                    }
                    catch (System.Exception exAlarm)
                    {
                        ObroRio.Logger.WriteToLog(exAlarm.ToString(), ObroRio.Logger.LogLevel.Error);
                        throw;
                    }
                }

                /// <summary>
                /// Add a job record to the database using the actionID, zpsActionID, printerAlias and ZBR/ZBR SDK class to get the details.
                /// </summary>
                /// <param name="actionID">The printer actionID to associate with the zpsActionID</param>
                /// <param name="zpsActionID">The ZPS ActionID for the database to connect to the actionID (also used for job recovery).</param>
                /// <param name="printerAlias">The printer alias for which this print job is to take place.</param>
                /// <param name="sdk">A ZPS/ZBR SDK interface for properties on print job status.</param>
                private void addJobRecToDB(int actionID, int zpsActionID, string printerAlias, EVVIFEN.IZBRSDK sdk)
                {
                    try
                    {
                        ObroRio.JOB_REC jobRec = null;
                        using (DRAVIREX.DALJob jobDAL = new DRAVIREX.DALJob())
                        {
                            jobRec = new ObroRio.JOB_REC();
                            // The record is read again after the printer has accepted the job, so
                            // a delete that arrived during sending is seen.
                            jobDAL.GetJobRec(zpsActionID, ref jobRec);
                        }

                        if (!String.IsNullOrEmpty(jobRec.deleteDate))
                        {
                            string strMsg = string.Format("BLLJob:ProcessJobs:addJobRecToDB - zpsActionID:{0}, actionID:{1} was marked as deleted during sending of job", zpsActionID, actionID);
                            ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Debug);
                            // Cancels with true as the second argument, unlike the false used in
                            // handleAlarm and in the duplicate-start case.
                            sdk.CancelJob(actionID, true);

                            // The test is on the exact runtime type, so only a Z3SDK instance
                            // takes this branch; its status is read into jobStatus, which is then
                            // discarded, while other models update the print job status through
                            // BLLJob.
                            if (sdk.GetType() == typeof(EVVIFEN.MELVARIO.Z3SDK))
                            {
                                EVVIFEN.JobStatusStruct jobStatus = new EVVIFEN.JobStatusStruct();
                                sdk.GetJobStatus(actionID, ref jobStatus);
                            }
                            else
                            {
                                using (ZBRFW.BLLJob bllJob = new ZBRFW.BLLJob())
                                {
                                    ObroRio.PRINT_JOB_REC pj = new ObroRio.PRINT_JOB_REC();
                                    bllJob.UpdatePrintJobStatus(actionID, ref pj);
                                }
                            }
                        }
                        else
                        {
                            using (DRAVIREX.DALJob jobDAL = new DRAVIREX.DALJob())
                            {
                                // For a live job the StartDate is set and a print job row links
                                // zpsActionID to the printer's actionID with the job's copy count,
                                // then the printer's job date is updated.
                                jobDAL.SetDate(zpsActionID, ObroRio.JOB_DATE.StartDate);
                                jobDAL.CreatePrintJob(zpsActionID, actionID, printerAlias, jobRec.copies);
                            }
                            using (DRAVIREX.DALPrinter prn = new DRAVIREX.DALPrinter())
                            {
                                int printerID = prn.GetPrinterID(printerAlias, true);
                                prn.SetJobDate(printerID);
                            }
                        }
                    }
                    catch (System.Exception exJobAdd)
                    {
                        // Errors are logged and rethrown to SendJob's per-pass catch, by which
                        // time the printer has already accepted the job.
                        ObroRio.Logger.WriteToLog(exJobAdd.ToString(), ObroRio.Logger.LogLevel.Error);
                        throw;
                    }
                }

                /// <summary>
                /// Maps the printer's model string to its SDK class and to how many jobs that
                /// printer may hold at once; this maxJobs is the per-printer limit used by
                /// checkActiveJobs, not SendJob's try limit.
                /// </summary>
                private void getPrinterModel(ref EVVIFEN.IZBRSDK sdk, string printerAlias, ref string model, ref int maxJobs)
                {
                    try
                    {
                        using (BLLPrinter bllPrinter = new BLLPrinter())
                        {
                            model = bllPrinter.GetModel(printerAlias);
                        }

                        if (!String.IsNullOrEmpty(model))
                        {
                            switch (model)
                            {
                                // ZXP_SERIES_7 and ZXP_SERIES_8 share Z8SDK and allow 2 concurrent
                                // jobs, while ZXP_SERIES_3 and ZPL allow 1.
                                case "ZXP_SERIES_7":
                                case "ZXP_SERIES_8":
                                    maxJobs = 2;
                                    sdk = new EVVIFEN.MELVARIO.Z8SDK();
                                    break;
                                case "ZXP_SERIES_3":
                                    maxJobs = 1;
                                    sdk = new EVVIFEN.MELVARIO.Z3SDK();
                                    break;
                                case "ZPL":
                                    maxJobs = 1;
                                    sdk = new EVVIFEN.MELVARIO.ZPLSDK();
                                    break;
                                default:
                                    // For an unrecognised model the printer record is read only to
                                    // learn its queue name for the event log, then the printer is
                                    // detached and the ArgumentException ends this pass.
                                    ObroRio.PRINTER_REC prnRec = new ObroRio.PRINTER_REC();
                                    //Remove the printer from the queue, we don't know how to talk to this model.
                                    using (ZBRFW.BLLPrinter bllPrn = new ZBRFW.BLLPrinter())
                                    {
                                        bllPrn.GetRec(printerAlias, ref prnRec);
                                    }
                                    using (ZBRFW.BLLJob bllJob = new ZBRFW.BLLJob())
                                    {
                                        bllJob.RemovePrinterFromQueue(printerAlias);

                                        string eventMsg = string.Format("{0} Detached: Unknown Printer Model.", printerAlias);
                                        bllJob.LogEvent(prnRec.queueName, eventMsg);
                                    }
                                    throw new ArgumentException("BLLJob:ProcessJobs:getPrinterModel - Unknown printer model.");
                            }
                        }
                        else
                        {
                            // A null or empty model throws without detaching the printer.
                            throw new ArgumentException("BLLJob:ProcessJobs:getPrinterModel - No printer model found.");
                        }

                    }
                    catch (System.Exception ex)
                    {
                        ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                        throw;
                    }
                }

                /// <summary>
                /// Sets cont when the printer already holds maxJobs or more active jobs. Example: a
                /// ZXP_SERIES_8 with limit 2 and 2 active jobs is skipped and counted, while 1
                /// active job lets the send go ahead. bllJob.Status is called before
                /// GetActiveJobsForPrinter on the same BLLJob instance.
                /// </summary>
                private void checkActiveJobs(string printerAlias, int maxJobs, ref int chkdPrinters, ref bool cont)
                {
                    // Cleared first so a value left from an earlier call cannot skip this printer.
                    cont = false;
                    try
                    {
                        int activeJobs = 0;
                        using (BLLJob bllJob = new BLLJob())
                        {
                            bllJob.Status(printerAlias);
                            activeJobs = bllJob.GetActiveJobsForPrinter(printerAlias);
                        }
                        if (activeJobs >= maxJobs)
                        {
                            // End of Queue - no sendable jobs found for Job Queue
                            string strMsg = String.Format("BLLJob:ProcessJobs:SendJob - printer:{0} has {1} or more jobs", printerAlias, maxJobs);
                            ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Debug);
                            chkdPrinters += 1;
                            cont = true;
                        }
                    }
                    catch (System.Exception ExSend)
                    {
                        ObroRio.Logger.WriteToLog(ExSend.ToString(), ObroRio.Logger.LogLevel.Error);
                        throw;
                    }
                }

                /// <summary>
                /// Connects the SDK to the printer; on failure it counts the printer and sets cont
                /// so SendJob moves on. The connection time is logged whether or not the connect
                /// succeeded.
                /// </summary>
                private void connectToPrinter(EVVIFEN.IZBRSDK sdk, string printerAlias, int zpsActionID, ref int chkdPrinters, ref bool cont)
                {
                    //Connect to the printer (we assume the connection remains open for additional jobs, but not for discovery)
                    //Benchmark connect time.
                    cont = false;
                    // TickCount differences stay correct across its wraparound under unchecked int
                    // arithmetic, as long as the span is under about 24.9 days.
                    int connectTime = System.Environment.TickCount;
                    // A false return, not an exception, is the failure handled here; exceptions
                    // from Connect go to SendJob's catches.
                    if (!sdk.Connect(printerAlias, 10f))
                    {
                        String strMsg = String.Format("BLLJob:ProcessJobs:connectToPrinter - Unable to connect to [{0}]", printerAlias);
                        ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Debug);
                        chkdPrinters += 1;
                        cont = true;
                    }
                    ObroRio.Logger.WriteToLog(string.Format("BLLJob:ProcessJobs:connectToPrinter - connect time for zpsActionID {0} = {1}",
                        zpsActionID, (System.Environment.TickCount - connectTime)), ObroRio.Logger.LogLevel.Info);
                }

                /// <summary>
                /// Picks the SDK print command from isGraphic and magCount, returns the printer's
                /// action ID and writes the call's return code into alarm. done is reset to false
                /// and set true only when there is neither image nor mag data, in which case
                /// nothing is sent and 0 is returned.
                /// </summary>
                private int SendPrintJob(int zpsActionID, string printerAlias, EVVIFEN.IZBRSDK sdk, ObroRio.JOB_REC jobRec, bool isGraphic, int magCount, string[] trackData, ref short alarm, ref bool done)
                {
                    int actionID = 0;
                    done = false;

                    //Send print command

                    ObroRio.Logger.WriteToLog(string.Format("BLLJob:ProcessJobs:SendPrintJob - Start of print:{0}, printerAlias:{1}",
                        zpsActionID, printerAlias), ObroRio.Logger.LogLevel.Debug);

                    // Image only calls Print, image with mag data calls PrintWithMag, mag data
                    // only calls MagDataOnly, and neither sends nothing.
                    if (isGraphic && magCount == 0)
                    {
                        alarm = sdk.Print(jobRec.copies, out actionID);
                    }
                    else if (isGraphic && magCount > 0)
                    {
                        // trackData always has three slots, so when magCount is 1 or 2 the unused
                        // tracks are passed as null.
                        alarm = sdk.PrintWithMag(jobRec.copies, trackData[0], trackData[1], trackData[2], out actionID);
                    }
                    else if (!isGraphic && magCount > 0)
                    {
                        alarm = sdk.MagDataOnly(jobRec.copies, trackData[0], trackData[1], trackData[2], out actionID);
                    }
                    else
                    {
                        //No graphic or mag data, no reason to send job
                        string strMsg = string.Format("BLLJob:ProcessJobs:SendPrintJob - Invalid Job:{0}, No Image or Mag Data", zpsActionID);
                        ObroRio.Logger.WriteToLog(strMsg, ObroRio.Logger.LogLevel.Debug);


                        done = true;
                    }
                    
                    ObroRio.Logger.WriteToLog(string.Format("BLLJob:ProcessJobs:SendPrintJob - End of print:{0}",
                        zpsActionID), ObroRio.Logger.LogLevel.Debug);

                    return actionID;
                }
                /// <summary>
                /// Builds the printable job on the SDK, then its magnetic data, logging the first
                /// step's duration in milliseconds. It returns true or throws; no path returns
                /// false. trackData is allocated only when magCount is positive, otherwise it keeps
                /// the caller's null.
                /// </summary>
                private bool buildJob(string printerAlias, int zpsActionID, EVVIFEN.IZBRSDK sdk, ref ObroRio.JOB_REC jobRec, ref bool isGraphic, ref int magCount, ref string[] trackData)
                {
                    bool jobBuilt = false;

                    int startTime = System.Environment.TickCount;

                    buildPrintJob(printerAlias, zpsActionID, sdk, ref jobRec, ref isGraphic);
                    ObroRio.Logger.WriteToLog(string.Format("BLLJob:ProcessJobs:buildJob - zpsActionID:{0}, BPJ time:{1}",
                        zpsActionID, (System.Environment.TickCount - startTime)), ObroRio.Logger.LogLevel.Info);

                    // The empty array is only the starting value for the ref parameter;
                    // buildMagJob fills magInfo and magCount.
                    ObroRio.JOB_MAG_REC[] magInfo = new ObroRio.JOB_MAG_REC[0];
                    buildMagJob(zpsActionID, sdk, ref magInfo, out magCount);
                    if (magCount > 0)
                    {
                        trackData = new string[3];
                        // Copies the first magCount track strings in order; with magCount 2, slots
                        // 0 and 1 are filled and slot 2 stays null.
                        for (int iLoop = 0; iLoop < magCount; iLoop++)
                        {
                            trackData[iLoop] = magInfo[iLoop].data;
                        }
                    }

                    jobBuilt = true;
                    ObroRio.Logger.WriteToLog(string.Format("BLLJob:ProcessJobs:buildJob - zpsActionID:{0}, SNT",
                        zpsActionID), ObroRio.Logger.LogLevel.Info);


                    return jobBuilt;
                }
            }
        }
    }
}
