/*
 * Takes pending print jobs off a queue and runs them on worker threads, checks the printer status
 * of active jobs, and writes new jobs and their parts to the database. asynchProcess loads a
 * queue's pending jobs and checks that the queue has printers. It caps the batch size by the
 * queue's sequence, then starts one ProcessJobs.SendJob thread per job, waits on each thread's
 * handle before starting the next, and joins them all at the end. Both Status overloads pass
 * active jobs through updateJobStatus, which records completion, deletes and cancels failed
 * transfers, or cancels and reschedules every active job on a printer that reports an error.
 * AddJob opens a transaction that AddJobData, AddJobMag and AddJobSide reuse and roll back on
 * failure, and none of these methods commits. CancelPrintJob sends each request to
 * cancelActivePrintJob or cancelNonActivePrintJob by job state, and both completion and
 * cancellation call processDeleteAfterFlag to remove stored card data when the job asked for that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using GallaVo.ObroRio;
using System.Threading;
using System.Text.RegularExpressions;

namespace GallaVo
{
    public partial class ZBRFW
    {
        #region BLLJob

        public partial class BLLJob : IDisposable
        {
            // ---------------------------------------------------------------
            // asynchProcess...
            // ---------------------------------------------------------------
            private void asynchProcess(ref int zpsActionID
                                        , ref string queueName
                                        , out JOB_PROCESS_STATE state)
            {
                // Dispatches at most maxJobCount pending jobs of queueName per call. state stays
                // Unknown on every normal path, including when nothing is found, and changes only
                // in the catch below. zpsActionID works as input and output: a zero input skips
                // all work, and on return it holds the id of the last job dispatched. queueName is
                // passed by ref but never reassigned here.
                state = JOB_PROCESS_STATE.Unknown;
                EventWaitHandle[] waitHandles = null;

                try
                {
                    // This method is called on the processQueueAsync thread...

                    // 2015-06-02 - Fix for the null zpsActionID error...
                    if (zpsActionID != 0)
                    {
                        // Get pendings job list for requested queue...
                        int jobCount = 0;
                        JOB_LIST[] jobList = null;
                        // getPendingJobs logs and swallows its own errors. A database failure
                        // therefore shows up here as jobCount 0 and reaches the "No pending jobs
                        // found" branch, not the catch below.
                        getPendingJobs(queueName, out jobCount, out jobList);

                        // Has anything been found?
                        if ((jobList != null) && (jobCount > 0))
                        {
                            // Get printer count...
                            int numberOfPrinters = 0;
                            // Only the printer count is used. It gates dispatch, so jobs stay
                            // pending while the queue has no printers. A lookup error also gives
                            // 0, and dispatch is then skipped without any log at this level.
                            getPrintersInQueue(queueName, out numberOfPrinters);

                            // Is there anything to do?
                            if (numberOfPrinters > 0)
                            {
                                // How many jobs can we process at once?
                                int maxJobCount = 0;
                                // Gives 3 for a queue whose sequence is 2 and 1 for any other
                                // queue, so most queues dispatch one job per call.
                                getMaxJobCount(queueName, out maxJobCount);

                                // Process jobs...
                                int k = 0;
                                // Every thread started below is kept here so that all of them can
                                // be joined before the method returns.
                                List<Thread> threads = new List<Thread>();

                                // Set up array of waitHandles to hold all threads...
                                waitHandles = new EventWaitHandle[maxJobCount];

                                // Process each pending job, but limit the number of simultanuous print
                                // processes to maxJobCount...
                                int handleIndex = 0;
                                // Walks the pending list in the order JobList returned it. Example
                                // with maxJobCount 3 and five pending jobs: jobs one to three are
                                // started as k reaches 1, 2 and 3, the break fires after the
                                // third, and the last two stay pending for a later call.
                                // handleIndex rises in step with k, so it never runs past the
                                // array length.
                                foreach (JOB_LIST item in jobList)
                                {
                                    // Get the next zpsActionID...
                                    zpsActionID = item.zpsActionID;


                                    // This thread can return before the threaded procedure has actually
                                    // finished, so we need to be able to ensure that it has finished
                                    // before continuing...
                                    waitHandles[handleIndex] = new EventWaitHandle(false, EventResetMode.ManualReset);

                                    // Create a thread instance...
                                    ProcessJobs processJob = new ProcessJobs();

                                    // Create a thread for the processJob method, and give it a name, and add it to
                                    // the thread list...
                                    Thread thr = new Thread(processJob.SendJob);
                                    // The thread name carries the job id, so the join log lines
                                    // below show which job each thread served.
                                    thr.Name = string.Format("asynchProcess{0}", zpsActionID);
                                    threads.Add(thr);

                                    // The thread method requires parameters packed into an array of objects
                                    // that is passed with the thread start command...
                                    object[] thrParams = new object[]
                                    {
                                    queueName       // queue name
                                    , zpsActionID   // print zpsActionID
                                    , numberOfPrinters 
                                    , waitHandles[handleIndex]
                                    };

                                    Logger.WriteToLog(string.Format("BLLJob:asynchProcess - starting thread for zpsActionID:{0}"
                                                                    , zpsActionID)
                                                                    , Logger.LogLevel.Info);

                                    // Start the thread...
                                    thr.Start(thrParams);

                                    // Don't return until the thread informs us that the job has been sent
                                    // to a print driver (via the thread's waitHandle)...
                                    Logger.WriteToLog(string.Format("BLLJob:asynchProcess - waiting for event, zpsActionID {0}", zpsActionID)
                                                      , Logger.LogLevel.Debug);

                                    // WaitOne has no timeout, so this caller blocks for as long as
                                    // the worker leaves its manual-reset handle unset. Threads are
                                    // therefore started strictly one after another, even though
                                    // they then run together. The post-increment moves handleIndex
                                    // to the next free slot.
                                    waitHandles[handleIndex++].WaitOne();

                                    Logger.WriteToLog(string.Format("BLLJob:asynchProcess - received event, zpsActionID {0}", zpsActionID)
                                                      , Logger.LogLevel.Debug);
                                    
                                    // Break when max number of threads has been created...
                                    if (++k >= maxJobCount)
                                    {
                                        // Breaking here skips the one-second pause after the last
                                        // allowed start, so the method goes straight to joining.
                                        break;
                                    }

                                    // Allow other threads chance to start before starting next thread (or maybe
                                    // stopping thread from starting if sendPrintOrders accepts)...
                                    Thread.Sleep(1000);
                                }


                                // Wait for the threads to exit...
                                if (threads != null)
                                {
                                    // Joins run in list order, so a slow first thread delays the
                                    // exit logs of the others. The method returns only after every
                                    // thread has exited.
                                    foreach (Thread t in threads)
                                    {
                                        Logger.WriteToLog(string.Format("BLLJob:asynchProcess - waiting for thread {0}({1}) to exit", t.Name, t.ManagedThreadId)
                                                         , Logger.LogLevel.Debug);

                                        t.Join();

                                        Logger.WriteToLog(string.Format("BLLJob:asynchProcess - Thread {0}({1}) has exited", t.Name, t.ManagedThreadId)
                                                          , Logger.LogLevel.Debug);
                                    }

                                    threads.Clear();

                                    Logger.WriteToLog("BLLJob:asynchProcess - All job process threads have exited", Logger.LogLevel.Debug);
                                }

                                // Close any remaining open thread handles...
                                if (waitHandles != null)
                                {
                                    // Handles are closed only after the joins, when no worker
                                    // thread is still running with its handle. Each close has its
                                    // own try, so one failure does not leave the remaining handles
                                    // open.
                                    for (int i = 0; i < waitHandles.Length; i++)
                                    {
                                        try
                                        {
                                            // Slots beyond the number of threads started stay
                                            // null, for example when the pending list is shorter
                                            // than maxJobCount.
                                            if (waitHandles[i] != null)
                                            {
                                                waitHandles[i].Close();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.WriteToLog(string.Format("BLLJob:asynchProcess - waitHandle[{0}], error:{1}"
                                                                            , i, ex.ToString())
                                                              , Logger.LogLevel.Error);
                                        }
                                    }
                                } // End - if (waitHandles != null)...
                            } // End - (numberOfPrinters > 0)...
                        }
                        else
                        {
                            // Reached when there are no pending jobs or when getPendingJobs
                            // failed. The no-printers case has no matching log.
                            Logger.WriteToLog("BLLJob:asynchProcess - No pending jobs found"
                                              , Logger.LogLevel.Debug);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // By this point zpsActionID may already hold an id from the job list rather
                    // than the caller's input, depending on how far the loop got.
                    string s = string.Format("BLLJob:asynchProcess - zpsActionID:{0}, Exception:{1}"
                                                , zpsActionID, ex.ToString());

                    Logger.WriteToLog(s, Logger.LogLevel.Error);

                    // Out parameters alias the caller's variable, so the caller's state reads
                    // Exception even though the exception is rethrown.
                    state = JOB_PROCESS_STATE.Exception;
                    throw;
                }
            }



            // ---------------------------------------------------------------
            // getPendingJobs...
            // ---------------------------------------------------------------
            private void getPendingJobs(string queueName, out int jobCount, out JOB_LIST[] jobList)
            {
                // Outputs start empty, so a failed lookup leaves asynchProcess with nothing to
                // dispatch.
                jobCount = 0;
                jobList = null;

                try
                {
                    // A BLLQueue is created for each call and disposed straight after, so no queue
                    // object carries over between calls.
                    using (BLLQueue queue = new BLLQueue())
                    {
                        // asynchProcess dispatches only when this count is positive and jobList is
                        // non-null, so it checks both outputs.
                        jobCount = queue.JobList(queueName, JOB_STATE.Pending, ref jobList);
                    }

                    // For debug...
                    string s = string.Format("BLLJob:getPendingJobs - Number of pending jobs for queue:{0} = {1}"
                                             , queueName, jobCount);

                    Logger.WriteToLog(s, Logger.LogLevel.Debug);
                }
                catch (Exception ex)
                {
                    // The error is logged and swallowed. Callers see only the empty outputs, never
                    // the exception.
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }
            }



            // ---------------------------------------------------------------
            // getPrintersInQueue...
            // ---------------------------------------------------------------
            private void getPrintersInQueue(string queueName, out int prnCount)
            {
                // Zero is also the result when PrinterList throws, and asynchProcess treats that
                // as a queue with no printers.
                prnCount = 0;

                try
                {
                    using (BLLQueue queue = new BLLQueue())
                    {
                        // Get printers assigned to queue...
                        PRINTER_LIST[] prnList = null;
                        // Only the returned count leaves this method. prnList is local to the
                        // using block and is not passed back.
                        prnCount = queue.PrinterList(queueName // queue to compare to
                                            , PRINTER_ORDER_BY.PrinterAlias // order by
                                            , ORDER_TYPE.Ascending // the order type (normally can't be a random order)
                                            , ref prnList); // result
                    }

                    // For debug...
                    string s = string.Format("BLLJob:getPrintersInQueue - Number of printers in queue:{0} = {1}"
                                            , queueName, prnCount);

                    Logger.WriteToLog(s, Logger.LogLevel.Debug);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }
            }



            // ---------------------------------------------------------------
            // getMaxJobCount...
            //
            // Determines the number of print job threads that can run simultaneously
            // for the given queue...
            // ---------------------------------------------------------------
            private void getMaxJobCount(string queueName, out int maxJobCount)
            {
                // maxJobCount stays 0 when the queue lookup throws, because the catch only logs.
                maxJobCount = 0;

                try
                {
                    using (DRAVIREX.DALQueue dalQueue = new DRAVIREX.DALQueue())
                    {
                        // The queue name is resolved to an id and then to the queue's sequence
                        // number. Only the value 2 changes the limit.
                        int seq = dalQueue.GetSequence(dalQueue.GetQueueID(queueName, true));

                        // Temp fix (hard coded) to limit threads to 3 when
                        // queue is dual-transfer (sequence 2)...
                        if (seq == 2)
                        {
                            // Example: a queue with sequence 2 lets asynchProcess start up to
                            // three SendJob threads in one call. Any other sequence, such as 1,
                            // allows one.
                            maxJobCount = 3;
                        }
                        else
                        {
                            maxJobCount = 1;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }
            }



            // ---------------------------------------------------------------
            // Status...
            //
            // zpsActionID: (outputs) current job id, otherwise 0 when no more jobs (used by
            //              calling thread when breaking loop to exit service)...
            // ---------------------------------------------------------------
            public void Status(out int zpsActionID)
            {
                // Checks the active jobs of the queue that owns the next job chosen for a status
                // check, stopping after three. zpsActionID is 0 when no job was chosen. Otherwise
                // the loop overwrites it, so it ends as the id of the last active job checked, or
                // stays the chosen id when the queue has no active jobs.
                zpsActionID = 0;
                try
                {
                    zpsActionID = _DAL.GetNextJobForStatusCheck();

                    // Has an id been returned...
                    if (zpsActionID != 0)
                    {
                        // The status service manages all queues, so the queue name
                        // is obtained from the current job by using zpsActionID...
                        JOB_REC jobRec = new JOB_REC();
                        // GetJobRec fills jobRec in place, and only its queueName is used. The
                        // chosen job is only a way to find a queue.
                        GetJobRec(zpsActionID, ref jobRec);

                        Logger.WriteToLog(string.Format("BLLJob:Status - queueName: {0}", jobRec.queueName)
                                            , Logger.LogLevel.Debug);


                        // Get the active jobs in the queue...
                        int jobCount = 0;
                        JOB_LIST[] jl = null;

                        using (BLLQueue queue = new BLLQueue())
                        {
                            // Only Active jobs are listed here. Pending jobs are dispatched by
                            // asynchProcess.
                            jobCount = queue.JobList(jobRec.queueName, JOB_STATE.Active, ref jl);
                        }

                        // For debug...
                        Logger.WriteToLog(string.Format("BLLJob:Status - {0} active jobs in queue:{1}"
                                                        , jobCount, jobRec.queueName),
                                          Logger.LogLevel.Debug);

                        // Any jobs in queue?
                        if (jobCount > 0)
                        {
                            // Limit total active jobs to 3. In reality, 1x pending generates
                            // 1x job, and a dual-transfer job generates 2x jobs...
                            int maxJobCount = 3;
                            // jobCtr is incremented before the check. With five active jobs, items
                            // one to three are checked, and the fourth increment, to 4, breaks the
                            // loop.
                            int jobCtr = 0;
                            foreach (JOB_LIST item in jl)
                            {
                                // Limit the number of active jobs processed (as described above)...
                                if (++jobCtr > maxJobCount)
                                {
                                    break;
                                }

                                // Get next zpsActionID...
                                zpsActionID = item.zpsActionID;

                                // 2015-26-06 - Check for the deleteJob flag...
                                if (checkForDeleteFlag(zpsActionID))
                                {
                                    // A flagged job is cancelled as if by the user. It still
                                    // passes through updateJobStatus below, which reads its status
                                    // again.
                                    Logger.WriteToLog(string.Format("BLLJob:Status - Canceling zpsActionID:{0}"
                                                , zpsActionID)
                                                , Logger.LogLevel.Debug);

                                    // This will immediately cancel the job without updateJobStatus...
                                    if (!CancelPrintJob(zpsActionID, JOB_STATE.Active, null, true))
                                    {
                                        // A false result is only logged and the loop carries on.
                                        // An exception from the cancel sits outside the per-job
                                        // try, so it reaches the outer catch and ends the whole
                                        // call.
                                        Logger.WriteToLog(string.Format("BLLJob:Status - Failed to cancel zpsActionID:{0}"
                                                , zpsActionID)
                                                , Logger.LogLevel.Debug);
                                    }

                                }


                                // This will either update the job status OR Cancel/Reschedule..
                                Logger.WriteToLog(string.Format("BLLJob:Status - checking zpsActionID:{0}"
                                                                , zpsActionID)
                                                            , Logger.LogLevel.Debug);

                                // This try covers only the status update, so one job's failure is
                                // logged and the remaining jobs are still checked.
                                try
                                {
                                    PRINT_JOB_REC pRec = null;
                                    // updateJobStatus replaces pRec with a new record, so the null
                                    // passed in only fills the ref parameter.
                                    updateJobStatus(zpsActionID, ref pRec);
                                }
                                catch (Exception ex)
                                {
                                    string s = string.Format("BLLJob:Status - (for/each) zpsActionID:{0}, Exception: {1}"
                                                                    , zpsActionID, ex.ToString());

                                    Logger.WriteToLog(s, Logger.LogLevel.Error);
                                } // End - for/each jobs...


                                // Short delay time...
                                Thread.Sleep(10);

                            } // End - foreach...

                        } // End - if (jobCount > 0)...
                    }
                }
                catch (Exception ex)
                {
                    string s = string.Format("BLLJob:Status - zpsActionID:{0}, Exception: {1}"
                                            , zpsActionID, ex.ToString());

                    Logger.WriteToLog(s, Logger.LogLevel.Error);
                    // Rethrown after logging, so the caller sees the failure. The logged id is
                    // whichever job was last assigned.
                    throw;
                }
            }

            /// <summary>
            /// Checks every active job on one printer, with no limit of three and no pause between
            /// jobs. A null list from GetActiveJobList means there is nothing to check. The cancel
            /// and the status update share one try per job, so a failure in either skips the rest
            /// of that job but not the other jobs.
            /// </summary>
            public void Status(string printerAlias)
            {
                try
                {
                    int[] zpsActionIDList = null;
                    _DAL.GetActiveJobList(printerAlias, out zpsActionIDList);

                    // Has a job id been returned?
                    if (zpsActionIDList != null)
                    {
                        // Check each job in the list...
                        foreach (int zpsActionID in zpsActionIDList)
                        {
                            Logger.WriteToLog(string.Format("BLLJob:Status (printerAlias) - checking zpsActionID:{0}"
                                                            , zpsActionID)
                                                            , Logger.LogLevel.Debug);

                            try
                            {
                                bool deleteJob = false;
                                if (checkForDeleteFlag(zpsActionID))
                                {
                                    // deleteJob only becomes true inside this branch, so the
                                    // cancel below is always passed as a user cancel.
                                    deleteJob = true;

                                    if (!CancelPrintJob(zpsActionID, JOB_STATE.Active, null, deleteJob))
                                    {
                                        Logger.WriteToLog(string.Format("BLLJob:Status (printerAlias) - Failed to cancel zpsActionID:{0}"
                                                , zpsActionID)
                                                , Logger.LogLevel.Debug);
                                    }
                                }


                                // This will either update the job status OR Cancel/Reschedule..
                                PRINT_JOB_REC pRec = null;
                                updateJobStatus(zpsActionID, ref pRec);

                            }
                            catch (Exception ex)
                            {
                                string s = string.Format("BLLJob:Status (printerAlias) - (for/each) Exception: {0}"
                                                                , ex.ToString());

                                Logger.WriteToLog(s, Logger.LogLevel.Error);
                            } // End - for/each jobs...

                        } // End - foreach (int zpsActionID...

                    } // End - if (zpsActionIDList != null)...
                }
                catch (Exception ex)
                {
                    string s = string.Format("BLLJob:Status (printerAlias) - Exception: {0}"
                                            , ex.ToString());

                    Logger.WriteToLog(s, Logger.LogLevel.Error);
                    throw;
                }
            }


            // ---------------------------------------------------------------
            // updateJobStatus...
            // ---------------------------------------------------------------
            private void updateJobStatus(int zpsActionID, ref PRINT_JOB_REC pRec)
            {
                // Reads the job's current printer status into a fresh record and stamps StatusDate
                // before acting on it. pRec is replaced, not filled, so the caller's value is
                // ignored. The caller gets back the record read here, or in the error branch the
                // last record read.
                pRec = new PRINT_JOB_REC();
                UpdatePrintJobStatus(zpsActionID, ref pRec);
                // The status date is set even when no branch below applies, for example a job
                // still printing with errorCode 0.
                _DAL.SetDate(zpsActionID, JOB_DATE.StatusDate);


                // Debug...
                string s = string.Format("BLLJob:updateJobStatus - zpsActionID:{0}, printingStatus:{1}"
                                                    + ", errorCode:{2}, cardPosition:{3}"
                                                    , new object[] 
                                                    { zpsActionID
                                                    , pRec.printingStatus
                                                    , pRec.errorCode
                                                    , pRec.cardPosition
                                                    });

                Logger.WriteToLog(s, Logger.LogLevel.Debug);


                // Exact, case-sensitive comparison: only the literal done_ok counts as success.
                // The regex tests below match anywhere in the text and ignore case.
                if (pRec.printingStatus == "done_ok")
                {
                    // Set the final date and status...
                    _DAL.SetDate(zpsActionID, JOB_DATE.CompleteDate);


                    // Delete data blobs & records if flagged...
                    processDeleteAfterFlag(zpsActionID, pRec.printingStatus, false);
                }
                else if (Regex.IsMatch(pRec.printingStatus, "done_error", RegexOptions.IgnoreCase)
                                                && Regex.IsMatch(pRec.cardPosition, "(transferring|ejecting_eject|laminate|laminating)", RegexOptions.IgnoreCase)
                                                || Regex.IsMatch(pRec.printingStatus, "(cancelled_by_user|cancelled_by_error)", RegexOptions.IgnoreCase))
                {
                    // 2016-01-13 - If a YMCKU transfer has failed *after* printing was finished, but
                    // *before* all transfer film has been removed, then the ribbon is not moved from
                    // the ribbon cassette to the take up spool. In this state, the print driver cannot
                    // be reset because it requires at least 5 cards of film clearance to reset.
                    // The following code forces the driver to remove the remaining film without
                    // having to complete the transferred card...
                    s = string.Format("BLLJob:updateJobStatus - Deleting job, zpsActionID:{0}"
                                                    , zpsActionID);

                    // && binds tighter than ||, so this branch runs for done_error when the card
                    // position matches transferring, ejecting_eject, laminate or laminating. It
                    // also runs for any cancelled_by_user or cancelled_by_error status, whatever
                    // the card position. Example: done_error at ejecting_eject enters here, while
                    // done_error at another position falls through to the errorCode check.
                    Logger.WriteToLog(s, Logger.LogLevel.Debug);

                    // 2016-08-23 - New code to log the status codes that caused the delete
                    // attempt to occur...
                    JOB_REC jr = new JOB_REC();
                    // The job record is read here, ahead of DeleteJob below, to get the queue name
                    // for the event description.
                    GetJobRec(zpsActionID, ref jr);

                    string description = string.Format("ZPSActionID:{0} Deleted - status:{1}, cardPosition:{2}."
                                                        , zpsActionID
                                                        , pRec.printingStatus
                                                        , pRec.cardPosition);

                    // The event records the printing status and card position that triggered the
                    // delete, filed under the job's queue.
                    LogEvent(jr.queueName, description);


                    // Remove job & data from db...
                    _DAL.DeleteJob(zpsActionID);

                    //'Cancel job immediately (will also reset other objects)...
                    bool byUser = false;
                    // This match is case-sensitive, unlike the branch test above. Only
                    // cancelled_by_user marks the cancel as by the user; cancelled_by_error and
                    // done_error pass false.
                    if (Regex.IsMatch(pRec.printingStatus, "cancelled_by_user"))
                    {
                        byUser = true;
                    }

                    // The record just read is passed on and the cancel's result is not checked, so
                    // ClearError runs either way.
                    CancelPrintJob(zpsActionID, JOB_STATE.Active, pRec, byUser);


                    // Clear link between db and printer...
                    ClearError(zpsActionID);
                }
                else if (pRec.errorCode != 0)
                {
                    // Cancel and reschedule ALL active jobs in the queue...
                    int[] zpsActionIDList = null;
                    // An error on one job affects the whole printer: every active job on
                    // pRec.printerAlias, including this one, is read again, cancelled and
                    // rescheduled. pRec is reused for each job, so afterwards it holds the last
                    // job's status.
                    _DAL.GetActiveJobList(pRec.printerAlias, out zpsActionIDList);

                    // Has anything been found?
                    if (zpsActionIDList != null)
                    {
                        // Check each job in the queue...
                        foreach (int id in zpsActionIDList)
                        {
                            // Each job has its own try, so one failing id is logged and the rest
                            // are still handled.
                            try
                            {
                                pRec = new PRINT_JOB_REC();
                                UpdatePrintJobStatus(id, ref pRec);


                                // Debug...
                                s = string.Format("BLLJob:updateJobStatus - cancel/reschedule zpsActionID:{0}, error:{1}"
                                                , id, pRec.errorCode);

                                Logger.WriteToLog(s, Logger.LogLevel.Debug);


                                //'Cancel job immediately (will also reset other objects)...
                                JOB_REC jr = new JOB_REC();
                                // The job record supplies the queue name for the event logged
                                // after a successful reschedule.
                                GetJobRec(id, ref jr);

                                // The reschedule and its event run only when the cancel returns
                                // true. A false result leaves the job as it is, with no log entry.
                                if (CancelPrintJob(id, JOB_STATE.Active, pRec, false))
                                {
                                    //'Reschedule job...
                                    ReschedulePrintJob(id);

                                    string description = string.Format("Cancel/Reschedule ZPSActionID:{0}, error:{1}."
                                                                        , id, pRec.errorCode);

                                    LogEvent(jr.queueName, description);
                                }

                            }
                            catch (Exception ex)
                            {
                                // Any exception from the status read, cancel or reschedule ends up
                                // here, whatever its cause.
                                s = string.Format("BLLJob:updateJobStatus - job status for id:{0} not found, Exception:{1}"
                                                                , id, ex.ToString());

                                Logger.WriteToLog(s, Logger.LogLevel.Error);
                            }
                        }
                    }
                }
            }



            // ---------------------------------------------------------------
            // processDeleteAfterFlag...
            // ---------------------------------------------------------------
            private void processDeleteAfterFlag(int zpsActionID, string printStatus, bool byUser)
            {
                // Removes the stored card data of a finished or cancelled job when the job record
                // asks for deletion. Only data blobs are deleted here; the job, side and data rows
                // are not touched.
                string s = string.Format("BLLJob:processDeleteAfterFlag - zpsActionID:{0}, printStatus:{1}"
                                            , zpsActionID, printStatus);

                Logger.WriteToLog(s, Logger.LogLevel.Debug);


                // The regex matches anywhere in the text and ignores case, so done_ok, done_error,
                // cancelled_by_error and canceled all qualify. byUser true skips the status test
                // entirely. Example: status printing with byUser false does nothing.
                if (byUser || Regex.IsMatch(printStatus, "(done|cancelled|canceled)", RegexOptions.IgnoreCase))
                {
                    JOB_REC jr = new JOB_REC();
                    GetJobRec(zpsActionID, ref jr);

                    // Has anything been found?
                    if (jr.zpsActionID > 0)
                    {
                        // Check delete after flag (passed from initial request)...
                        if (jr.deleteAfter)
                        {
                            int cnt = 0;
                            int refCnt = 0;

                            // One file store instance serves every side of the job.
                            ZBRFile fileStore = new ZBRFile();

                            // Get side list...
                            JOB_SIDE_REC[] js = null;
                            // Data references are reached only through side records. A job with no
                            // side rows has nothing deleted here.
                            cnt = JobSideList(zpsActionID, ref js);

                            // Has anything been found?
                            if (cnt > 0)
                            {
                                // Any enabled data?
                                foreach (JOB_SIDE_REC item in js)
                                {
                                    // Get data refs for next side...
                                    JOB_DATA_REC[] jd = null;
                                    // Data references are fetched per side, and each side's
                                    // deletions run in their own try block below.
                                    refCnt = JobDataList(zpsActionID, (short)item.side, ref jd);

                                    // Has anything been found?
                                    if (refCnt > 0)
                                    {
                                        s = string.Format("BLLJob:processDeleteAfterFlag - deleting data records for zpsActionID:{0}"
                                                            , zpsActionID);

                                        Logger.WriteToLog(s, Logger.LogLevel.Debug);


                                        // Delete blobs for each side...
                                        try
                                        {
                                            // All models except ZPL use BLOBs...
                                            bool isZpl = false;
                                            // getModel is called again for each side that has
                                            // data. A model name containing zpl, in any case,
                                            // selects the ZPL store, matching how AddJobData wrote
                                            // the bytes.
                                            if (Regex.IsMatch(getModel(zpsActionID), "zpl", RegexOptions.IgnoreCase))
                                            {
                                                isZpl = true;
                                            }


                                            foreach (JOB_DATA_REC dataRec in jd)
                                            {
                                                // References of 0 or less have no stored blob and
                                                // are skipped.
                                                if (dataRec.reference > 0)
                                                {
                                                    if (isZpl == false)
                                                    {
                                                        fileStore.DeleteData(zpsActionID, dataRec.reference);
                                                    }
                                                    else
                                                    {
                                                        fileStore.DeleteZPLData(zpsActionID, dataRec.reference);
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure stops the remaining deletions for this
                                            // side, but the outer loop still moves on to the next
                                            // side.
                                            string s1 = string.Format("BLLJob:processDeleteAfterFlag - Delete job data failed, Error:{0}"
                                                                , ex.ToString());

                                            Logger.WriteToLog(s1, Logger.LogLevel.Error);
                                        }
                                    } // End - if (refCnt > 0)...
                                } // End - foreach...
                            }
                        }
                    }
                    else
                    {
                        // A record whose zpsActionID is not positive is treated as not found and
                        // is only logged.
                        Logger.WriteToLog(string.Format("BLLJob::processDeleteAfterFlag - zpsActionID:{0} job record not found"
                                            , zpsActionID),
                            Logger.LogLevel.Debug);
                    }
                }

            }




            // ---------------------------------------------------------------
            // checkForDeleteFlag...
            //
            // 2015-06-26 - New function...
            // ---------------------------------------------------------------
            private bool checkForDeleteFlag(int zpsActionID)
            {
                // Reads the job's delete flag straight from the data layer. Both Status overloads
                // use it to cancel a job before reading its status again.
                return _DAL.GetDeleteJobFlag(zpsActionID);
            }


            // ---------------------------------------------------------------
            // AddJob...
            //
            // zpsActionID: input/output param - is normally set by caller,
            //              but could be returned with new id...
            // ---------------------------------------------------------------
            public int AddJob(string queueName
                                    , int zpsActionID
                                    , string senderUUID
                                    , short cardType
                                    , JOB_SOURCE source
                                    , JOB_DESTINATION destination
                                    , short copies
                                    , short sides
                                    , short thickness
                                    , bool mag
                                    , bool contact
                                    , bool contactless
                                    , short jobPriority
                                    , bool deleteAfter
                                    , string clientIPAddr
                                )
            {

                // Creates the job header row and returns its id, which may differ from the
                // zpsActionID passed in. A transaction is started only if none is open, so later
                // AddJobData, AddJobSide and AddJobMag calls join it, and nothing here commits. On
                // any failure the open transaction is rolled back, which also undoes earlier
                // uncommitted work in it, and the exception is rethrown.
                try
                {
                    if (!_DAL.IsTransactionValid())
                    {
                        _DAL.BeginTransaction();
                    }

                    // These fields are set before validation, so they hold the requested values
                    // even when the add fails below.
                    _zpsActionID = zpsActionID;
                    _queueName = queueName;

                    // Get queueID for queueName...
                    int i = 0;

                    using (DRAVIREX.DALQueue dalQueue = new DRAVIREX.DALQueue())
                    {
                        // A queue id of 0 means the name was not found. The add is aborted and
                        // rolled back.
                        i = dalQueue.GetQueueID(queueName, true);
                    }

                    if (i == 0)
                    {
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    }


                    // Sender action id may be zero...

                    // Other optional vars...
                    if (senderUUID == "")
                    {
                        // Only the empty string is rejected; a null senderUUID passes this test.
                        throw new ArgumentException("No Sender UUID");
                    }
                    if (cardType < 0)
                    {
                        // Out-of-range values are corrected rather than rejected: a negative
                        // cardType becomes 2.
                        cardType = 2;
                    }
                    if (sides < 1 || sides > 2)
                    {
                        // sides must be 1 or 2. Any other value, for example 0 or 3, becomes 2.
                        sides = 2;
                    }



                    int iDeleteAfter = deleteAfter ? 1 : 0;  // 0 = do not delete, 1 = delete after sent to printer
                    // The data layer takes these flags as 0/1 integers, in the same way as
                    // iDeleteAfter.
                    int iMag = mag ? 1 : 0;
                    int iContact = contact ? 1 : 0;
                    int iContactless = contactless ? 1 : 0;



                    // The returned id replaces the parameter. The source and destination enums are
                    // stored as their short values.
                    zpsActionID = _DAL.CreateJob(i             // queueID
                                                            , zpsActionID
                                                            , jobPriority
                                                            , senderUUID
                                                            , iDeleteAfter
                                                            , cardType
                                                            , (short)source
                                                            , (short)destination
                                                            , thickness
                                                            , copies
                                                            , sides
                                                            , iMag
                                                            , iContact
                                                            , iContactless
                                                            , clientIPAddr
                                                            );



                    if (zpsActionID == 0)
                    {
                        // An id of 0 from CreateJob means no row was created. Throwing here sends
                        // control through the rollback below.
                        throw new ArgumentException("New Job not Added");
                    }
                }
                catch (Exception ex)
                {
                    // Rolls back only when a transaction is currently open on the data layer.
                    if (_DAL.IsTransactionValid())
                    {
                        _DAL.RollbackTransaction();
                    }

                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return zpsActionID;
            }


            // ---------------------------------------------------------------
            // AddJobData...
            // ---------------------------------------------------------------
            public void AddJobData(int zpsActionID
                                        , short reference
                                        , SIDE side
                                        , PRINT_TYPE printType
                                        , int fillColor
                                        , OPACITY opacity
                                        , int x
                                        , int y
                                        , int placement
                                        , bool overprint
                                        , bool obscure
                                        , int kConvType
                                        , byte[] data
                                        , short preheat
                                    )
            {
                // Adds one data layer row for a job side and stores its bytes in the file store. A
                // zero id throws before BeginTransaction, but the catch still rolls back any
                // transaction AddJob left open, undoing the whole job so far.
                ZBRFile fileStore = null;

                try
                {
                    if (zpsActionID == 0)
                    {
                        throw new ArgumentException("Action ID is 0");
                    }

                    if (!_DAL.IsTransactionValid())
                    {
                        _DAL.BeginTransaction();
                    }


                    // 2016-11-01 - Changed bool to int...
                    int iOverprint = overprint ? 1 : 0;
                    int iObscure = obscure ? 1 : 0;

                    // The row is written before the bytes. If the file write throws, the catch
                    // rolls back the row as well.
                    _DAL.CreateJobData(zpsActionID
                                                , reference
                                                , (short)side
                                                , (short)printType
                                                , fillColor
                                                , (short)opacity
                                                , x
                                                , y
                                                , placement
                                                , iOverprint
                                                , iObscure
                                                , kConvType
                                                , preheat
                                                );

                    // A null data array still leaves the data row in place, with only a debug log.
                    if (data != null)
                    {
                        // All models except ZPL use BLOBs...
                        if (fileStore == null)
                        {
                            fileStore = new ZBRFile();
                        }

                        // Uses the same model test as processDeleteAfterFlag. Bytes written here
                        // with WriteZplData or WriteData are later removed by the matching delete
                        // call there.
                        if (Regex.IsMatch(getModel(zpsActionID), "zpl", RegexOptions.IgnoreCase) == false)
                        {
                            fileStore.WriteData(zpsActionID, reference, data);
                        }
                        else
                        {
                            fileStore.WriteZplData(zpsActionID, reference, data);
                        }
                    }
                    else
                    {
                        string s = string.Format("BLLJob:AddJobData - zpsActionID:{0}, data is null"
                                                  , zpsActionID);

                        Logger.WriteToLog(s, Logger.LogLevel.Debug);
                    }
                }
                catch (Exception ex)
                {
                    if (_DAL.IsTransactionValid())
                    {
                        _DAL.RollbackTransaction();
                    }
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }



            // ---------------------------------------------------------------
            // AddJobMag...
            // ---------------------------------------------------------------
            public void AddJobMag(int zpsActionID
                                        , short track
                                        , SIDE side
                                        , string data
                                        , MAG_ENCODING_TYPE type
                                        , MAG_DATA_FORMAT format
                                        , MAG_COERCIVITY coercivity
                                        , bool verify
                                    )
            {
                // Adds one magnetic track record within the shared transaction, with verify stored
                // as 0/1. A zero id throws, and the catch then rolls back any transaction AddJob
                // already opened.
                try
                {
                    if (zpsActionID == 0)
                    {
                        throw new ArgumentException("Action ID is 0");
                    }

                    if (!_DAL.IsTransactionValid())
                    {
                        _DAL.BeginTransaction();
                    }

                    int verifyNum = verify ? 1 : 0;

                    // The encoding type, data format and coercivity enums are stored as their
                    // short values.
                    _DAL.CreateJobMag(zpsActionID
                                                , track
                                                , (short)side
                                                , data
                                                , (short)type
                                                , (short)format
                                                , (short)coercivity
                                                , verifyNum
                                                );
                }
                catch (Exception ex)
                {
                    if (_DAL.IsTransactionValid())
                    {
                        _DAL.RollbackTransaction();
                    }
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

            }



            // ---------------------------------------------------------------
            // AddJobSide...
            // ---------------------------------------------------------------
            public void AddJobSide(int zpsActionID
                                        , SIDE side
                                        , ORIENTATION orientation
                                        , ROTATION rotation
                                        , SHARPNESS sharpness
                                        , KMODE kMode
                                    )
            {
                // Adds one side settings record within the shared transaction.
                // processDeleteAfterFlag later walks these side rows to find each side's data
                // references, so data stored for a side without a row here is not reached by that
                // cleanup.
                try
                {
                    if (zpsActionID == 0)
                    {
                        throw new ArgumentException("Action ID is 0");
                    }

                    if (!_DAL.IsTransactionValid())
                    {
                        _DAL.BeginTransaction();
                    }

                    _DAL.CreateJobSide(zpsActionID
                                                , (short)side
                                                , (short)orientation
                                                , (short)rotation
                                                , (short)sharpness
                                                , (short)kMode
                                                );
                }
                catch (Exception ex)
                {
                    if (_DAL.IsTransactionValid())
                    {
                        _DAL.RollbackTransaction();
                    }

                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            // ---------------------------------------------------------------
            // AddPrintJob...
            // ---------------------------------------------------------------
            public void AddPrintJob(int zpsActionID
                                        , int printerActionID
                                        , string printerAlias
                                        , short copiesRequested
                                    )
            {
                // Links a job to a printer action on the given printer. Unlike the other Add
                // methods it neither begins nor rolls back a transaction; failures are logged and
                // rethrown. Only an empty printerAlias is rejected, not a null one.
                try
                {
                    if (zpsActionID == 0)
                    {
                        throw new ArgumentException("Action ID is 0");
                    }

                    if (printerAlias == "")
                    {
                        throw new ArgumentException("No Printer Alias");
                    }

                    _DAL.CreatePrintJob(zpsActionID
                                                    , printerActionID
                                                    , printerAlias
                                                    , copiesRequested
                                                    );
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }



            // ---------------------------------------------------------------
            // CancelPrintJob...
            //
            // Return - Success (true - job is canceled. false - job was not found)...
            // ---------------------------------------------------------------
            public bool CancelPrintJob(int zpsActionID, JOB_STATE jobState, PRINT_JOB_REC pRec, bool byUser)
            {
                // A successful Pending or Held cancel sets the result to true here, and a missing
                // job in either state throws rather than returning false.
                bool cancelled = false;

                // One state can be cancelled at a time to prevent data loss
                // ie: Reschedule calls CancelJob for the active job to cancel
                // the current error, and does NOT need to cancel pending or held jobs...
                if ((jobState & (JOB_STATE.Pending | JOB_STATE.Active | JOB_STATE.Held)) != 0)
                {
                    // Active is tested first and returns at once, so any Pending or Held bits
                    // passed with it are ignored. Example: Active | Held cancels only the active
                    // job.
                    if ((jobState & JOB_STATE.Active) != 0)
                    {
                        return cancelActivePrintJob(zpsActionID, pRec, byUser);
                    }
                    else if ((jobState & JOB_STATE.Pending) != 0)
                    {
                        // cancelNonActivePrintJob throws its own ArgumentException when the job is
                        // absent, so callers get that exception rather than this COMException.
                        // Pending and Held are handled independently: with Pending | Held, both
                        // searches run, and the job must appear in each list or the held search
                        // throws after the pending cancel has already run.
                        if (!cancelNonActivePrintJob(JOB_STATE.Pending, zpsActionID))
                        {
                            throw new COMException("Action ID not found", 13003);
                        }

                        cancelled = true;
                    }

                    if ((jobState & JOB_STATE.Held) != 0)
                    {
                        if (!cancelNonActivePrintJob(JOB_STATE.Held, zpsActionID))
                        {
                            throw new COMException("Action ID not found", 13003);
                        }

                        cancelled = true;
                    }
                }
                else
                {
                    // Any value with none of the Pending, Active or Held bits is logged and
                    // rejected, naming jobState as the parameter.
                    string error = string.Format("BLLJob:CancelPrintJob - zpsActionID:{0}, Exception: JOB_STATE.Pending, JOB_STATE.Active, or JOB_STATE.Held only", zpsActionID);

                    Logger.WriteToLog(error, Logger.LogLevel.Error);

                    throw new ArgumentException(error, "jobState");
                }

                return cancelled;
            }


            // ---------------------------------------------------------------
            // cancelNonActivePrintJob...
            //
            // 2017-06-14 - New job queue check added as per drawings for 
            // multiple queue feature...

            // Return - Success (true - job is canceled. false - job was not found)...
            // ---------------------------------------------------------------
            private bool cancelNonActivePrintJob(JOB_STATE jobState, int zpsActionID)
            {

                // Cancels a pending or held job by confirming that it is still listed in its queue
                // under jobState. It then deletes the job's stored data if flagged and stamps
                // DeleteDate. It either returns true or throws; the job row itself is not deleted
                // here.
                bool cancelled = false;

                try
                {
                    int jobCount = 0;
                    JOB_LIST[] jl = null;

                    using (BLLQueue queue = new BLLQueue())
                    {
                        JOB_REC jobRec = new JOB_REC();
                        // The queue comes from the job's own record through the data layer, so the
                        // job is searched for in the queue it belongs to.
                        _DAL.GetJobRec(zpsActionID, ref jobRec);

                        jobCount = queue.JobList(jobRec.queueName, jobState, ref jl);
                    }

                    if (jobCount > 0)
                    {
                        // Confirm a job with requested state AND zpsActionID
                        // is in the queue - job could have been deleted by the
                        // print driver...
                        foreach (JOB_LIST item in jl)
                        {
                            // Found...
                            if (item.zpsActionID == zpsActionID)
                            {

                                // For debug...
                                string s = string.Format("BLLJob:cancelPrintJob - zpsActionID:{0}"
                                                        , zpsActionID);

                                Logger.WriteToLog(s, Logger.LogLevel.Debug);

                                // Passing byUser true makes processDeleteAfterFlag skip its status
                                // test, so this status string appears only in that method's debug
                                // log.
                                processDeleteAfterFlag(zpsActionID, "cancelled_by_user", true);
                                // Blob deletion errors are logged inside processDeleteAfterFlag,
                                // so DeleteDate is still set after them.
                                _DAL.SetDate(zpsActionID, JOB_DATE.DeleteDate);

                                cancelled = true;
                                break;
                            }
                            else
                            {
                                cancelled = false;
                            }
                        }
                    }
                    else
                    {
                        cancelled = false;
                    }


                    if (!cancelled)
                    {
                        // Reached when the job is no longer listed under this state in its queue.
                        // The catch logs the exception and rethrows it, so callers never receive
                        // false.
                        throw new ArgumentException(string.Format("Action ID {0} not found", zpsActionID));
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return cancelled;
            }



        }


        #endregion // BLL - Job
    }
}
