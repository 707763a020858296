/*
 * Declares the printer-facing contract in EVVIFEN: plain data structs plus the IZBRSDK interface,
 * whose Get methods fill those structs through ref or out parameters. Print, PrintWithMag,
 * MagDataOnly and TestCard each hand back an actionID. CancelJob, GetJobStatus and ReadMagData
 * take an actionID to address a job. Everything here is internal, so only this assembly can see or
 * implement it.
 */
using GallaVo.ObroRio;

namespace EVVIFEN
{
    #region STRUCTURES
    /// <summary>
    /// All ten fields are strings, so in a default-constructed struct every one of them is null
    /// until GetDeviceInfo assigns it.
    /// </summary>
    internal struct DeviceInfoStruct
    {
        #region ATTRIBUTES
        public string fwVersion;
        public string headSerialNumber;
        public string heaterVersion;
        public string mac;
        public string mediaVersion;
        public string model;
        public string oemCode;
        public string serialNumber;
        public string vendor;
        public string zmotifVersion;
        #endregion
    }

    internal struct MagConfigStruct
    {
        #region ATTRIBUTES
        public string headType;
        public string stripeLocation;
        #endregion
    };

    internal struct SmartCardConfigStruct
    {
        public string commChannel;
        public string contact;
        public string contactless;
    };

    /// <summary>
    /// Holds job counters as ints and the status as text; GetPrinterStatus fills it by ref while
    /// returning a separate int of its own.
    /// </summary>
    internal struct PrinterStatusStruct
    {
        #region ATTRIBUTES
        public int error;
        public int jobErrors;
        public int jobsActive;
        public int jobsComplete;
        public int jobsPending;
        public int jobsTotal;
        public int nextActionID;
        public string status;
        #endregion
    };
    #endregion

    #region INTERFACES
    /// <summary>
    /// Every struct parameter is passed by ref, so C# requires the caller to initialise the struct,
    /// for example with default, before the call; out parameters need no prior value.
    /// </summary>
    internal interface IZBRSDK
    {
        #region ATTRIBUTES
        bool connected { get; set; }
        /// <summary>
        /// alarm is a short, but GetStatusMessageString takes a ushort, so passing it needs a cast;
        /// an unchecked cast turns an alarm of -1 into 65535.
        /// </summary>
        short alarm { get; set; }
        string alarmDescr { get; set; }
        string msg { get; set; }
        bool IsPrinterBusy { get; }
        bool HasLaminator { get; }
        /// <summary>
        /// SetDataDirectory and SetImageParams are set-only, so their current values cannot be read
        /// back through this interface.
        /// </summary>
        string SetDataDirectory { set; }
        PRINTER_IMAGE_PARAMS SetImageParams { set; }
        #endregion

        #region ACTIONS
        /// <summary>
        /// Takes raw numeric codes rather than the enum types, so the signature puts no limit on
        /// side, printType, graphicType or kConvType; graphicData carries the layer content as
        /// bytes.
        /// </summary>
        void BuildGraphicLayer(short side, short printType, int x, int y, int opacity, int fillColor, short graphicType, byte[] graphicData, int reference, int kConvType);
        void ClearGraphicLayers();
        #endregion

