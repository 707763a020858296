using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;

using DRAVIREX;
using GallaVo.ObroRio;
using System.Text.RegularExpressions;
using System.Threading;
using System.Data.SQLite;
using System.Management;




namespace GallaVo
{
    public partial class ZBRFW 
    {
        public partial class BLLQueue : IDisposable
        {
            private DALQueue _DAL;

            // Constructor
            public BLLQueue()
            {
                // The logger is initialized before the data access object is created, so failures
                // in DALQueue construction can be logged.
                ObroRio.InitLogger.Init();
                _DAL = new DALQueue();
            }

            // Destructor
            ~BLLQueue()
            {
                // The finalizer calls Dispose, so Dispose must tolerate being called more than
                // once and during finalization.
                Dispose();
            }

            // Create a new queue, or restore a deleted queue with the same name
            public void Add(string queueName, QUEUE_SEQUENCE sequence, string model, short sides, string ribbonTypeDescr, string filmTypeDescr, string lamBotDescr,
                string lamTopDescr, bool mag, MAG_ENCODING_TYPE encodingType, bool contact, bool contactless,bool strict)
            {
                try
                {
                    // validate parameters
                    if (queueName == "")
                        throw new ArgumentException("Queue Name is empty");

                    // Zero means "no queue"; every DAL lookup in this class uses 0 as not-found.
                    int queueNEWID = 0;
                    bool haveDeletePending = false;

                    // Check for valid queuName
                    if (Exists(queueName))
                        throw new ArgumentException("Queue [" + queueName + "] is already in use");

                    //if queue is delete but for specific reason still have queueId
                    queueNEWID = _DAL.GetQueueID(queueName, false);
                    // A soft-deleted row with this name is revived in place: its delete date is
                    // cleared and its pending flag reset, keeping the old ID.
                    if (queueNEWID > 0)
                    {
                        // The delete marks are cleared before the new settings are written, so the
                        // restored row is never left half-deleted.
                        _DAL.ClearDate(queueNEWID, JOB_DATE.DeleteDate);
                        _DAL.UpdateDeletePending(queueNEWID, 0);
                        haveDeletePending = true;
                    }
                    using (DALMedia mediaAccess = new DALMedia())
                    {
                     

                        // Media descriptions are not validated here; an unknown description stores
                        // whatever ID GetMediaID returns for it.
                        int ribbonMedID = mediaAccess.GetMediaID(ribbonTypeDescr);
                        int filmMedID  = mediaAccess.GetMediaID(filmTypeDescr);
                        int lamBotMedID = mediaAccess.GetMediaID(lamBotDescr);
                        int lamTopMedID = mediaAccess.GetMediaID(lamTopDescr);
                        int magNum = (mag) ? 1 : 0;

                        int contactNum = (contact == true) ? 1 : 0;
                        int contactlessNum = (contactless == true) ? 1 : 0;
                        int strictNum = (strict == true) ? 1 : 0;

                        // Create a new empty entry in the queue table
                        if (!haveDeletePending)
                        {
                            queueNEWID = _DAL.CreateQueue(queueName, (short)sequence, model, sides, ribbonMedID, filmMedID, lamBotMedID, lamTopMedID, magNum, (short)encodingType, contactNum, contactlessNum, strictNum);
                        }
                        else
                        {
                            // On restore the existing row is overwritten with the new settings,
                            // and no new row is created.
                            _DAL.UpdateQueue(queueNEWID, (short)sequence, model, sides, ribbonMedID, filmMedID, lamBotMedID, lamTopMedID, magNum, (short)encodingType, contactNum, contactlessNum, strictNum);
                        }
                        // A zero ID here means CreateQueue failed to insert the row.
                        if (queueNEWID == 0)
                            throw new ArgumentException("Queue [" + queueName + "] not added");
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

            }

            // Delete a queue and all of its jobtable entries
            public void Delete(string queueName)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");

                    // Get the queue's current data
                    QUEUE_REC queueRec = new QUEUE_REC();
                    _DAL.GetQueueRec(queueID, ref queueRec);

                    // 9100 queue cannot be deleted
                    if (queueRec.port == 9100)
                        throw new ArgumentException(String.Format("Deletion of port 9100 queue ({0}) is not permitted.", queueName));

                    // Mark queue for deletion
                    _DAL.UpdateDeletePending(queueID, 1);
                    Thread.Sleep(100);

                    // Return any PENDING jobs
                    bool pendingListTimeOut = _DAL.GetDeletePending(queueID);


                    // Set PEDNING jobs to Error
                    cancelPendingJobs(queueName);

                    // Return any PRINTING jobs
                    int timeOut = 30000;    //30 Seconds
                    // Active jobs are given up to 30,000 ms to finish cancelling before the queue
                    // row is removed.
                    cancelActiveJobs(queueName, timeOut);

                    // Now Delete queue
                    _DAL.DeleteQueue(queueID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            // Attach a card to a queue
            public void AttachCard(string queueName, string cardDescr)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    // Get the card id from the description and validate it
                    int cardID = 0;
                    using (DALCard cardAccess = new DALCard())
                    {
                        cardID = cardAccess.GetCardID(cardDescr);
                    }
                    if (cardID == 0)
                    {
                        throw new ArgumentException("Card [" + cardDescr + "] not found");
                    }
        
                    // The change counter is bumped after every change to queue settings so that
                    // consumers can detect that the queue changed.
                    _DAL.AttachCard(queueID, cardID);
                    // Increment the queue's change counter
                    _DAL.IncrementChgCounter(queueID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            // Detach a card from a queue
            public void DetachCard(string queueName, string cardDescr)
            {
                try
                {
                    // do no allow removal of PVC by command line
                    if (Regex.IsMatch(cardDescr, "PVC",RegexOptions.IgnoreCase))
                    {
                        throw new ArgumentException("Removal of 'PVC' is not permitted");
                    }
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    // Get the card id from the description and validate it
                    int cardID = 0;
                    using (DALCard cardAccess = new DALCard())
                    {
                        cardID = cardAccess.GetCardID(cardDescr);
                    }
                    if (cardID == 0)
                        throw new ArgumentException("Card [" + cardDescr + "] not found");
                    // Check if the card is attached for the specified queue
                    if (_DAL.IsCardAttached(queueID, cardID) == false)
                        throw new ArgumentException("Card [" + cardDescr + "] is not attached");
                    // Delete the entries
                    _DAL.DetachCard(queueID, cardID);
                    // Increment the queue's change counter
                    _DAL.IncrementChgCounter(queueID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            // Detach all cards from a queue
            public void DetachAllCards(string queueName)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue Not Found");
                    // Delete all entries for the queue
                    _DAL.DetachAllCards(queueID);
                    // Increment the queue's change counter
                    _DAL.IncrementChgCounter(queueID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            // Attach a printer to a queue
            public void AttachPrinter(string queueName, string printerName)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    // Get the printer id from the name and validate it
                    int printerID = 0;
                    using (DALPrinter printerAccess = new DALPrinter())
                    {
                        printerID = printerAccess.GetPrinterID(printerName, true);
                    }
                    if (printerID == 0)
                        throw new ArgumentException("Printer [" + printerName + "] not found");
                    // Create a new entry in the queue printer table
                    _DAL.AttachPrinter(queueID, printerID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            // Detach a printer from a queue
            public void DetachPrinter(string queueName, string printerName)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    // Get the printer id from the name and validate it
                    int printerID = 0;
                    using (DALPrinter printerAccess = new DALPrinter())
                    {
                        printerID = printerAccess.GetPrinterID(printerName, true);
                    }
                    if (printerID == 0)
                        throw new ArgumentException("Printer [" + printerName + "] not found");
                    // Check if the printer is attached for the specified queue
                    
                        if (_DAL.IsPrinterAttached(queueID, printerID) == false)
                            throw new ArgumentException("Printer [" + printerName + "] is not attached");
                    
                    // Delete the entries
                    _DAL.DetachPrinter(printerID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

            }

            // Detach all printers from a queue
            public void DetachAllPrinters(string queueName)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue Not Found");
                    // Delete all entries for the queue
                    _DAL.DetachAllPrinters(queueID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            /// <summary>
            /// Sets one media slot, chosen by mediaType; an unknown description is rejected before
            /// anything is written.
            /// </summary>
            public void UpdateMedia(string queueName, string mediaDescr, MEDIA_TYPE mediaType)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                    {
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    }
                    // Get the media id from the description and validate it
                    int mediaID = 0;
                    using (DALMedia mediaAccess = new DALMedia())
                    {
                        mediaID = mediaAccess.GetMediaID(mediaDescr);
                    }
                    if (mediaID == 0)
                    {
                        throw new ArgumentException("Media [" + mediaDescr + "] not found");
                    }
                    // Update entry in queue table
                    _DAL.UpdateMedia(queueID, mediaID, mediaType);
                    // Increment the queue's change counter
                    _DAL.IncrementChgCounter(queueID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            // Update a queue's basic properties
            public void Update(string queueName, QUEUE_SEQUENCE sequence, string model, short sides, 
                string ribbonDescr, string filmDescr, string lamBotDescr, string lamTopDescr, 
                bool mag, bool contact, bool contactless)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    // Convert boolean to integer where necessary
                    short sequenceNum = (short)sequence;
                    int magEnabled = (mag) ? 1 : 0;
                    int contactEnabled = (contact) ? 1 : 0;
                    int contactlessEnabled = (contactless) ? 1 : 0;
                    // Get media ids from descriptions
                    using (DALMedia mediaAccess = new DALMedia())
                    {
                        int ribbonID = mediaAccess.GetMediaID(ribbonDescr);
                        int filmID = mediaAccess.GetMediaID(filmDescr);
                        int lamBotID = mediaAccess.GetMediaID(lamBotDescr);
                        int lamTopID = mediaAccess.GetMediaID(lamTopDescr);

                        // Update the queue row
                        _DAL.UpdateQueue(queueID, sequenceNum, model, sides, ribbonID, filmID, lamBotID, lamTopID, magEnabled, contactEnabled, contactlessEnabled);
                    }
                    // Update the queue encoders
                    _DAL.UpdateQueueEncoders(queueID, magEnabled, contactEnabled, contactlessEnabled);
                    // Increment the queue's change counter
                    _DAL.IncrementChgCounter(queueID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            /// <summary>
            /// Partial update: a null argument, or an empty media description, leaves that field
            /// unchanged.
            /// </summary>
            public void Update(string queueName, QUEUE_SEQUENCE? sequence, string model, short? sides,
              string ribbonDescr, string filmDescr, string lamBotDescr, string lamTopDescr,
              bool? mag, MAG_ENCODING_TYPE? encodingType, bool? contact, bool? contactless, bool? strict)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    // Convert boolean to integer where necessary
                    short? queueSequence = null;
                    if (sequence != null) queueSequence = (short)sequence;
                    int? magEnabled = null;
                    if (mag != null) magEnabled = ((bool)mag) ? 1 : 0;
                    int? contactEnabled = null;
                    if (contact != null) contactEnabled = ((bool)contact) ? 1 : 0;
                    int? contactlessEnabled = null;
                    if (contactless != null) contactlessEnabled = ((bool)contactless) ? 1 : 0;

                    int? strictEnabled = null;
                    if (strict != null) strictEnabled = ((bool)strict) ? 1 : 0;
                  

                    // Get media ids from descriptions
                    using (DALMedia mediaAccess = new DALMedia())
                    {
                        int? ribbonID = null;
                        int? filmID = null;
                        int? lamBotID = null;
                        int? lamTopID = null;
                        // An unknown, non-empty description is still passed on with whatever ID
                        // GetMediaID returns, not rejected.
                        if (!string.IsNullOrEmpty(ribbonDescr)) ribbonID = mediaAccess.GetMediaID(ribbonDescr);
                        if (!string.IsNullOrEmpty(filmDescr)) filmID = mediaAccess.GetMediaID(filmDescr);
                        if (!string.IsNullOrEmpty(lamBotDescr)) lamBotID = mediaAccess.GetMediaID(lamBotDescr);
                        if (!string.IsNullOrEmpty(lamTopDescr)) lamTopID = mediaAccess.GetMediaID(lamTopDescr);

                        // Update the queue row
                        _DAL.UpdateQueue(queueID, queueSequence, model, sides, ribbonID, filmID, lamBotID, lamTopID, 
                            magEnabled, (short?)encodingType, contactEnabled, contactlessEnabled, strictEnabled);
                    }



                    // Increment the queue's change counter
                    _DAL.IncrementChgCounter(queueID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            // Update a queue's encoders
            public void UpdateEncoders(string queueName, bool mag, bool contact, bool contactless)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    // Convert boolean to integer where necessary
                    int magEnabled = (mag) ? 1 : 0;
                    int contactEnabled = (contact) ? 1 : 0;
                    int contactlessEnabled = (contactless) ? 1 : 0;
                    // Update the encoders
                    _DAL.UpdateQueueEncoders(queueID, magEnabled, contactEnabled, contactlessEnabled);
                    // Increment the queue's change counter
                    _DAL.IncrementChgCounter(queueID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            // Update a queue's encoders
            public void UpdateEncoders(string queueName, bool? contact, bool? contactless)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    // Convert boolean to integer where necessary
                   
                    int? contactEnabled = null;
                    int? contactlessEnabled = null;
                    if (contact != null) contactEnabled  = (bool)contact ? 1 : 0;
                    if (contactless != null) contactlessEnabled = (bool)contactless ? 1 : 0;
                    // Update the encoders
                    _DAL.UpdateQueueEncoders(queueID, contactEnabled, contactlessEnabled);
                    // Increment the queue's change counter
                    _DAL.IncrementChgCounter(queueID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            // Update a queue's encoders
            public void UpdateEncoders(string queueName, bool? mag, short? magEncodingType)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                   
                   
                    int? magEnabled = null;                    
                    if (mag != null) magEnabled = (bool)mag ? 1 : 0;

                    // Update the encoders
                    _DAL.UpdateQueueEncoders(queueID, magEnabled, magEncodingType);
                    // Increment the queue's change counter
                    _DAL.IncrementChgCounter(queueID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }


            // Update all of a queue's medias
            public void UpdateMedia(string queueName, string ribbonDescr, string filmDescr, string lamTopDescr, string lamBotDescr)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                    {
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    }
                    // Update queue media
                    using (DALMedia mediaAccess = new DALMedia())
                    {
                        // Empty descriptions are skipped, so only the slots given are changed; the
                        // change counter is still bumped even if none are given.
                        if (!string.IsNullOrEmpty(ribbonDescr))
                            _DAL.UpdateQueueRibbonMedia(queueID, mediaAccess.GetMediaID(ribbonDescr));
                        if (!string.IsNullOrEmpty(filmDescr))
                            _DAL.UpdateQueueFilmMedia(queueID, mediaAccess.GetMediaID(filmDescr));
                        if (!string.IsNullOrEmpty(lamTopDescr))
                            _DAL.UpdateQueueLaminateMedia(queueID, true, mediaAccess.GetMediaID(lamTopDescr));
                        if (!string.IsNullOrEmpty(lamBotDescr))
                            _DAL.UpdateQueueLaminateMedia(queueID, false, mediaAccess.GetMediaID(lamBotDescr));

                    }
                    // Increment the queue's change counter
                    _DAL.IncrementChgCounter(queueID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            // Update a queue's sequence
            public void UpdateSequence(string queueName, QUEUE_SEQUENCE sequence)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                    {
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    }
                    // Update queue sequence
                    _DAL.UpdateQueueSequence(queueID, (short)sequence);
                    // Increment the queue's change counter
                    _DAL.IncrementChgCounter(queueID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            // Update a queue's sides
            public void UpdateSides(string queueName, short sides)
            {
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                    {
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    }
                    // Update queue sides
                    _DAL.UpdateQueueSides(queueID, sides);
                    // Increment the queue's change counter
                    _DAL.IncrementChgCounter(queueID);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
            }

            // Get the number of jobs for a queue in a certain state
            public int GetJobCount(string queueName, JOB_STATE jobState)
            {
                int jobCount = 0;
                try
                {
                    // Get the queue id from the name and validate it
                    int queueID = _DAL.GetQueueID(queueName, true);
                    if (queueID == 0)
                        throw new ArgumentException("Queue [" + queueName + "] not found");
                    // Get the number of jobs from the job table
                    jobCount = _DAL.GetJobCount(queueID, jobState);
                }
                catch (System.Exception ex)
                {
                    // The count is reset, but the rethrow means callers never receive it.
                    jobCount = 0;
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                return jobCount;
            }
        }
    }
}
