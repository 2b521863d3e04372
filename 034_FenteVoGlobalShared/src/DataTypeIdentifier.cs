/*
 * Names the byte codes of the communication-object data types, running from 0x01 to 0x1C.
 */
namespace FenteVo.GlobalShared
{
    /// <summary>
    /// Data types of controller communication objects, by the code that the configuration tables give.
    /// </summary>
    public enum DataTypeIdentifier : byte
    {
        /// <summary>
        /// The codes are consecutive with none skipped. Because the enum is backed by byte, casting
        /// any other byte gives an unnamed value rather than failing.
        /// </summary>
        Unsigned8 = 0x01,
        Unsigned16 = 0x02,
        Signed16 = 0x03,
        Unsigned8Extended = 0x04,
        Signed8 = 0x05,
        Unsigned32 = 0x06,
        Unsigned16Extended = 0x07,
        Signed32 = 0x08,
        Char = 0x09,
        ShortString = 0x0A,
        Binary8 = 0x0B,
        Binary16 = 0x0C,
        Binary32 = 0x0D,
        FDate = 0x0E,
        FTime = 0x0F,
        Timer = 0x10,
        LongString = 0x11,
        HugeString = 0x12,
        StringList = 0x13,
        IpAddress = 0x14,
        TelephoneNumber = 0x15,
        Email = 0x16,
        Domain = 0x17,
        Integer8 = 0x18,
        Integer32 = 0x19,
        Float = 0x1A,
        Bit = 0x1B,
        Bitmask = 0x1C
    }
}
