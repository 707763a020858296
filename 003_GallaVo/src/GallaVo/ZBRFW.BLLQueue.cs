/*
 * Business-layer operations on print queues. Each public method turns a queue name into a numeric
 * ID through the data layer and treats ID 0 as "not found". It then reads or updates queue data,
 * or copies DataSet rows into record arrays. GetNextPrinter holds the real logic: it checks the
 * printer the queue used last, asks a model-specific SDK object for its status and job count, and
 * otherwise scans the queue's printers ordered by job date for one that is free. Every method
 * except Exists logs any exception and rethrows it unchanged, and GetNextPrinter releases the SDK
 * and DataSet objects it creates in its finally block.
 */
using System;
using System.Data;
using ObroRio = GallaVo.ObroRio;
using MELVARIO = EVVIFEN.MELVARIO;

namespace GallaVo
{
    public partial class ZBRFW
    {
        public partial class BLLQueue: IDisposable
        {
            /// <summary>
            /// Returns the address of a printer in the queue that can take a job, or an empty
            /// string when none can. For an ordered queue the last-used printer is kept while it is
            /// free and under its job limit, and an empty result there can mean "wait on this
            /// printer" rather than "nothing found". Throws ArgumentException for an unknown queue,
            /// or for a printer whose model is missing or not recognized.
            /// </summary>
            public string GetNextPrinter(string queueName)
            {
                int retCode;
                // Job limit for the printer being checked. Each branch of the model switch
                // overwrites it with 2 or 1 before it is compared with the status call's return
                // value.
                int maxJobCount = 2;
                // Stays 0 unless there is a last-used printer, because the sequence is only read
                // inside that branch. The later Ordered checks then compare against this 0.
                short sequence = 0;
                string printerIpAddr = String.Empty;
                string msg;
                DataSet ds = null;
                // Model-specific SDK object. At most one is live at a time, and each is disposed
                // before the next one is created, or else in the finally block.
                EVVIFEN.IZBRSDK sdkgen = null;
                EVVIFEN.PrinterStatusStruct printerStatus = new EVVIFEN.PrinterStatusStruct();
                try
                {
                    //Get the queueID
                    int queueID = _DAL.GetQueueID(queueName, true);
                    // GetQueueID reports a missing queue by returning 0, not by throwing, so the
                    // check has to be made here.
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    //Get the last printer used 
                    printerIpAddr = _DAL.GetLastPrinterUsed(queueID);
                    // Logged before any checks, so the log shows an empty value when the queue has
                    // no last-used printer.
                    msg = String.Format("BLLQueue:GetNextPrinter - Last printer used:{0}", printerIpAddr);
                    ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Info);
                    // With no last-used printer the ordered preference is skipped and the method
                    // goes straight to the list scan.
                    if (!String.IsNullOrEmpty(printerIpAddr))
                    {
                        sequence = _DAL.GetSequence(queueID);
                        // Only ordered queues try to stay on the same printer. Other sequences
                        // fall through to the scan, where the address is cleared.
                        if (sequence == (short)ObroRio.QUEUE_SEQUENCE.Ordered)
                        {
                            string printerModel = String.Empty;
                            // BLLPrinter is disposed right after the lookup; only the model string
                            // is kept.
                            using (BLLPrinter printer = new BLLPrinter())
                            {
                                printerModel = printer.GetModel(printerIpAddr);
                            }

                            //If we couldn't find the model for the printer in the queue, throw an exception.
                            if (String.IsNullOrEmpty(printerModel))
                                throw new ArgumentException("Unknown printer model.");

                            //491068
                            if (sdkgen != null)
                            {
                                sdkgen.Disconnect();
                                sdkgen = null;
                            }

                            //Set up an instance of the correct printer.
                            switch (printerModel)
                            {
                                // The model string picks both the SDK class and the job limit: 2
                                // for the two labels sharing Z8SDK, and 1 for the Z3SDK and ZPLSDK
                                // cases.
                                case "ZXP_SERIES_7":
                                case "ZXP_SERIES_8":
                                    maxJobCount = 2;
                                    sdkgen = new MELVARIO.Z8SDK();
                                    break;
                                case "ZXP_SERIES_3":
                                    maxJobCount = 1;
                                    sdkgen = new MELVARIO.Z3SDK();
                                    break;
                                case "ZPL":
                                    maxJobCount = 1;
                                    sdkgen = new MELVARIO.ZPLSDK();
                                    break;
                                // An unrecognized model is fatal for this call. The printer is
                                // detached from its queue, an event is logged under the queue name
                                // taken from the printer's own record, and the exception ends the
                                // search instead of moving on to another printer.
                                default:
                                    //Printer model unknown, remove printer from queue, log a message and throw an exception
                                    ObroRio.PRINTER_REC printerRec = new ObroRio.PRINTER_REC();
                                    using (BLLPrinter printer = new BLLPrinter())
                                    {
                                        // GetRec fills printerRec so that the event below is
                                        // logged against the queue that the printer record names.
                                        printer.GetRec(printerIpAddr, ref printerRec);
                                    }
                                    using (BLLJob job = new BLLJob())
                                    {
                                        job.RemovePrinterFromQueue(printerIpAddr);
                                        string msg2 = String.Format("{0} Detached: Unknown printer model.", printerIpAddr);
                                        job.LogEvent(printerRec.queueName, msg2);
                                    }
                                    throw new ArgumentException("Unknown printer model.");
                            }

                            // Connect is given the address and 2f. If it fails, this branch only
                            // returns when the Z3SDK busy check further down says so.
                            if (sdkgen.Connect(printerIpAddr, 2f))
                            {
                                // The return value is treated as the number of jobs the printer
                                // holds and compared with maxJobCount. The alarm and error values
                                // left in sdkgen and printerStatus decide whether the printer is
                                // usable. Example: a Z8SDK printer returning 1 is under its limit
                                // of 2, while a Z3SDK printer returning 1 has reached its limit of
                                // 1.
                                retCode = sdkgen.GetPrinterStatus(ref printerStatus);
                                ObroRio.Logger.WriteToLog(String.Format("BLLQueue:GetNextPrinter - ipAddress:{0}, alarm:{1}, error:{2}", printerIpAddr, sdkgen.alarm, printerStatus.error), ObroRio.Logger.LogLevel.Info);
                                if (retCode < maxJobCount)
                                {
                                    // To stay on the last printer, both the alarm and the error
                                    // must be zero.
                                    if (sdkgen.alarm == 0 && printerStatus.error == 0)
                                        return printerIpAddr; //printer is free
                                    else if (printerStatus.error == 67)
                                    {
                                        // In the ordered branch, error 67 on the last-used printer
                                        // ends the search with an empty result instead of letting
                                        // another printer take the job.
                                        return String.Empty; //if the queue head is full allow the GUI, The card is already printed, at least it can read back
                                    }
                                    else
                                    {
                                        // Any other alarm or error makes the last printer unusable
                                        // for now. What happens next depends on whether it still
                                        // has active jobs.
                                        msg = String.Format("BLLQueue:GetNextPrinter - Printer {0} is not available, alarm {1}, error {2}", printerIpAddr, sdkgen.alarm, printerStatus.error);
                                        ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Debug);
                                        //printer is busy go for the next printer
                                        if (sdkgen != null) { sdkgen.Dispose(); sdkgen = null; }
                                        // The SDK object was disposed and nulled just above. The
                                        // finally block therefore skips it, and the list scan
                                        // creates a fresh one for each printer it checks.
                                        int activeJobCount = 0;
                                        using (DRAVIREX.DALJob dalJob = new DRAVIREX.DALJob())
                                        {
                                            activeJobCount = dalJob.GetActiveJobsForPrinter(printerIpAddr);
                                        }
                                        // With active jobs the caller gets an empty string. With
                                        // none the method falls through to the scan, which in
                                        // ordered mode starts with the latest job date and skips
                                        // this printer if it is the first row.
                                        if (activeJobCount > 0)
                                        {
                                            return String.Empty; //if we have active jobs -> Pending state, allow the GUI to write them off.
                                        }
                                    }
                                }
                                else
                                {
                                    // At or above the limit, an ordered queue waits on this
                                    // printer rather than trying another, so the caller gets an
                                    // empty string.
                                    msg = String.Format("BLLQueue:GetNextPrinter - Printer {0} already has {1} or more jobs", printerIpAddr, maxJobCount);
                                    ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Debug);
                                    return String.Empty;
                                }
                            }
                            else
                            {
                                // A failed connect to a Z3SDK printer that reports busy ends the
                                // search with an empty result. Any other failed connect falls
                                // through to the scan with sdkgen still set.
                                if (printerModel == "ZXP_SERIES_3")
                                {//GetPrinterStatus fails if the printer is busy, checked #491068
                                    if (((MELVARIO.Z3SDK)sdkgen).IsPrinterBusy)
                                    {
                                        return String.Empty;
                                    }
                                }
                            }
                        }
                    }
                    // Ordered queues scan the latest job date first and keep the last-used
                    // address, so a first row for that same printer is skipped. Other sequences
                    // clear the address and scan the earliest job date first.
                    if (sequence == (short)ObroRio.QUEUE_SEQUENCE.Ordered)
                        ds = _DAL.dsPrinterList(queueID, ObroRio.PRINTER_ORDER_BY.JobDate, ObroRio.ORDER_TYPE.Descending);
                    else
                    {
                        printerIpAddr = String.Empty;
                        ds = _DAL.dsPrinterList(queueID, ObroRio.PRINTER_ORDER_BY.JobDate, ObroRio.ORDER_TYPE.Ascending);
                    }

