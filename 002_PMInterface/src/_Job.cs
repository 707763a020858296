/*
 * Declares shared enums and field-only structs for job, printer, queue, template and
 * acknowledgement data. The structs hold no logic. Their public fields keep default values (0,
 * false, null) until a caller sets them. Each enum's later members are numbered implicitly,
 * counting up from the explicit zero.
 */
namespace PMInterface
{
    /// <summary>
    /// CSV is implicitly 1.
    /// </summary>
    public enum DATA_FORMAT
    {
        XML = 0,
        CSV
    };

    /// <summary>
    /// Implicit values: JPEG is 1, GIF is 2 and PNG is 3.
    /// </summary>
    public enum IMAGE_TYPE
    {
        BMP = 0,
        JPEG,
        GIF,
        PNG
    };

    /// <summary>
    /// Implicit values: COMPLETED is 1, DELETED is 2, HELD is 3 and PENDING is 4.
    /// </summary>
    public enum JOB_STATUS_TYPE
    {
        ACTIVE = 0,
        COMPLETED,
        DELETED,
        HELD,
        PENDING
    };

    /// <summary>
    /// Job상태정보를 반환하기 위한 구조른
    /// </summary>
    public struct JOB_STATE
    {
        /// <summary>
        /// The state is spread over separate flags rather than a single JOB_STATUS_TYPE value, so
        /// the struct does not stop several flags being true at once. There is no flag matching
        /// HELD.
        /// </summary>
        public int actionID;
        public bool pending;
        public bool active;
        public bool completed;
        public bool deleted;
    }

    /// <summary>
    /// Job상세상태정보를 반환하기 위한 구조
    /// </summary>
    public struct JOB_STATUS_DETAIL
    {
        public int     actionID;
        public int     errorCode;
        public string  ipAddr;
        public string  printingStatus;
        public string  queueName;
        public string  errorDetail;
        /// <summary>
        /// Dates are kept as strings, so their format is whatever the source supplied; no parsing
        /// happens here.
        /// </summary>
        public string  completeDate;
        public string  deleteDate;
        public string  receivedDate;
        public string  startDate;
    }

    /// <summary>
    /// Printer Information structure
    /// </summary>
    public struct PRINTER_DETAIL
    {
        public bool    contact;
        public bool    contactless;
        public bool    mag;
        public bool    online;
        /// <summary>
        /// Film temperatures use decimal, unlike the integer counters below.
        /// </summary>
        public decimal filmBottomTemp;
        public decimal filmTopTemp;
        public int     alarm;
        public int     cardsLaminated;
        public int     cardsPrinted;
        public int     errorValue;
        public int     filmPanelsRemaining;
        public int     jobsActive;
        public int     jobsComplete;
        public int     jobsTotal;
        public int     laminateBotPanelsRemaining;
        public int     laminateTopPanelsRemaining;
        public int     ribbonPanelsRemaining;
        public string  film;
        public string  ipAddr;
        public string  laminateBottom;
        public string  laminateTop;
        public string  model;
        public string  printerName;
        public string  groupName;
        public string  queueName;
        public string  ribbonDescr;
        public string  serialNumber;
        public string  status;
    }

    /// <summary>
    /// Printer Job Queue structure
    /// </summary>
    public struct QUEUE_DETAIL
    {
        public bool   contact;
        public bool   contactless;
        public bool   mag;
        public int    port;
        public int    sides;
        public string film;
        public string laminateBot;
        public string laminateTop;
        public string magEncodingType;
        public string model;
        public string queueName;
        public string ribbonDescr;
        public string sequence;
        public string url;
    }

    /// <summary>
    /// Job ACK
    /// </summary>
    public struct RESPONSE
    {
        /// <summary>
        /// All three fields are strings, including actionID, which is an int in JOB_STATE and
        /// JOB_STATUS_DETAIL.
        /// </summary>
        public string errCode;
        public string detail;
        public string actionID;
    }

    /// <summary>
    /// Holds one node, field and data triple as plain text.
    /// </summary>
    public struct TEMPLATE_DETAIL
    {
        public string node;
        public string field;
        public string data;
    }
}