        #region METHODS
        void GetPrinters(GallaVo.ObroRio.PRINTER_DISCOVERY_TYPE discoveryType, out object objList);
        bool Connect(string ipAddr, float timeout);
        void Disconnect();
        void Reset(string ipAddress);
        void Reset();
        /// <summary>
        /// MagDataOnly, Print and PrintWithMag each return a short and output the actionID used by
        /// the later per-job calls.
        /// </summary>
        short MagDataOnly(int copies, string track1, string track2, string track3, out int actionID);
        /// <summary>
        /// Unlike the print calls, actionID is passed by ref here, so the caller must supply an
        /// initialised value; the three tracks also travel through ref strings.
        /// </summary>
        void ReadMagData(ref int actionID, ref string track1, ref string track2, ref string track3);
        short Print(int copies, out int actionID);
        short PrintWithMag(int copies, string track1, string track2, string track3, out int actionID);
        void CancelJob(int actionID, bool byUser);
        void GetJobStatus(int actionID, ref JobStatusStruct jss);
        void ClearError();
        void GetCardTypes(ref object cardTypes);
        void GetDeviceInfo(ref DeviceInfoStruct di);
        void GetMagneticEncoderConfiguration(ref MagConfigStruct mc);
        int GetPrinterStatus(ref PrinterStatusStruct ps);
        void GetSmartCardConfiguration(ref SmartCardConfigStruct sc);
        int GetTotalCardCount();
        int GetCardsLaminated();
        void SetTransferTempOffset(int topSnglOffset, int botSnglOffset, int topDblOffset, int botDblOffset);
        /// <summary>
        /// Returns the four offsets in the same order that SetTransferTempOffset takes them: top
        /// single, bottom single, top double, bottom double.
        /// </summary>
        void GetTransferTempOffsets(out int topSnglOffset, out int botSnglOffset, out int topDblOffset, out int botDblOffset); 
        /// <summary>
        /// Results typed as object, as in GetPrinters, GetCardTypes and GetJobList, must be cast by
        /// the caller to the runtime type they actually hold.
        /// </summary>
        void GetSensorStates(out object sensorStates);
        void GetSensorValues(out object sensorValues);
        void GetSDKVersions(ref GallaVo.ObroRio.SDK_VERSION prn, ref GallaVo.ObroRio.SDK_VERSION grp);
        void GetRibbonParameters(ref GallaVo.ObroRio.RIBBON_PARAMS rp);
        void SetPanelPowerLevels(GallaVo.ObroRio.PANEL_POWER_LEVELS ppl);
        void GetPanelPowerLevels(ref GallaVo.ObroRio.PANEL_POWER_LEVELS ppl);
        void GetNetworkParameters(ref GallaVo.ObroRio.NETWORK_PARAMS ns);
        void GetWirelessParameters(ref GallaVo.ObroRio.WIRELESS_PARAMS wp);
        void GetLaminatorStatus(out string status);
        void GetLaminatorFirmware(ref GallaVo.ObroRio.LAMINATOR_PARAMS lp);
        void GetEthernetFirmware(out string fwVer);
        void GetEthernetFirmware(string ipAddress, out string fwVer);
        void GetLaminateParameters(bool topLaminate, ref GallaVo.ObroRio.LAMINATE_PARAMS lp);
        void GetJobList(out object jobList);
        void GetFilmParameters(ref GallaVo.ObroRio.FILM_PARAMS fp);
        string GetStatusMessageString(ushort alarm);
        void GetConfiguration(out string xmlConfiguration);
        void SetConfiguration(string xmlConfiguration);
        void SetCleaningIntervals(int feederPath, int atmPath, int transferPath);
        void GetCleaningIntervals(out int feederPath, out int atmPath, out int transferPath);
        void GetCapabilities(out string xmlCapabilities);
        void GetAvailableMemory(out int ram, out int additional);
        void FirmwareDownload(string filename);
        bool RejectCard();
        bool Reprint(int copies);
        /// <summary>
        /// testImage is a raw byte code; like Print, this hands back an actionID, but through a
        /// void method with no status value returned.
        /// </summary>
        void TestCard(byte testImage, int copies, bool doubleSided, out int actionID);
        void SetPreFeedState(bool enable);
        bool GetPreFeedState();
        #region JOB CONTROLS
        /// <summary>
        /// Each job-control setter returns void, so nothing comes back to confirm the setting; the
        /// setters taking a short side need one call per side value.
        /// </summary>
        void JobControlCardThicknessSet(int cardThickness);
        void JobControlCardTypeSet(string cardType);
        /// <summary>
        /// Overloaded on int and string, so the argument's static type decides which overload runs.
        /// </summary>
        void JobControlDataSourceSet(int track);
        void JobControlDataSourceSet(string track);
        void JobControlDeleteAfterSet(bool delete);
        void JobControlSourceSet(int cardSource);
        void JobControlDestinationSet(string cardDestination);
        void JobControlMagCoercivitySet(string coercivity);
        void JobControlMagEncodeTypeSet(string encodeType);
        void JobControlMagVerificationSet(bool verify);
        void JobControlOrientationSet(short side, string sideOrientation);
        void JobControlRotationSet(short side, string sideRotation);
        void JobControlSharpnessSet(short side, string sideSharpness);
        void JobControlKModeSet(short side, short kMode);
        void JobControlColorPreheatSet(short preheat);
        void JobControlMonoPreheatSet(short side, short preheat);
        #endregion
        /// <summary>
        /// The interface does not extend IDisposable, so a variable of this type cannot go in a
        /// using statement, and Dispose has to be called explicitly.
        /// </summary>
        void Dispose();
        #endregion
    }
    #endregion
}
