/*
 * Static metadata about the type identifiers: the byte length of each fixed-size type, whether it
 * counts as binary, string, string list, signed or numeric, and the value range of the numeric
 * ones. An instance pairs one identifier with its data length and a name-index flag. Domain gets a
 * separate constructor because its length cannot be looked up. DataType sizes its buffer through
 * DataTypeLength, so a new fixed-size type needs a case there as well as in
 * DataType.CreateInstance.
 */
using System;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class DataTypeDescription
    {
        /// <summary>
        /// DataTypeLength throws NotSupportedException for Domain and the other unsized
        /// identifiers, so those cannot be described through this constructor.
        /// </summary>
        public DataTypeDescription(DataTypeIdentifier identifier, bool isNameIndex)
        {
            Identifier = identifier;
            DataLength = DataTypeLength(identifier);
            IsNameIndex = isNameIndex;
        }

        /// <summary>
        /// The caller supplies the length; the name-index flag starts false and stays settable.
        /// </summary>
        public DataTypeDescription(int domainLength)
        {
            Identifier = DataTypeIdentifier.Domain;
            DataLength = domainLength;
            IsNameIndex = false;
        }

        public DataTypeIdentifier Identifier { get; }

        public bool IsDomain
        {
            get { return Identifier == DataTypeIdentifier.Domain; }
        }

        /// <summary>
        /// Each of these flags delegates to the matching static test, so instance and static
        /// answers agree.
        /// </summary>
        public bool IsBinary
        {
            get { return IsBinaryDataType(Identifier); }
        }

        public bool IsString
        {
            get { return IsStringDataType(Identifier); }
        }

        public bool IsStringList
        {
            get { return IsStringListDataType(Identifier); }
        }

        public bool IsSigned
        {
            get { return IsSignedDataType(Identifier); }
        }

        public bool IsNumber
        {
            get { return IsNumberDataType(Identifier); }
        }

        public bool IsNameIndex { get; set; }

        public int DataLength { get; }

        /// <summary>
        /// Lower bound of the range a numeric identifier can hold, returned as int; unsigned types
        /// start at 0, and non-numeric identifiers throw NotSupportedException.
        /// </summary>
        public static int GetMinValue(DataTypeIdentifier identifier)
        {
            switch (identifier)
            {
                case DataTypeIdentifier.Signed8:
                    return sbyte.MinValue;
                case DataTypeIdentifier.Signed16:
                    return short.MinValue;
                case DataTypeIdentifier.Signed32:
                    return int.MinValue;
                case DataTypeIdentifier.Unsigned8:
                case DataTypeIdentifier.Unsigned16:
                case DataTypeIdentifier.Unsigned32:
                    return 0;
                default:
                    throw new NotSupportedException($"Data type {identifier} is not a numerical type.");
            }
        }

        /// <summary>
        /// Upper bound for the six numeric identifiers, returned as int; for example, Unsigned16
        /// gives 65535. Any other identifier throws NotSupportedException.
        /// </summary>
        public static int GetMaxValue(DataTypeIdentifier identifier)
        {
            switch (identifier)
            {
                case DataTypeIdentifier.Signed8:
                    return sbyte.MaxValue;
                case DataTypeIdentifier.Signed16:
                    return short.MaxValue;
                case DataTypeIdentifier.Signed32:
                    return int.MaxValue;
                case DataTypeIdentifier.Unsigned8:
                    return byte.MaxValue;
                case DataTypeIdentifier.Unsigned16:
                    return ushort.MaxValue;
                case DataTypeIdentifier.Unsigned32:
                    return int.MaxValue;
                default:
                    throw new NotSupportedException($"Data type {identifier} is not a numerical type.");
            }
        }

        /// <summary>
        /// Only the three fixed-width bit-field identifiers count as binary.
        /// </summary>
        public static bool IsBinaryDataType(DataTypeIdentifier identifier)
        {
            switch (identifier)
            {
                case DataTypeIdentifier.Binary8:
                case DataTypeIdentifier.Binary16:
                case DataTypeIdentifier.Binary32:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// IpAddress, TelephoneNumber and Email are stored by String subclasses but are not counted
        /// here; only the three plain string lengths are.
        /// </summary>
        public static bool IsStringDataType(DataTypeIdentifier identifier)
        {
            switch (identifier)
            {
                case DataTypeIdentifier.ShortString:
                case DataTypeIdentifier.LongString:
                case DataTypeIdentifier.HugeString:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsStringListDataType(DataTypeIdentifier identifier)
        {
            return identifier == DataTypeIdentifier.StringList;
        }

        /// <summary>
        /// The signed identifiers are a subset of those accepted by IsNumberDataType.
        /// </summary>
        public static bool IsSignedDataType(DataTypeIdentifier identifier)
        {
            switch (identifier)
            {
                case DataTypeIdentifier.Signed8:
                case DataTypeIdentifier.Signed16:
                case DataTypeIdentifier.Signed32:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Covers the three signed and three unsigned integer identifiers; Char, StringList and the
        /// date and time types are not numbers here.
        /// </summary>
        public static bool IsNumberDataType(DataTypeIdentifier identifier)
        {
            switch (identifier)
            {
                case DataTypeIdentifier.Signed8:
                case DataTypeIdentifier.Signed16:
                case DataTypeIdentifier.Signed32:
                case DataTypeIdentifier.Unsigned8:
                case DataTypeIdentifier.Unsigned16:
                case DataTypeIdentifier.Unsigned32:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Byte width of each fixed-size identifier. The string types are fixed buffers padded with
        /// zeros, so their lengths here are upper limits on the encoded text.
        /// </summary>
        public static int DataTypeLength(DataTypeIdentifier identifier)
        {
            switch (identifier)
            {
                case DataTypeIdentifier.Signed8:
                case DataTypeIdentifier.Unsigned8:
                case DataTypeIdentifier.Binary8:
                case DataTypeIdentifier.Char:
                case DataTypeIdentifier.StringList:
                    return 1;
                case DataTypeIdentifier.Signed16:
                case DataTypeIdentifier.Unsigned16:
                case DataTypeIdentifier.Binary16:
                    return 2;
                // Three BCD bytes each: hour, minute and second for FTime, and day, month and year
                // for FDate.
                case DataTypeIdentifier.FTime:
                case DataTypeIdentifier.FDate:
                    return 3;
                case DataTypeIdentifier.Signed32:
                case DataTypeIdentifier.Unsigned32:
                case DataTypeIdentifier.Binary32:
                    return 4;
                case DataTypeIdentifier.Timer:
                    return 8;
                case DataTypeIdentifier.ShortString:
                    return 16;
                case DataTypeIdentifier.LongString:
                    return 32;
                case DataTypeIdentifier.HugeString:
                    return 64;
                case DataTypeIdentifier.IpAddress:
                    return 16;
                case DataTypeIdentifier.TelephoneNumber:
                    return 32;
                case DataTypeIdentifier.Email:
                    return 64;
                // These identifiers have no fixed length here and reach the same exception as
                // unknown ones, together with Domain, whose length comes from the caller.
                case DataTypeIdentifier.Integer8:
                case DataTypeIdentifier.Integer32:
                case DataTypeIdentifier.Unsigned8Extended:
                case DataTypeIdentifier.Unsigned16Extended:
                case DataTypeIdentifier.Float:
                case DataTypeIdentifier.Bit:
                case DataTypeIdentifier.Domain:
                default:
                    throw new NotSupportedException($"Data type {identifier} is not supported.");
            }
        }
    }
}
