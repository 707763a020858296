/*
 * Lists a queue's printers and cancels the jobs that are pending or active on a queue. It uses
 * BLLQueue's _DAL field and its GetRec and JobList methods. Pending jobs are listed with JobList
 * and cancelled one by one through BLLJob. Active jobs are either flagged for deletion, when the
 * queue's model matches the pattern in isZXP3Queue, or cancelled directly. cancelActiveJobs then
 * polls until no active job remains or its timeout passes. Errors on single jobs and listing
 * errors are logged and then absorbed, so one failed job does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Data;
using System.Data.SQLite;
using DRAVIREX;
using GallaVo.ObroRio;

namespace GallaVo
{
    public partial class ZBRFW
    {
        //-------------------------------------------------------------------------
        public partial class BLLQueue : IDisposable
        {
            //-------------------------------------------------------------------------
            public Int32 PrinterListEx(string queueName, PRINTER_ORDER_BY orderBy, ORDER_TYPE orderType,
                ref PRINTER_REC[] printerList)
            {
                Int32 printerCnt = 0;

                try
                {
                    // An ID of 0 from GetQueueID is treated as an unknown queue name.
                    Int32 id = _DAL.GetQueueID(queueName, true);
                    if (id == 0)
                    {
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    }
                    //Get printerList
                    using (DataSet ds = _DAL.dsPrinterListEx(id, orderBy, orderType))
                    {
                        // When the DAL returns no DataSet, printerList is left as the caller
                        // passed it and 0 is returned.
                        if (ds != null)
                        {
                            printerCnt = ds.Tables[0].Rows.Count;
                            // The caller's array is replaced, not appended to. Its length equals
                            // the row count of the first table.
                            printerList = new PRINTER_REC[printerCnt];
                            for (Int32 x = 0; x < printerCnt; x++)
                            {
                                printerList[x].printerID = ds.Tables[0].Rows[x]["PrinterID"].ConvertDataType<Int32>();
                                printerList[x].queueID = ds.Tables[0].Rows[x]["QueueID"].ConvertDataType<Int32>();
                                printerList[x].printerName = ds.Tables[0].Rows[x]["PrinterName"].ToString();
                                printerList[x].printerAlias = ds.Tables[0].Rows[x]["PrinterAlias"].ToString();
                                printerList[x].model = ds.Tables[0].Rows[x]["Model"].ToString();
                                printerList[x].mag = ds.Tables[0].Rows[x]["Mag"].ConvertDataType<Boolean>();
                                // magType is filled only when Mag is true. The stored number is
                                // converted to MAG_ENCODING_TYPE and kept as that member's name.
                                // Enum.GetName returns null for a number with no matching member.
                                if (printerList[x].mag)
                                {
                                    printerList[x].magType = Enum.GetName(typeof(MAG_ENCODING_TYPE), 
                                        ds.Tables[0].Rows[x]["MagType"].ConvertDataType<MAG_ENCODING_TYPE>());
                                }
                                printerList[x].contact = ds.Tables[0].Rows[x]["Contact"].ConvertDataType<Boolean>();
                                printerList[x].contactless = ds.Tables[0].Rows[x]["Contactless"].ConvertDataType<Boolean>();
                                printerList[x].online = ds.Tables[0].Rows[x]["Online"].ConvertDataType<Boolean>();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    printerCnt = 0;
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    // The error is logged and then rethrown, so on failure the caller receives the
                    // exception rather than a count.
                    throw;
                }

                return printerCnt;
            }
            //-------------------------------------------------------------------------
            private bool isZXP3Queue(string queueName)
            {
                bool isZXP3Queue = false;

                QUEUE_REC qRec = null;
                // If GetRec leaves qRec null, the queue counts as not matching. If GetRec throws,
                // the exception leaves this method.
                GetRec(queueName, ref qRec);
                // The regex accepts either spelling, with an underscore or a space, anywhere in
                // the model text and in any letter case.
                if (qRec != null &&
                    Regex.IsMatch(qRec.model, @"(zxp_series_3|zxp series 3)", RegexOptions.IgnoreCase))
                {
                    isZXP3Queue = true;
                }

                return isZXP3Queue;
            }
            //-------------------------------------------------------------------------
            private void cancelPendingJobs(string queueName)
            {
                JOB_LIST[] jobList = null;
                // A listing failure is logged inside checkForPendingJobs and reads as zero jobs.
                // In that case nothing is cancelled and no exception escapes.
                if (checkForPendingJobs(queueName, ref jobList) > 0)
                {
                    cancelPendingJobs(jobList);
                    jobList = null;
                }
            }
            //-------------------------------------------------------------------------
            private Int32 checkForPendingJobs(string queueName, ref JOB_LIST[] jobList)
            {
                Int32 pendingJobCnt = 0;

                try
                {
                    pendingJobCnt = JobList(queueName, JOB_STATE.Pending, ref jobList);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }

                return pendingJobCnt;
            }
            //-------------------------------------------------------------------------
            private void cancelPendingJobs(JOB_LIST[] jobList)
            {
                using (BLLJob bllJ = new BLLJob())
                {
                    foreach (JOB_LIST job in jobList)
                    {
                        try
                        {
                            // Each job is cancelled by its zpsActionID as a Pending job. The try
                            // sits inside the loop, so a failure on one job is logged and the rest
                            // still get cancelled.
                            bllJ.CancelPrintJob(job.zpsActionID, JOB_STATE.Pending, null, true);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                        }
                    }
                }
            }
            //-------------------------------------------------------------------------
            private Int32 checkForActiveJobs(string queueName, ref JOB_LIST[] jobList)
            {
                Int32 activeJobCnt = 0;
                
                try
                {
                    // Exceptions from JobList are logged and give a count of 0. For the polling
                    // loop in cancelActiveJobs, a listing error therefore looks the same as no
                    // active jobs left.
                    activeJobCnt = JobList(queueName, JOB_STATE.Active, ref jobList);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }

                return activeJobCnt;
            }
            //-------------------------------------------------------------------------
            private void cancelActiveJobs(string queueName, Int32 waitTimeout)
            {
                JOB_LIST[] jobList = null;
                // Cancellation is requested once. The loop below then re-lists active jobs until
                // none remain.
                if( checkForActiveJobs(queueName, ref jobList) > 0)
                {
                    cancelActiveJobs(jobList, isZXP3Queue(queueName));
                    jobList = null;
                }

                // Each round waits about 250 ms and only then compares against the clock. With
                // waitTimeout 1000, rounds end near 250, 500, 750 and 1000 ms without throwing.
                // The throw comes at about 1250 ms if active jobs are still listed.
                Int32 tick = System.Environment.TickCount;
                while (checkForActiveJobs(queueName, ref jobList) > 0)
                {
                    wait(250, 50);
                    if (System.Environment.TickCount > tick + waitTimeout)
                    {
                        
                        throw new Exception("Timeout waiting for active jobs to cancel");
                    }
                }
            }
            //-------------------------------------------------------------------------
            private void cancelActiveJobs(JOB_LIST[] jobList, bool isZXP3)
            {
                using (BLLJob bllJ = new BLLJob())
                {
                    foreach (JOB_LIST job in jobList)
                    {
                        try
                        {
                            if (isZXP3)
                            {
                                // On a queue that matched in isZXP3Queue, the job is only marked
                                // with UpdateDeleteJobFlag instead of being cancelled directly.
                                // Either way, the polling in cancelActiveJobs waits for it to
                                // leave the Active list.
                                bllJ.UpdateDeleteJobFlag(job.zpsActionID);
                            }
                            else
                            {
                                bllJ.CancelPrintJob(job.zpsActionID, JOB_STATE.Active, null, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                        }
                    }
                }
            }
            //-------------------------------------------------------------------------
            private void wait(Int32 msWaitTime, Int32 msDelayTime)
            {
                // The loop always sleeps at least once. It keeps sleeping in msDelayTime steps
                // until msWaitTime has passed since entry, so wait(250, 50) sleeps about five
                // times. It can overrun by up to one step.
                int currTick = System.Environment.TickCount;
                do
                {
                    Thread.Sleep(msDelayTime);
                }
                while (System.Environment.TickCount < (currTick + msWaitTime));
            }
            //-------------------------------------------------------------------------
            #region IDisposable Members

            public void Dispose()
            {
                // The DAL is disposed and set to null, so a repeated Dispose skips it.
                if (_DAL != null)
                {
                    _DAL.Dispose();
                    _DAL = null;
                }
                GC.SuppressFinalize(this);
            }

            void IDisposable.Dispose()
            {
                this.Dispose();
                GC.SuppressFinalize(this);
            }

            #endregion
            //-------------------------------------------------------------------------
        }
    }
}
