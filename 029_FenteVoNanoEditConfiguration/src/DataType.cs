/*
 * Names value formats by explicit int codes; numbering skips values, so each name keeps its
 * written code whatever the member order.
 */
namespace FenteVo.NanoEdit.Configuration
{
    public enum DataType : int
    {
        Int8 = 2,
        Int16 = 3,
        Int32 = 4,
        Uns8 = 5,
        Uns16 = 6,
        Uns32 = 7,
        Flo = 8,
        Dat = 11,
        Bin8 = 64,
        Bin16 = 65,
        Bin32 = 66,
        Ftime = 67,
        Fdate = 68,
        Char = 69,
        StrList = 70,
        ShortStr = 71,
        LongStr = 72,
    }
}
