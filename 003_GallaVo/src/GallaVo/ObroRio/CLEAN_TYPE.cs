/*
 * Bit flags that select tables to clean. ALL = 4095 covers every listed bit, and no member uses
 * the value 1.
 */
namespace GallaVo.ObroRio
{
    public enum CLEAN_TYPE
    {
        ALL = 4095,
        Alert = 2,
        AlertContact = 4,
        Card = 8,
        Job = 16,
        Log = 32,
        Media = 64,
        Printer = 128,
        PrinterGroup = 256,
        Queue = 512,
        User = 1024
    };
}
