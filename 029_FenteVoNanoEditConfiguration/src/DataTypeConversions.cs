/*
 * Gives the byte size and signedness of each configuration data type.
 */
using System;

namespace FenteVo.NanoEdit.Configuration
{
    /// <summary>
    /// Represents different providers for converting various data types to bytes
    /// </summary>
    public class DataTypeConversions
    {
        /// <summary>
        /// Returns size in bytes from type
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>Size in bytes</returns>
        public static int TypeSize(DataType type)
        {
            switch (type)
            {
                case DataType.Int8: return 1;
                case DataType.Int16: return 2;
                case DataType.Int32: return 4;
                case DataType.Uns8: return 1;
                case DataType.Uns16: return 2;
                case DataType.Uns32: return 4;
                case DataType.Flo: return 4;
                case DataType.Dat: return 7;
                case DataType.Bin8: return 1;
                case DataType.Bin16: return 2;
                case DataType.Bin32: return 4;
                case DataType.Ftime: return 3;
                case DataType.Fdate: return 3;
                case DataType.Char: return 1;
                case DataType.StrList: return 1;
                case DataType.ShortStr: return 16;
                case DataType.LongStr: return 32;
                // Types not listed get 0, so a caller adding up sizes counts them as taking no
                // space.
                default: return 0;
            }
        }

        public static bool SignedType(DataType type)
        {
            // Only the three Int types and Flo count as signed; the unsigned types, StrList, the
            // binary, date, time, character and string types, and any unlisted value all give
            // false.
            switch (type)
            {
                case DataType.Int8:
                case DataType.Int16:
                case DataType.Int32:
                case DataType.Flo:
                    return true;
                case DataType.Uns8:
                case DataType.Uns16:
                case DataType.Uns32:
                case DataType.StrList:
                    return false;
                // These cases fall through to default together, so each of them returns false.
                case DataType.Dat:
                case DataType.Bin8:
                case DataType.Bin16:
                case DataType.Bin32:
                case DataType.Ftime:
                case DataType.Fdate:
                case DataType.Char:
                case DataType.ShortStr:
                case DataType.LongStr:
                default:
                    return false;
            }
        }
    }
}
