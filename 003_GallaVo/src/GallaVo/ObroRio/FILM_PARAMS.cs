/*
 * Describes a film supply: initial size, panels remaining, type, text identifiers, and top and
 * bottom temperatures.
 */
namespace GallaVo.ObroRio
{
    public struct FILM_PARAMS
    {
        public int initialSize;
        public int panelsRemaining;
        public int type;
        public string description;
        public string oemCode;
        public string partNumber;
        public double topTemp;
        public double bottomTemp;
    }
}
