namespace GallaVo.ObroRio
{
    public struct SDK_VERSION
    {
        public byte build;
        public byte major;
        public byte minor;
        public byte revision;
    }

    public struct SMART_CARD_CONFIG
    {
        public string commChannel;
        public string contact;
        public string contactless;
    }

    public struct LAMINATE_PARAMS
    {
        public int initialSize;
        public int panelsRemaining;
        public int type;
        public string description;
        public string oemCode;
        public string partNumber;
    }

    public struct RIBBON_PARAMS
    {
        public int initialSize;
        public int panelsRemaining;
        public int type;
        public string description;
        public string oemCode;
        public string partNumber;
    }

    #region PRINTER STRUCTS
    public struct PANEL_POWER_LEVELS
    {
        public byte cyan;
        public byte kDye;
        public byte kResinBack;
        public byte kResinFront;
        public byte magenta;
        public byte overlay;
        public byte yellow;
        public byte uvBack;
        public byte uvFront;
    }
    /// <summary>
    /// Short form of a group for listings; PRINTERGROUP_REC carries the full record with dates.
    /// </summary>
    public struct PRINTERGROUP_LIST
    {
        public int groupID;
        public string groupName;
        public string groupType;
    }
    public struct PRINTERGROUP_REC
    {
        public int groupID;
        public string groupDescr;
        public string groupType;
        public string createDate;
        public string deleteDate;
        public string updtDate;
    }
    /// <summary>
    /// USER_LIST holds both strRole and role; nothing here keeps them in step, so code that sets
    /// one sets the other.
    /// </summary>
    public struct USER_LIST
    {
        public int userID;
        public string displayName;
        public string userName;
        public string email;
        public string mobilePhone;
        public string phone;
        public string strRole;
        public ROLE role;
    }
    /// <summary>
    /// alertContact and alertEmail are single strings holding lists; alertEmail is comma separated
    /// per its comment.
    /// </summary>
    public struct PRINTER_ALERT_REC
    {
        /// <summary>
        /// llist of userIDs notified for event
        /// </summary>
        public string alertContact;
        /// <summary>
        /// list of emails for notification, separated by commas
        /// </summary>
        public string alertEmail;
        public string alertPhone;
        public string alertMobilePhone;
    }
    /// <summary>
    /// Lightweight row for printer listings; the full state is in PRINTER_REC, keyed by the same
    /// printerID.
    /// </summary>
    public struct PRINTER_LIST
    {
        /// <summary>
        /// Group unique identifier
        /// </summary>
        public int groupID;
        /// <summary>
        /// Printer unique identifier
        /// </summary>
        public int printerID;
        /// <summary>
        /// Queue unique identifier
        /// </summary>
        public int queueID;
        /// <summary>
        /// Group alias
        /// </summary>
        public string groupName;
        /// <summary>
        /// printer model
        /// </summary>
        public string model;
        /// <summary>
        /// Unique identifier to identify a single printer
        /// </summary>
        public string printerAlias;
        /// <summary>
        /// Unique resource identifier to identify a single printer
        /// </summary>
        public string printerName;
        /// <summary>
        /// Unique identifier to identify a queue
        /// </summary>
        public string queueName;
    }
    /// <summary>
    /// Printer data structure contains detailed information about the current
    /// printer state and status
    /// </summary>
    public struct PRINTER_REC
    {
        #region ATTRIBUTES
        /// <summary>
        /// Flag to determine if queue alerts are enabled
        /// </summary>
        public bool alertEnabled;
        /// <summary>
        /// Value to identify if printer has contact smart
        /// card encoder.
        /// </summary>
        public bool contact;
        /// <summary>
        /// Value to identify if printer has contactless
        /// smart card encoder
        /// </summary>
        public bool contactless;
        /// <summary>
        /// Value to identify if printer has mag encoder
        /// </summary>
        public bool mag;
        /// <summary>
        /// Value to identify if printer is online
        /// </summary>
        public bool online;
        /// <summary>
        /// Number of cards completed since printer last reset
        /// </summary>
        public int cardsLaminated;
        /// <summary>
        /// Number of cards printed since printer last reset
        /// </summary>
        public int cardsPrinted;
        /// <summary>
        /// Current numeric value of error (if one exists)
        /// </summary>
        public int errorValue;
        /// <summary>
        /// Number of completed jobs
        /// </summary>
        public int jobsComplete;
        /// <summary>
        /// Total number of jobs in queue
        /// </summary>
        public int jobsTotal;
        /// <summary>
        /// System-level unique identifier for printer
        /// </summary>
        public int printerID;
        /// <summary>
        /// System-level unique identifier for queue
        /// </summary>
        public int queueID;
        /// <summary>
        /// System-level unique identifier for group
        /// </summary>
        public int groupID;
        /// <summary>
        /// System-level unique identifier for contact userID
        /// </summary>
        public int alertContactID;
        /// <summary>
        /// Total amount of printer RAM in MB
        /// </summary>
        public int ram;
        /// <summary>
        /// magType is a free-form string, unlike the MAG_ENCODING_TYPE enum, so it is not checked
        /// against the enum values.
        /// </summary>
        public string magType;
        /// <summary>
        /// Current numeric value of alarm (if alarm condition exists)
        /// </summary>
        public short alarmValue;
        /// <summary>
        /// Number of jobs currently active
        /// </summary>
        public short jobsActive;
        /// <summary>
        /// Number of jobs pending in queue
        /// </summary>
        public short jobsPending;
        /// <summary>
        /// Model of printer (e.g. ZXP Series 8)
        /// </summary>
        public string model;
        /// <summary>
        /// Unique identifier to identify a single printer
        /// </summary>
        public string printerAlias;
        /// <summary>
        /// Unique resource identifier to identify a single printer
        /// </summary>
        public string printerName;
        /// <summary>
        /// Unique identifier to identify a queue
        /// </summary>
        public string queueName;
        /// <summary>
        /// Printer serial number
        /// </summary>
        public string serialNumber;
        /// <summary>
        /// Current status of printer (e.g. Idle)
        /// </summary>
        public string status;
        /// <summary>
        /// Current state of Laminator (used with ZXP Series 8 and 7 w/ laminator)
        /// </summary>
        public string laminatorStatus;
        /// <summary>
        /// Current group name associated with printer
        /// </summary>
        public string printerGroup;
        /// <summary>
        /// firmware version currently loaded on printer
        /// </summary>
        public string firmwareVersion;
        /// <summary>
        /// Head control board firmware version
        /// </summary>
        public string hcbVersion;
        /// <summary>
        /// Main application firmware version
        /// </summary>
        public string mabVersion;
        /// <summary>
        /// Laminator firmware version (if applicable)
        /// </summary>
        public string laminatorVersion;
        /// <summary>
        /// Dates in this struct are strings, so sorting or comparing them depends on the text
        /// format they were written in.
        /// </summary>
        public string laminatorMABVersion;
        /// <summary>
        /// date added to database
        /// </summary>
        public string createDate;
        /// <summary>
        /// date deleted from database
        /// </summary>
        public string deleteDate;
        /// <summary>
        /// last date job was added to queue
        /// </summary>
        public string jobDate;
        /// <summary>
        /// last updated printer status
        /// </summary>
        public string statusDate;
        /// <summary>
        /// date printer atrribute last updated
        /// </summary>
        public string updtDate;
        #endregion
    };
    /// <summary>
    /// Each media kind keeps an initial and a remaining panel count; for example 250 initial and 40
    /// remaining means 210 used, and both values are needed for such a figure.
    /// </summary>
    public struct PRINTER_MEDIA_REC
    {
        #region ATTRIBUTES
        public string ribbonDescr;
        public string filmDescr;
        public string lamTopDescr;
        public string lamBotDescr;
        public string updtDate;
        public double filmTopTemp;
        public double filmBottomTemp;
        public int printerID;
        public int ribbonPanelsInitial;
        public int ribbonPanelsRemaining;
        public int filmPanelsInitial;
        public int filmPanelsRemaining;
        public int lamTopPanelsInitial;
        public int lamTopPanelsRemaining;
        public int lamBotPanelsInitial;
        public int lamBotPanelsRemaining;
        #endregion
    };
    /// <summary>
    /// ipAddress, gateway and submask are strings with no format enforced here; when dhcpEnabled is
    /// true they may not reflect a fixed setting.
    /// </summary>
    public struct PRINTER_NETWORK_REC
    {
        #region ATTRIBUTES
        public int printerID;
        public string ipAddress;
        public string gateway;
        public string submask;
        public string macAddress;
        public string updtDate;
        /// <summary>
        /// Determines whether or not to DHCP
        /// </summary>
        public bool dhcpEnabled;
        #endregion
    };
    /// <summary>
    /// Matches PrinterStatusStruct in EVVIFEN field for field, so the two can be copied member by
    /// member; a field added to one needs the other too.
    /// </summary>
    public struct PRINTER_STATUS
    {
        public int error;
        public int jobErrors;
        public int jobsActive;
        public int jobsComplete;
        public int jobsPending;
        public int jobsTotal;
        public int nextActionID;
        public string status;
    };
    public struct QUEUE_LIST
    {
        public int port;
        public int queueID;
        public string model;
        public string queueName;
        public string queueUrl;
        public QUEUE_SEQUENCE sequence;
    };
    /// <summary>
    /// width and registration are strings while thickness is a double, so numeric use of width
    /// needs parsing.
    /// </summary>
    public struct MEDIA_REC
    {
        #region ATTRIBUTES
        public double lamSpeed;
        public double thickness;
        /// <summary>
        /// initial count of cards associated with this media type
        /// </summary>
        public int initialSize;
        public int mediaID;
        public int printerType;
        public short lamBotTemp;
        public short lamTopTemp;
        public string descr;
        public string oem;
        public string registration;
        public string width;
        public string createDate;
        public string deleteDate;
        public string updtDate;
        public MEDIA_TYPE mediaType;
        #endregion
    };
    public struct JOB_SIDE_REC
    {
        /// <summary>
        /// zpsActionID ties the side record to a job action ID such as the one returned by Print;
        /// kMode is a short, not the KMODE enum, so it needs a cast.
        /// </summary>
        public int zpsActionID;
        public short kMode;
        public string createDate;
        public ORIENTATION orientation;
        public ROTATION rotation;
        public SHARPNESS sharpness;
        public SIDE side;
    };
    #endregion

