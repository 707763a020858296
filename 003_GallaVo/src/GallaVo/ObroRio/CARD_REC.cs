/*
 * Carries one tblCard row as filled by DALCard.GetCardRec, including its transfer and lamination
 * settings.
 */
namespace GallaVo.ObroRio
{
    public struct CARD_REC
    {
        public bool contact;
        public bool mag;
        public bool nonContact;
        public double lamAdjSpeed;
        public double xferSpeedInputDouble;
        public double xferSpeedInputSingle;
        public double xferSpeedOutputDouble;
        public double xferSpeedOutputSingle;
        /// <summary>
        /// A value of 0 means no row was loaded, because GetCardRec zeroes this field first and
        /// sets it last.
        /// </summary>
        public int cardID;
        public short calTable;
        public short cardType;
        public short thickness;
        public short lamAdjBotTemp;
        public short lamAdjTopTemp;
        public short xferTempBotDouble;
        public short xferTempBotSingle;
        public short xferTempTopDouble;
        public short xferTempTopSingle;
        public string descr;
        public string partNumber;
        /// <summary>
        /// Dates are kept as strings; a null column arrives as an empty string.
        /// </summary>
        public string createDate;
        public string deleteDate;
        public string updtDate;
        public MAG_COERCIVITY coercivity;
    }
}