                    // A null DataSet skips the scan entirely. The method then returns whatever
                    // address is held at this point, which for an ordered queue is still the
                    // last-used printer.
                    if (ds != null)
                    {
                        // The address is cleared at the end of every pass. So only the first row
                        // is compared with the last-used printer; later rows are compared with the
                        // empty string, and only rows with an empty alias are skipped there.
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            //Get the next printer in the queue
                            if (!printerIpAddr.Equals(ds.Tables[0].Rows[i]["PrinterAlias"].ToString()))
                            {
                                printerIpAddr = ds.Tables[0].Rows[i]["PrinterAlias"].ToString();
                                // JobDate can be empty. The log line is written only when it has a
                                // value, with the date formatted to four fractional-second digits.
                                if (!String.IsNullOrEmpty(ds.Tables[0].Rows[i]["JobDate"].ToString()))
                                {
                                    string jobDate = Convert.ToDateTime(ds.Tables[0].Rows[i]["JobDate"]).ToString("yyyy-MM-dd HH:mm:ss.ffff");
                                    msg = String.Format("BLLQueue:GetNextPrinter - printerAlias:{0}, JobDate:{1}", printerIpAddr, jobDate);
                                    ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Info);
                                }

                                //Format of the rest of the printer names depends on the printer model
                                if (sdkgen == null)
                                {
                                    // The model is looked up only when no SDK object is live. It
                                    // is normally null here because each pass disposes it, but a
                                    // failed connect in the ordered branch can leave one set for
                                    // the first row, which then reuses that object's type and
                                    // limit.
                                    string printerModel = String.Empty;
                                    using (BLLPrinter printer = new BLLPrinter())
                                    {
                                        printerModel = printer.GetModel(printerIpAddr);
                                    }
                                    //If we couldn't find the model for the printer in the queue, throw an exception.
                                    if (String.IsNullOrEmpty(printerModel))
                                        throw new ArgumentException("Unknown printer model.");

                                    //Set up an instance of the correct printer.
                                    switch (printerModel)
                                    {
                                        // Same model-to-SDK and job-limit mapping as in the
                                        // ordered branch. Both copies have to agree, or the two
                                        // paths will treat the same printer differently.
                                        case "ZXP_SERIES_7":
                                        case "ZXP_SERIES_8":
                                            maxJobCount = 2;
                                            sdkgen = new MELVARIO.Z8SDK();
                                            break;
                                        case "ZXP_SERIES_3":
                                            maxJobCount = 1;
                                            sdkgen = new MELVARIO.Z3SDK();
                                            break;
                                        case "ZPL":
                                            maxJobCount = 1;
                                            sdkgen = new MELVARIO.ZPLSDK();
                                            break;
                                        // As above, a single printer with an unknown model is
                                        // detached and aborts the whole scan with an exception,
                                        // even if later rows could have been used.
                                        default:
                                            //Printer model unknown, remove printer from queue, log a message and throw an exception
                                            ObroRio.PRINTER_REC printerRec = new ObroRio.PRINTER_REC();
                                            using (BLLPrinter printer = new BLLPrinter())
                                            {
                                                printer.GetRec(printerIpAddr, ref printerRec);
                                            }
                                            using (BLLJob job = new BLLJob())
                                            {
                                                job.RemovePrinterFromQueue(printerIpAddr);
                                                string msg2 = String.Format("{0} Detached: Unknown printer model.", printerIpAddr);
                                                job.LogEvent(printerRec.queueName, msg2);
                                            }
                                            throw new ArgumentException("Unknown printer model.");
                                    }
                                }

                                // A printer that does not connect is skipped. The scan makes no
                                // busy check of its own.
                                if (sdkgen.Connect(printerIpAddr, 2f))
                                {
                                    retCode = sdkgen.GetPrinterStatus(ref printerStatus);
                                    ObroRio.Logger.WriteToLog(String.Format("BLLQueue:GetNextPrinter - ipAddress:{0}, alarm:{1}, error:{2}", printerIpAddr, sdkgen.alarm, printerStatus.error), ObroRio.Logger.LogLevel.Info);
                                    // Under its job limit, a printer is picked when it has no
                                    // alarm and no error, or when the queue is ordered and the
                                    // error is 67, whatever the alarm.
                                    if (retCode < maxJobCount)
                                    {
                                        //Check if the printer has any alarms or errors. 
                                        //It's possible to send a job to a printer that's out of cards with certain jobs, we filter those out
                                        if (!(sdkgen.alarm == 0 && printerStatus.error == 0) 
                                            && !(sequence == (short)ObroRio.QUEUE_SEQUENCE.Ordered && printerStatus.error == 67))
                                        {
                                            msg = String.Format("BLLQueue:GetNextPrinter - Printer {0} is not available, alarm {1}, error {2}", printerIpAddr, sdkgen.alarm, printerStatus.error);
                                            ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Debug);
                                            //printer is busy go for the next printer
                                        }
                                        else
                                        {
                                            // The first usable row wins. The early return still
                                            // runs the finally block, which disposes the SDK
                                            // object and the DataSet.
                                            return printerIpAddr; //printer is free
                                        }
                                    }
                                    else
                                    {
                                        // A printer at or above its limit is logged and skipped.
                                        // Unlike the ordered branch, the scan carries on to the
                                        // next row.
                                        msg = String.Format("BLLQueue:GetNextPrinter - Printer {0} already has {1} or more jobs", printerIpAddr, maxJobCount);
                                        ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Debug);
                                    }
                                }
                            }
                            // Clearing the address makes a scan that finds nothing return the
                            // empty string. Disposing the SDK object forces a fresh model lookup
                            // for the next row.
                            printerIpAddr = String.Empty;
                            if (sdkgen != null) { sdkgen.Dispose(); sdkgen = null; }
                        }
                    }
                }
                catch (Exception ex)
                {
                    printerIpAddr = string.Empty;
                    // The full exception text is logged, and the same exception is rethrown to the
                    // caller.
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    // The finally block runs on every return path, including the early returns
                    // inside the try, so the DataSet and any live SDK object are released there.
                    if (ds != null)
                    {
                        ds.Dispose();
                        ds = null;
                    }
                    if (sdkgen != null)
                    {
                        sdkgen.Dispose();
                        sdkgen = null;
                    }
                }
                // Reached only when no branch returned earlier. After at least one scanned row the
                // address is empty. With no rows, or a null DataSet, it is whatever was held
                // before the scan, which for an ordered queue is the last-used printer.
                return printerIpAddr;
            }
            /// <summary>
            /// Reads the queue's record and returns the description of each media type it
            /// references. It uses its own DALQueue and DALMedia objects rather than _DAL, and
            /// disposes each one after use.
            /// </summary>
            public void GetMedia(string queueName, out string ribbonDescr, out string filmDescr, out string lamTopDescr, out string lamBotDescr)
            {
                // Out parameters must be assigned on every path. Starting them empty also covers
                // the media kinds whose ID is 0.
                ribbonDescr = filmDescr = lamTopDescr = lamBotDescr = string.Empty;

                int queueID;
                ObroRio.QUEUE_REC qRec;
                try
                {
                    queueID = 0;
                    qRec = null;
                    using (DRAVIREX.DALQueue queue = new DRAVIREX.DALQueue())
                    {
                        queueID = queue.GetQueueID(queueName, true);
                        if (queueID == 0)
                            throw new ArgumentException("Queue [" + queueName + "] not found");

                        qRec = new ObroRio.QUEUE_REC();
                        // qRec has to exist before GetQueueRec fills it by reference.
                        queue.GetQueueRec(queueID, ref qRec);
                    }
                    using (DRAVIREX.DALMedia mediaDAL = new DRAVIREX.DALMedia())
                    {
                        // A description is fetched only for a non-zero ID. An ID of 0 means no
                        // media of that kind is set, and its output stays empty.
                        if (qRec.ribbonTypeID != 0)
                        {
                            ribbonDescr = mediaDAL.GetMediaDescr(qRec.ribbonTypeID);
                        }
                        if (qRec.filmTypeID != 0)
                        {
                            filmDescr = mediaDAL.GetMediaDescr(qRec.filmTypeID);
                        }
                        if (qRec.lamBotID != 0)
                        {
                            lamBotDescr = mediaDAL.GetMediaDescr(qRec.lamBotID);
                        }
                        if (qRec.lamTopID != 0)
                        {
                            lamTopDescr = mediaDAL.GetMediaDescr(qRec.lamTopID);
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
            /// Returns the initial and remaining counts for the four media kinds of a queue. All
            /// eight outputs start at 0 and are then passed by reference for the data layer to
            /// fill.
            /// </summary>
            public void GetMediaCount(
                string queueName,
                out int ribbonInitial,
                out int ribbonRemaining,
                out int filmInitial,
                out int filmRemaining,
                out int lamTopInitial,
                out int lamTopRemaining,
                out int lamBotInitial,
                out int lamBotRemaining)
            {
                ribbonInitial = ribbonRemaining = filmInitial = filmRemaining = lamTopInitial = lamTopRemaining = lamBotInitial = lamBotRemaining = 0;

                int queueID = 0;
                try
                {
                    using (DRAVIREX.DALQueue queue = new DRAVIREX.DALQueue())
                    {
                        // Uses a DALQueue created for this call rather than _DAL; it is disposed
                        // when the using block ends.
                        queueID = queue.GetQueueID(queueName, true);
                        if (queueID == 0)
                            throw new ArgumentException("Queue [" + queueName + "] not found");

                        queue.GetMediaCount(queueID, ref ribbonInitial, ref ribbonRemaining,
                        ref filmInitial, ref filmRemaining, ref lamTopInitial, ref lamTopRemaining,
                        ref lamBotInitial, ref lamBotRemaining);
                    }
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Fills rec from the queue's data. rec is handed to the data layer by reference, as
            /// the caller passed it in.
            /// </summary>
            public void GetRec(string queueName, ref ObroRio.QUEUE_REC rec)
            {
                try
                {
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");

                    _DAL.GetQueueRec(queueID, ref rec);
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Reads the queue's delete-pending flag. An unknown queue throws rather than returning
            /// false.
            /// </summary>
            public bool GetDeletePendingFlag(string queueName)
            {
                bool retVal = false;
                try
                {
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    
                    retVal = _DAL.GetDeletePending(queueID);
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }

                return retVal;
            }

            /// <summary>
            /// Reads the queue's strict flag. As with the other lookups, an unknown queue throws
            /// instead of yielding false.
            /// </summary>
            public bool GetStrictFlag(string queueName)
            {
                bool retVal = false;
                try
                {
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");

                    retVal = _DAL.GetStrictFlag(queueID);
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }

                return retVal;
            }


            /// <summary>
            /// The only method here that swallows errors. A zero ID and any exception from the
            /// lookup both yield false, and nothing is logged.
            /// </summary>
            public bool Exists(string queueName)
            {
                bool retVal = false;
                try
                {
                    int queueID = _DAL.GetQueueID(queueName, true);
                    retVal = (queueID != 0);
                }
                catch
                {
                    retVal = false;
                }
                return retVal;
            }

            /// <summary>
            /// Rejects a blank name before calling the data layer, throws for an unknown queue, and
            /// otherwise asks the data layer to update the queue's check date.
            /// </summary>
            public void UpdateCheckDate (string queueName)
            {
                
                try
                {
                    if (String.IsNullOrEmpty(queueName))
                        throw new ArgumentException("Queue Name cannot be blank");

                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");

                    _DAL.UpdateQueueCheckDate(queueID);
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Blank names are rejected first, then the name is resolved to an ID, and only then is
            /// the flag written.
            /// </summary>
            public void UpdateDeletePendingFlag(string queueName, bool delete)
            {
                try
                {
                    if (String.IsNullOrEmpty(queueName))
                        throw new ArgumentException("Queue Name cannot be blank");

                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");

                    // The flag is stored as an integer: true becomes 1, false becomes 0.
                    int flag = (delete?1:0);

                    _DAL.UpdateDeletePending(queueID, flag);
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Same checks as the delete-pending update. The strict flag is also passed to the data
            /// layer as 1 or 0.
            /// </summary>
            public void UpdateStrictFlag(string queueName, bool strict)
            {
                try
                {
                    if (String.IsNullOrEmpty(queueName))
                        throw new ArgumentException("Queue Name cannot be blank");

                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");

                    _DAL.UpdateStrictFlag(queueID, (strict ? 1 : 0));
                }
                catch (Exception ex)
                {
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Passes every argument unchanged to BLLJob.AddJob and returns the ID it gives back.
            /// zpsActionID is reused to hold that result.
            /// </summary>
            public int AddJob(string queueName, 
                              int zpsActionID, 
                              string senderUUID, 
                              short cardType, 
                              ObroRio.JOB_SOURCE source,
                              ObroRio.JOB_DESTINATION destination,
                              short copies, short sides, 
                              short thickness, 
                              bool mag, 
                              bool contact, 
                              bool contactless, 
                              short jobPriority, 
                              bool deleteAfter, 
                              string clientIPAddr)
            {
                //There's little point in doing validation here. The calls to job.GetJobRecBySenderUuid and
                //job.AddNewJob take the job information as parameters without informing the caller
                //of what they used internally, so I moved the validation into the data access layer.
                try
                {
                    // BLLJob is disposed when the call returns or throws.
                    using (BLLJob job = new BLLJob())
                    {
                        zpsActionID = job.AddJob(
                                              queueName, 
                                              zpsActionID, 
                                              senderUUID, 
                                              cardType, 
                                              source,
                                              destination,
                                              copies, 
                                              sides,
                                              thickness, 
                                              mag, 
                                              contact, 
                                              contactless, 
                                              jobPriority,
                                              deleteAfter, 
                                              clientIPAddr);
                    }
                }
                catch (Exception ex)
                {
                    zpsActionID = 0;
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
                return zpsActionID;
            }

            /// <summary>
            /// Copies each card row of the queue into a new array assigned to cardList and returns
            /// the row count. If the DataSet is null, cardList is left as passed in and 0 is
            /// returned.
            /// </summary>
            public int CardList (string queueName, ObroRio.CARD_ORDER_BY orderBy, ObroRio.ORDER_TYPE orderType, ref ObroRio.CARD_REC[] cardList)
            {
                int count = 0;

                try
                {
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");

                    using (DataSet ds = _DAL.dsCardList(queueID, orderBy, orderType))
                    {
                        if (ds != null)
                        {
                            count = ds.Tables[0].Rows.Count;
                            // The array is replaced, not appended to, so any earlier contents of
                            // cardList are dropped.
                            cardList = new ObroRio.CARD_REC[count];

                            for (int i = 0; i < count; i++)
                            {
                                cardList[i].cardID = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["CardID"]);
                                cardList[i].cardType = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["CardType"]);
                                cardList[i].partNumber = ds.Tables[0].Rows[i]["PartNumber"].ToString();
                                cardList[i].descr = ds.Tables[0].Rows[i]["Descr"].ToString();
                                cardList[i].thickness = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["Thickness"]);
                                cardList[i].mag = ObroRio.Globals.ConvertDataType<bool>(ds.Tables[0].Rows[i]["Mag"]);

                                // Coercivity is reduced to two values: 1 gives LowCo, and every
                                // other converted value, including 0, gives HighCo.
                                if (ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["Coercivity"]) == 1)
                                    cardList[i].coercivity = ObroRio.MAG_COERCIVITY.LowCo;
                                else
                                    cardList[i].coercivity = ObroRio.MAG_COERCIVITY.HighCo;

                                cardList[i].contact = ObroRio.Globals.ConvertDataType<bool>(ds.Tables[0].Rows[i]["Contact"]);
                                cardList[i].nonContact = ObroRio.Globals.ConvertDataType<bool>(ds.Tables[0].Rows[i]["NonContact"]);
                                cardList[i].xferTempTopSingle = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["XferTempTopSingle"]);
                                cardList[i].xferTempBotSingle = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["XferTempBotSingle"]);
                                cardList[i].xferTempTopDouble = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["XferTempTopDouble"]);
                                cardList[i].xferTempBotDouble = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["XferTempBotDouble"]);
                                cardList[i].xferSpeedInputSingle = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["XferSpeedInputSingle"]);
                                cardList[i].xferSpeedOutputSingle = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["XferSpeedOutputSingle"]);
                                // The double-sided speeds are read as Double, while the
                                // single-sided speeds above are short.
                                cardList[i].xferSpeedInputDouble = ObroRio.Globals.ConvertDataType<Double>(ds.Tables[0].Rows[i]["XferSpeedInputDouble"]);
                                cardList[i].xferSpeedOutputDouble = ObroRio.Globals.ConvertDataType<Double>(ds.Tables[0].Rows[i]["XferSpeedOutputDouble"]);
                                cardList[i].lamAdjTopTemp = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["LamAdjTopTemp"]);
                                cardList[i].lamAdjBotTemp = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["LamAdjBotTemp"]);
                                cardList[i].lamAdjSpeed = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["LamAdjSpeed"]);
                                cardList[i].calTable = ObroRio.Globals.ConvertDataType<short>(ds.Tables[0].Rows[i]["CalTable"]);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    count = 0;
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
                return count;
            }
            /// <summary>
            /// Returns the action ID and sender UUID of each job in one queue with the given state.
            /// A null DataSet leaves jobList untouched and returns 0.
            /// </summary>
            public int JobList(string queueName, ObroRio.JOB_STATE jobState, ref ObroRio.JOB_LIST[] jobList)
            {
                int retVal = 0;
                try
                {
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");

                    using (DataSet ds = _DAL.dsJobList(queueID, jobState))
                    {
                        if (ds != null)
                        {
                            retVal = ds.Tables[0].Rows.Count;
                            // The array length equals the row count, which is also the return
                            // value.
                            jobList = new ObroRio.JOB_LIST[retVal];

                            for (int i = 0; i < retVal; i++)
                            {
                                jobList[i].zpsActionID = ObroRio.Globals.ConvertDataType<Int32>(ds.Tables[0].Rows[i]["ZPSActionID"]);
                                jobList[i].senderUUID = ds.Tables[0].Rows[i]["SenderUUID"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    retVal = 0;
                    // This overload's log line puts the queue name and job state ahead of the
                    // exception text.
                    string msg = String.Format("BLLQueue:JobList - queueName:{0}, jobState:{1}, Exception: {2}", queueName, jobState, ex.ToString());
                    ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Error);
                    throw;

                }
                return retVal;
            }
            /// <summary>
            /// Same mapping as the overload above, but across all queues. No name is resolved here,
            /// so no not-found error is raised here.
            /// </summary>
            public int JobList(ObroRio.JOB_STATE jobState, ref ObroRio.JOB_LIST[] jobList)
            {
                int retVal = 0;
                try
                {
                    using (DataSet ds = _DAL.dsJobList(jobState))
                    {
                        if (ds != null)
                        {
                            retVal = ds.Tables[0].Rows.Count;
                            jobList = new ObroRio.JOB_LIST[retVal];

                            for (int i = 0; i < retVal; i++)
                            {
                                jobList[i].zpsActionID = ObroRio.Globals.ConvertDataType<Int32>(ds.Tables[0].Rows[i]["ZPSActionID"]);
                                jobList[i].senderUUID = ds.Tables[0].Rows[i]["SenderUUID"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    retVal = 0;
                    string msg = String.Format("BLLQueue:JobList - jobState:{0}, Exception: {1}", jobState, ex.ToString());
                    ObroRio.Logger.WriteToLog(msg, ObroRio.Logger.LogLevel.Error);
                    throw;

                }
                return retVal;
            }

            /// <summary>
            /// Lists every queue in the requested order. The Sequence column is converted straight
            /// into the QUEUE_SEQUENCE enum that GetNextPrinter compares against.
            /// </summary>
            public int List(ObroRio.QUEUE_ORDER_BY orderBy, ObroRio.ORDER_TYPE orderType, ref ObroRio.QUEUE_LIST[] queueList)
            {
                int count = 0;

                try
                {
                    using (DataSet ds = _DAL.dsQueueList(orderBy, orderType))
                    {
                        if (ds != null)
                        {
                            count = ds.Tables[0].Rows.Count;
                            queueList = new ObroRio.QUEUE_LIST[count];

                            // The loop bound reads the row count again; it equals count, the array
                            // length.
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                queueList[i].queueID = ObroRio.Globals.ConvertDataType<Int32>(ds.Tables[0].Rows[i]["QueueID"]);
                                queueList[i].queueName = ds.Tables[0].Rows[i]["QueueName"].ToString();
                                queueList[i].port = ObroRio.Globals.ConvertDataType<Int32>(ds.Tables[0].Rows[i]["Port"]);
                                queueList[i].model = ds.Tables[0].Rows[i]["Model"].ToString();
                                queueList[i].queueUrl = ds.Tables[0].Rows[i]["URL"].ToString();
                                queueList[i].sequence = ObroRio.Globals.ConvertDataType<ObroRio.QUEUE_SEQUENCE>(ds.Tables[0].Rows[i]["Sequence"]);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    count = 0;
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;

                }
                return count;
            }

            /// <summary>
            /// Copies the queue's media rows into a new mediaList array. The row count is both the
            /// return value and the array length.
            /// </summary>
            public int MediaList(string queueName, ref ObroRio.MEDIA_REC[] mediaList)
            {
                int count = 0;

                try
                {
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");

                    using (DataSet ds = _DAL.dsMediaList(queueID))
                    {

                        if (ds != null)
                        {
                            count = ds.Tables[0].Rows.Count;
                            mediaList = new ObroRio.MEDIA_REC[count];

                            for (int i = 0; i < count; i++)
                            {
                                mediaList[i].mediaID = ObroRio.Globals.ConvertDataType<Int32>(ds.Tables[0].Rows[i]["MediaID"]);
                                mediaList[i].descr = ds.Tables[0].Rows[i]["descr"].ToString();
                                mediaList[i].initialSize = ObroRio.Globals.ConvertDataType<Int32>(ds.Tables[0].Rows[i]["InitialSize"]);
                                mediaList[i].lamBotTemp = ObroRio.Globals.ConvertDataType<Int16>(ds.Tables[0].Rows[i]["LamBotTemp"]);
                                mediaList[i].lamSpeed = ObroRio.Globals.ConvertDataType<double>(ds.Tables[0].Rows[i]["LamSpeed"]);
                                mediaList[i].lamTopTemp = ObroRio.Globals.ConvertDataType<Int16>(ds.Tables[0].Rows[i]["LamTopTemp"]);
                                mediaList[i].oem = ds.Tables[0].Rows[i]["OEM"].ToString();
                                mediaList[i].registration = ds.Tables[0].Rows[i]["Registration"].ToString();
                                mediaList[i].thickness = ObroRio.Globals.ConvertDataType<double>(ds.Tables[0].Rows[i]["Thickness"]);
                                mediaList[i].width = ds.Tables[0].Rows[i]["Width"].ToString();
                                mediaList[i].printerType = ObroRio.Globals.ConvertDataType<Int32>(ds.Tables[0].Rows[i]["PrinterType"]);
                                // MediaType is converted straight into the MEDIA_TYPE enum. The
                                // width and registration columns stay as strings.
                                mediaList[i].mediaType = ObroRio.Globals.ConvertDataType<ObroRio.MEDIA_TYPE>(ds.Tables[0].Rows[i]["MediaType"]);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    count = 0;
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
                return count;
            }
            /// <summary>
            /// Lists the printers attached to a queue in the caller's order. This is the same
            /// data-layer query that GetNextPrinter runs with JobDate ordering.
            /// </summary>
            public int PrinterList(string queueName, ObroRio.PRINTER_ORDER_BY orderBy, ObroRio.ORDER_TYPE orderType, ref ObroRio.PRINTER_LIST[] printerList)
            {
                int count = 0;

                try
                {
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");

                    using (DataSet ds = _DAL.dsPrinterList(queueID, orderBy, orderType))
                    {
                        if (ds != null)
                        {
                            count = ds.Tables[0].Rows.Count;
                            printerList = new ObroRio.PRINTER_LIST[count];

                            for (int i = 0; i < count; i++)
                            {
                                printerList[i].printerID = ObroRio.Globals.ConvertDataType<Int32>(ds.Tables[0].Rows[i]["PrinterID"]);
                                printerList[i].printerName = ds.Tables[0].Rows[i]["PrinterName"].ToString();
                                // PrinterAlias is the value GetNextPrinter treats as the address
                                // to connect to.
                                printerList[i].printerAlias = ds.Tables[0].Rows[i]["PrinterAlias"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    count = 0;
                    ObroRio.Logger.WriteToLog(ex.ToString(), ObroRio.Logger.LogLevel.Error);
                    throw;
                }
                return count;
            }
        }
    }
}
