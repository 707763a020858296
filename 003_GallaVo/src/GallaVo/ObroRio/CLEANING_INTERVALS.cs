/*
 * Holds three cleaning interval values: atmPath, feederPath and transferPath.
 */
namespace GallaVo.ObroRio
{
    public struct CLEANING_INTERVALS
    {
        public int atmPath;
        public int feederPath;
        public int transferPath;
    } // CLEANING_INTERVALS
}
