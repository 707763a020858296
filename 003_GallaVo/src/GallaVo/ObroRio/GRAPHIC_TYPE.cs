/*
 * Graphic types with fixed numeric values: BMP is 0 and NA is 7.
 */
namespace GallaVo.ObroRio
{
    public enum GRAPHIC_TYPE
    {
        BMP = 0,
        NA = 7
    };
}
