/*
 * One print data entry of a job, keyed by zpsActionID: position, placement, fill colour, opacity,
 * print type, side, and obscure and overprint flags.
 */
namespace GallaVo.ObroRio
{
    public struct JOB_DATA_REC
    {
        public bool obscure;
        public bool overPrint;
        public int fillColor;
        public int placement;
        public int x;
        public int y;
        public int zpsActionID;
        public int kConvType;
        public short reference;
        public short preheat;
        public string createDate;
        public OPACITY opacity;
        public PRINT_TYPE printType;
        public SIDE side;
    }
}
