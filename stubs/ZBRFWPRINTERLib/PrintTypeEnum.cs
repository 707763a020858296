// Stand-in for the printer maker's COM printer library: the print types the drivers name.
// COLOR and K carry the values of the layers' PRINT_TYPE (Color, MonoK).
namespace ZBRFWPRINTERLib
{
    public enum PrintTypeEnum
    {
        PRINTTYPE_COLOR = 0,
        PRINTTYPE_MONO = 1,
        PRINTTYPE_K = 2,
        PRINTTYPE_RESIN_BLACK = 6
    }
}
