namespace GallaVo
{
    using System;
    using System.Collections.Generic;

    using System.Data.SqlClient;
    using System.Data.SQLite;

    using Microsoft.Win32;
    using System.Management;

    using ObroRio;
    using DRAVIREX;

    /// <summary>
    /// Represents BLLJob.
    /// </summary>
    public partial class ZBRFW
    {
        /// <summary>
        /// Represents a job. 
        /// </summary>
        public partial class BLLJob : IDisposable
        {
            #region private fields and methods
            private DALJob _DAL;
            /// <summary>
            /// Action ID of the job being handled; 0 means no job.
            /// </summary>
            private long _rollbackRequired;
            private string _queueName = string.Empty;
            private int _zpsActionID;
            #endregion

            /// <summary>
            /// Constructor for BLLJob.
            /// </summary>
            public BLLJob()
            {
                // Logging is set up before the data layer is created so that failures there can be
                // logged.
                InitLogger.Init();
                _DAL = new DALJob();
                _zpsActionID = 0;
            }

            /// <summary>
            /// Destructor for BLLJob.
            /// </summary>
            ~BLLJob()
            {
                // The finalizer runs Dispose, so Dispose must tolerate being called on a partly
                // built object.
                Dispose();
            }

            /// <summary>
            /// Processes the next pending job found in the queues.
            /// </summary>
            /// <param name="zpsActionID">action id of the job found</param>
            /// <param name="queueName">queue of the job found</param>
            /// <param name="state">JOB_PROCESS_STATE, success or failure:</param>
            public void Process(out int zpsActionID, out string queueName, out JOB_PROCESS_STATE state)
            {
                int numQueues = 0;
                zpsActionID = 0;
                queueName = string.Empty;
                state = JOB_PROCESS_STATE.Unknown;

                try
                {
                    using (BLLQueue bQueue = new BLLQueue())
                    {
                        QUEUE_LIST[] pQueues = null;
                        // The queue list is fetched only to count the queues; the array is not
                        // used, and the count sets how many times the search is tried.
                        numQueues = bQueue.List(QUEUE_ORDER_BY.QueueName, ORDER_TYPE.Descending, ref pQueues);
                    }
                    Logger.WriteToLog(string.Format("BLLJob:Process - Number of queues:{0}", numQueues), Logger.LogLevel.Debug);
                    if (numQueues > 0)
                    {
                        // Process each queue checking for pending jobs.
                        for (int queueIdx = 0; queueIdx < numQueues; ++queueIdx)
                        {
                            // GetNextJob is not given the loop index, so each pass asks again for
                            // the next job.
                            GetNextJob(out zpsActionID, out queueName);

                            // If the queue has been marked for deletion, skip
                            using (BLLQueue queue = new BLLQueue())
                            {
                                // A job from a queue marked for deletion is dropped by clearing
                                // the action ID, and the search goes on.
                                if (queue.GetDeletePendingFlag(queueName) == true)
                                {
                                    zpsActionID = 0;
                                    continue;
                                }
                            }
                            
                            // We can process a job, exit the loop here!
                            if (zpsActionID != 0)
                                break;
                        }

                        // Work starts only when a job was found; otherwise state stays Unknown.
                        if (zpsActionID != 0)
                        {
                            asynchProcess(ref zpsActionID, ref queueName, out state);
                        }
                    }
                }
                catch (Exception ex)
                {
                    string msg = string.Format("BLLJob:Process - zpsActionID:{0}, Exception:{1}", zpsActionID, ex.ToString());
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    // State is set to Exception before rethrowing so the out value shows the
                    // failure.
                    state = JOB_PROCESS_STATE.Exception;
                    throw;
                }
            }
        }
    }
}
