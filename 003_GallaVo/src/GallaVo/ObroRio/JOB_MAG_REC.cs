/*
 * One magnetic encoding entry of a job: track, data, format, coercivity, side, encoding type and
 * verify flag.
 */
namespace GallaVo.ObroRio
{
    public struct JOB_MAG_REC
    {
        public bool verify;
        public int zpsActionID;
        public short track;
        public string data;
        public string createDate;
        public MAG_COERCIVITY coercivity;
        public MAG_DATA_FORMAT format;
        public SIDE side;
        public MAG_ENCODING_TYPE encodeType;
    }
}
