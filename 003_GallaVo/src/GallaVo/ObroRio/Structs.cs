using System;

namespace GallaVo.ObroRio
{
    /// <summary>
    /// Structure of Job
    /// </summary>
    public class JOB_REC
    {
        /// <summary>
        /// whether the card is contact or not
        /// </summary>
        public bool contact;
        /// <summary>
        /// whether the card is contactless or not
        /// </summary>
        public bool contactless;
        /// <summary>
        /// whether delete after printing
        /// </summary>
        public bool deleteAfter;
        /// <summary>
        /// whether the card is mag or not
        /// </summary>
        public bool mag;
        /// <summary>
        /// whether the job delete or not
        /// </summary>
        public bool deleteJob;
        /// <summary>
        /// queue ID
        /// </summary>
        public int queueID;
        /// <summary>
        /// ZPS Action ID
        /// </summary>
        public int zpsActionID;
        /// <summary>
        /// Card type
        /// </summary>
        public short cardType;
        /// <summary>
        /// print copies that user requests
        /// </summary>
        public short copies;
        /// <summary>
        /// Job Priority
        /// </summary>
        public short jobPriority;
        /// <summary>
        /// print sides
        /// </summary>
        public short sides;
        /// <summary>
        /// card thickness
        /// </summary>
        public short thickness;
        /// <summary>
        /// queue friendly name
        /// </summary>
        public string queueName;
        /// <summary>
        /// sender unique ID
        /// </summary>
        public string senderUUID;
        /// <summary>
        /// client IP address
        /// </summary>
        public string clientIPAddr;
        /// <summary>
        /// date when the job completes
        /// </summary>
        public string completeDate;
        /// <summary>
        /// date when the job deletes
        /// </summary>
        public string deleteDate;
        /// <summary>
        /// date when the server receives the job
        /// </summary>
        public string receivedDate;
        /// <summary>
        /// job start date
        /// </summary>
        public string startDate;
        /// <summary>
        /// job status date
        /// </summary>
        public string statusDate;
        /// <summary>
        /// job update date
        /// </summary>
        public string updtDate;
        /// <summary>
        /// destination
        /// </summary>
        public JOB_DESTINATION destination;
        /// <summary>
        /// source
        /// </summary>
        public JOB_SOURCE source;

    }

    /// <summary>
    /// Structure of PrintJob
    /// </summary>
    public class PRINT_JOB_REC
    {
        /// <summary>
        /// Error code
        /// </summary>
        public int errorCode;
        /// <summary>
        /// Print Action ID
        /// </summary>
        public int printerActionID;
        /// <summary>
        /// ID of Job serviced by ZPS
        /// </summary>
        public int zpsActionID;
        /// <summary>
        /// Number of print copies completed
        /// </summary>
        public short copiesCompleted;
        /// <summary>
        /// Number of print copies requested
        /// </summary>
        public short copiesRequested;
        /// <summary>
        /// card position
        /// </summary>
        public string cardPosition;
        /// <summary>
        /// contact status
        /// </summary>
        public string contactStatus;
        /// <summary>
        /// contact less status
        /// </summary>
        public string contactlessStatus;
        /// <summary>
        /// printer alias name
        /// </summary>
        public string printerAlias;
        /// <summary>
        /// mag status
        /// </summary>
        public string magStatus;
        /// <summary>
        /// printing status
        /// </summary>
        public string printingStatus;
        /// <summary>
        /// create date
        /// </summary>
        public string createDate;
    }

    /// <summary>
    /// Structure of Queue
    /// </summary>
    public class QUEUE_REC
    {
        /// <summary>
        /// whether the queue is for contact or not
        /// </summary>
        public bool contact;
        /// <summary>
        /// whether the queue is for contactless or not
        /// </summary>
        public bool contactless;
        /// <summary>
        /// whether the queue is for mag or not
        /// </summary>
        public bool mag;
        /// <summary>
        /// whether delete is pending
        /// </summary>
        public bool deletePending;
        /// <summary>
        /// strict
        /// </summary>
        public bool strict;
        /// <summary>
        /// change counter
        /// </summary>
        public int chgCounter;
        /// <summary>
        /// film type ID
        /// </summary>
        public int filmTypeID;
        /// <summary>
        /// lam bot ID
        /// </summary>
        public int lamBotID;
        /// <summary>
        /// lam top ID
        /// </summary>
        public int lamTopID;
        /// <summary>
        /// port number
        /// </summary>
        public int port;
        /// <summary>
        /// queue ID
        /// </summary>
        public int queueID;
        /// <summary>
        /// ribbon type ID
        /// </summary>
        public int ribbonTypeID;
        /// <summary>
        /// side of print card
        /// </summary>
        public short sides;
        /// <summary>
        /// magEncoding type
        /// </summary>
        public short magEncodingType;
        /// <summary>
        /// printer model
        /// </summary>
        public string model;
        /// <summary>
        /// queue friendly name
        /// </summary>
        public string queueName;
        /// <summary>
        /// printer URL
        /// </summary>
        public string url;
        /// <summary>
        /// film type description
        /// </summary>
        public string filmTypeDescr;
        /// <summary>
        /// lam bot description
        /// </summary>
        public string lamBotDescr;
        /// <summary>
        /// lam top description
        /// </summary>
        public string lamTopDescr;
        /// <summary>
        /// ribbon type desription
        /// </summary>
        public string ribbonTypeDescr;
        /// <summary>
        /// create date
        /// </summary>
        public string createDate;
        /// <summary>
        /// delete date
        /// </summary>
        public string deleteDate;
        /// <summary>
        /// update date
        /// </summary>
        public string updtDate;
        /// <summary>
        /// queue sequence
        /// </summary>
        public QUEUE_SEQUENCE sequence;
    }

    /// <summary>
    /// Printer Image Parameter
    /// </summary>
    public class PRINTER_IMAGE_PARAMS
    {
        /// <summary>
        /// printer ID
        /// </summary>
        public int printerID;
        /// <summary>
        /// brightness
        /// </summary>
        public int brightness;
        /// <summary>
        /// contrast
        /// </summary>
        public int contrast;
        /// <summary>
        /// saturation
        /// </summary>
        public int saturation;
        /// <summary>
        /// sharpen
        /// </summary>
        public int sharpen;
        /// <summary>
        /// gamma
        /// </summary>
        public int gamma;
        /// <summary>
        /// R colorscale
        /// </summary>
        public int rColorScale;
        /// <summary>
        /// G colorscale
        /// </summary>
        public int gColorScale;
        /// <summary>
        /// B colorscale
        /// </summary>
        public int bColorScale;
        /// <summary>
        /// y intensity
        /// </summary>
        public int yIntensity;
        /// <summary>
        /// m intensity
        /// </summary>
        public int mIntensity;
        /// <summary>
        /// c intensity
        /// </summary>
        public int cIntensity;
        /// <summary>
        /// k intensity
        /// </summary>
        public int kIntensity;
        /// <summary>
        /// create date
        /// </summary>
        public string createDate;
        /// <summary>
        /// update date
        /// </summary>
        public string updateDate;
    }
}
