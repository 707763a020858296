/*
 * Defines the numeric codes used across GallaVo.ObroRio for user roles, side and print settings,
 * field and sort selectors, media, discovery, job states, and wireless and magnetic-stripe
 * options. Most enums are sequential, but ROLE, PRINTER_TYPE and JOB_STATE use powers of two, so
 * their members can be combined bitwise. None of them carries the Flags attribute, so a combined
 * value prints as a bare number. Many members have explicit numbers, so those written values, not
 * member order, are what code depends on.
 */
namespace GallaVo.ObroRio
{
    #region PRINTER ENUMS
    /// <summary>
    /// The values skip 3, so Admin | SuperUser gives 3, which no member names.
    /// </summary>
    public enum ROLE { Guest = 0, Admin = 1, SuperUser = 2, User = 4 };
    public enum ORIENTATION { Portrait = 0, Landscape = 1 }
    public enum ROTATION { Rotate_0 = 0, Rotate_180 = 1 }
    /// <summary>
    /// Low is 3, after High, so comparing the numbers does not rank sharpness strength.
    /// </summary>
    public enum SHARPNESS { Off = 0, Normal = 1, High = 2, Low = 3 }
    public enum SIDE { Front = 0, Back = 1 };
    public enum OPACITY { Transparent = 0, OpaqueWhite = 1 }
    public enum QUEUE_SEQUENCE { RoundRobin = 0, Ordered = 1, Express = 2 };
    public enum PRINT_TYPE { Color = 0, MonoUV = 1, MonoK = 2, Overlay = 3, GrayUV = 4, GrayDye = 5, Monok_NoPanels = 6, Inhibit = 7, Helper = 8 };
    /// <summary>
    /// KMODE and K_CONV_TYPE share member names but use different numbers: Text is 1 here and 3
    /// there, so casting KMODE.Text to K_CONV_TYPE yields Halftone.
    /// </summary>
    public enum KMODE { None = 0, Text = 1, Barcode = 2, Mixed = 3, Picture = 4 };
    public enum K_CONV_TYPE { Diffusion = 0, Halftone = 1, Barcode = 2, Text = 3 };
    public enum TEXT_ALIGNMENT { Near = 0, Center = 1, Far = 2 }
    public enum USER_FIELD { UserName = 0, Password = 1, DisplayName = 2, Role = 3, Email = 4, Phone = 5, MobilePhone = 6, DeleteDate = 7 }
    public enum USER_ORDER_BY { DisplayName = 0, UserName = 1, Role = 2 }
    public enum PRINTER_FIELD
    {
        QueueID = 0,
        PrinterAlias = 1,
        PrinterName = 2,
        GroupID = 3,
        Model = 4,
        SerialNumber = 5,
        RibbonDescr = 6,
        FilmDescr = 7,
        LamTopDescr = 8,
        LamBotDescr = 9,
        Mag = 10,
        Contact = 11,
        Contactless = 12,
        RibbonPanelsRemaining = 13,
        FilmPanelsRemaining = 14,
        LamTopPanelsRemaining = 15,
        LamBotPanelsRemaining = 16,
        JobsPending = 17,
        JobsActive = 18,
        JobsComplete = 19,
        JobsTotal = 20,
        AlamValue = 21,
        ErrorValue = 22,
        Status = 23,
        AlertEnabled = 24,
        AlertUserID = 25,
        AlertContact = 26,
        AlertEmail = 27,
        AlertPhone = 28,
        AlertMobilePhone = 29,
        JobDate = 30,
        StatusDate = 31,
        DeleteDate = 32
    };
    /// <summary>
    /// Only Brightness has an explicit number; each later member is one more than the last, so
    /// Intensity_K is 11, and inserting a member shifts every value after it.
    /// </summary>
    public enum PRINTER_IMAGE_FIELD
    {
        Brightness = 0,
        Contrast,
        Saturation,
        Sharpen,
        Gamma,
        ColorScale_R,
        ColorScale_G,
        ColorScale_B,
        Intensity_Y,
        Intensity_M,
        Intensity_C,
        Intensity_K
    };
    public enum QUEUE_FIELD
    {
        QueueName = 0,
        Sequence = 1,
        Model = 2,
        RibbonTypeID = 3,
        FilmTypeID = 4,
        LamBotID = 5,
        LamTopID = 6,
        Sides = 7,
        Mag = 8,
        Contact = 9,
        Contactless = 10,
        ChgCounter = 11,
        DeleteDate = 12
    };
    public enum QUEUE_ORDER_BY { QueueName = 0, Model = 1, CreateDate = 2 };
    public enum MEDIA_ORDER_BY { MediaID = 0, MediaType = 1, Descr = 2, OEM = 3, PrinterType = 4 };
    public enum MEDIA_TYPE { Unknown = 0, Ribbon = 1, Film = 2, LaminateTop = 3, LaminateBottom = 4 };
    public enum PRINTER_ORDER_BY
    {
        PrinterAlias = 0,
        PrinterName = 1,
        Model = 2,
        Ribbon = 3,
        JobDate = 4,
        StatusDate = 5,
        Group = 6,
        Queue = 7
    };
    /// <summary>
    /// No member is 0, so default(PRINTER_TYPE) matches no name.
    /// </summary>
    public enum PRINTER_TYPE { ZXP8 = 1, ZXP7 = 2, ZXP3 = 4 };
    /// <summary>
    /// All is its own value, 2, not USB | Ethernet, which would be 1.
    /// </summary>
    public enum PRINTER_DISCOVERY_TYPE { USB = 0, Ethernet = 1, All = 2 };
    public enum PRINTER_REF_TYPE { Alias = 0, Name = 1 };
    public enum ORDER_TYPE { Ascending = 0, Descending = 1};
    /// <summary>
    /// Pending | Active gives 48, whose ToString is "48" because there is no Flags attribute; since
    /// All is 0, a test such as (state &amp; All) == All is true for every state.
    /// </summary>
    public enum JOB_STATE
    {
        All = 0,
        Completed = 1,
        Deleted = 2,
        Failed = 4,
        NextJob = 8,
        Pending = 16,
        Active = 32,
        Held = 64,
        Completed_Not_Deleted = 128
    };
    public enum JOB_SOURCE { ATM = 0, Magazine = 1, PresentLocation = 2 };
    #endregion

    #region SMART CARD PRINTER SDK
    public enum WIRELESS_SECURITY { Open = 0, WEP40 = 1, WEP104 = 2, WPA = 3, WPA2 = 4 }
    public enum WIRELESS_CRYPTO { None = 0, RC4 = 1, TKIP = 2, CCMP = 3 }
    #endregion

    #region SMART CARD
    public enum MAG_ENCODING_TYPE { ISO = 0, AAMVA = 1, JIS = 2, Custom = 3, Binary = 4 }
    public enum MAG_DATA_FORMAT { Ascii = 0, Hex = 1 }
    public enum MAG_COERCIVITY { HighCo = 0, LowCo = 1 }
    #endregion

}