    #region SMART CARD PRINTER STRUCTS
    /// <summary>
    /// Same layout as JobStatusStruct in EVVIFEN; copiesCompleted and copiesRequested are short, so
    /// job sizes above 32767 copies do not fit.
    /// </summary>
    public struct JOB_STATUS
    {
        public int errorCode;
        public short copiesCompleted;
        public short copiesRequested;
        public string cardPosition;
        public string contactStatus;
        public string contactlessStatus;
        public string magStatus;
        public string printingStatus;
    };

    #endregion

    #region SMART CARD STRUCTURES
    public struct MAG_CONFIG
    {
        public string headType;
        public string stripeLocation;
    };
    #endregion

    /// <summary>
    /// Several fields share one declaration each; reordering them does not change behaviour, as
    /// nothing here relies on field order.
    /// </summary>
    public struct WIRELESS_PARAMS
    {
        public WIRELESS_CRYPTO crypto;
        public WIRELESS_SECURITY security;
        public bool snmpEnabled, dhcpEnabled, radioEnabled;
        public string gateway, ipAddress, mac, submask, ssid, bssid;
        public byte channel;
    }
    public struct NETWORK_PARAMS
    {
        public bool dhcpEnabled;
        public string gateway, ipAddress, mac, submask;
    }
    public struct LAMINATOR_PARAMS
    {
        public string serialNumber;
        public string firmWareVersion;
        public string mediaVersion;
    };
    public struct MEMORY_PARAMS
    {
        public int additional;
        public int ram;
    }

    #region EVENT LOG PARAMETERS
    public struct LOG_EVENT_REC
    {
        public int logEventID;
        public int userID;
        public string descr;
        public string alias;
        public string userName;
        public string logDate;
        public EVENT_ACTION_TYPE actionType;
        public EVENT_CATEGORY category;
    }
    public struct LOG_PRINTER_REC
    {
        #region ATTRIBUTES
        public int alertID;
        public int logPrinterID;
        /// <summary>
        /// event description
        /// </summary>
        public string descr;
        public string printerAlias;
        public string printerName;
        public string status;
        public string logDate;
        #endregion
    };
    public struct LOG_USER_REC
    {
        #region ATTRIBUTES
        public int userID;
        public string logDate;
        public string userName;
        public EVENT_ACTION_TYPE actionType;
        public ROLE role;
        #endregion
    };
    #endregion
}
