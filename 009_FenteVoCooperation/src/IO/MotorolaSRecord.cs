using System;
using System.Linq;

namespace FenteVo.Cooperation.IO
{
    /// <summary>
    /// Kind of an S-record, by the digit after the "S".
    /// </summary>
    public enum RecordType
    {
        Header = 0,
        Data16 = 1,
        Data24 = 2,
        Data32 = 3,
        Count16 = 5,
        Count24 = 6,
        Termination32 = 7,
        Termination24 = 8,
        Termination16 = 9
    }

    /// <summary>
    /// One line of a Motorola S-record file: "S", type digit, byte count, address, data and
    /// checksum, all bytes as two hex digits.
    /// </summary>
    public class MotorolaSRecord
    {
        public RecordType Type { get; private set; }

        public uint Address { get; private set; }

        public byte[] Data { get; private set; }

        /// <summary>
        /// Parses one line; a wrong form, length or checksum throws <see cref="InvalidFormatException"/>.
        /// </summary>
        public void Load(string line)
        {
            line = line.Trim();
            if (line.Length < 4 || line[0] != 'S' || !Enum.IsDefined(typeof(RecordType), line[1] - '0'))
                throw new InvalidFormatException("Not an S-record: " + line);

            Type = (RecordType)(line[1] - '0');
            byte[] bytes;
            try
            {
                bytes = Conversion.FromHexString(line.Substring(2), null);
            }
            catch (FormatException)
            {
                throw new InvalidFormatException("Not an S-record: " + line);
            }

            // bytes: count, address, data, checksum; the count covers all but itself.
            int addressLength = GetAddressLength(Type);
            if (line.Length % 2 != 0 || bytes[0] != bytes.Length - 1 || bytes.Length < addressLength + 2)
                throw new InvalidFormatException("Wrong S-record length: " + line);
            if ((byte)~bytes.Take(bytes.Length - 1).Sum(b => b) != bytes[bytes.Length - 1])
                throw new InvalidFormatException("Wrong S-record checksum: " + line);

            Address = 0;
            for (int i = 1; i <= addressLength; i++)
                Address = (Address << 8) | bytes[i];
            Data = bytes.Skip(1 + addressLength).Take(bytes.Length - 2 - addressLength).ToArray();
        }

        private static int GetAddressLength(RecordType type)
        {
            switch (type)
            {
                case RecordType.Data24:
                case RecordType.Count24:
                case RecordType.Termination24:
                    return 3;
                case RecordType.Data32:
                case RecordType.Termination32:
                    return 4;
                default:
                    return 2;
            }
        }
    }
}
