/*
 * Common base for controller data values. Each instance owns a fixed-size Data buffer sized from
 * its type identifier, filled either as a parameter or as a value, optionally with one state byte
 * per element. HasInvalidValue joins a subtype-specific check of the bytes with the sensor-fail
 * flag of the states, but only for data read as a value. CreateInstance maps an identifier to its
 * subclass, and Write copies Data out unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public abstract class DataType
    {
        /// <summary>
        /// Character shown in place of digits or bits whose value is invalid.
        /// </summary>
        public const char ErrorValueChar = '#';

        /// <summary>
        /// Data is allocated once at this size and never replaced, so every later read overwrites
        /// it in place.
        /// </summary>
        protected DataType(DataTypeIdentifier typeIdentifier, int size)
        {
            TypeIdentifier = typeIdentifier;
            Size = size;
            Data = new byte[size];
        }

        /// <summary>
        /// DataTypeLength throws for Domain, so variable-length types must use the constructor that
        /// takes an explicit size.
        /// </summary>
        protected DataType(DataTypeIdentifier typeIdentifier)
            : this(typeIdentifier, DataTypeDescription.DataTypeLength(typeIdentifier))
        { }

        public abstract override string ToString();

        public byte[] Data { get; }

        /// <summary>
        /// Per-element states: replaced by a new list whenever a read is given a state array, and
        /// left as they were when none is given.
        /// </summary>
        public List<ValueState> States { get; set; }

        public bool HasInvalidValue
        {
            // Parameters and objects built through the conversion operators keep IsValue false, so
            // they never report invalid; an Integer16 created from short.MinValue still prints its
            // number. Only a true result from IsValueInvalid counts, so null and false are treated
            // alike.
            get { return IsValue && (IsValueInvalid() == true || IsAnyStateInvalid()); }
        }

        public bool IsValue { get; set; }

        public DataTypeIdentifier TypeIdentifier { get; }

        public int Size { get; }

        /// <summary>
        /// decimalPlaces is only passed to the six numeric types, and dataLength is only used for
        /// Domain, which requires it. Identifiers without a case throw NotSupportedException.
        /// </summary>
        public static DataType CreateInstance(DataTypeIdentifier identifier, byte decimalPlaces = 0, int? dataLength = null)
        {
            switch (identifier)
            {
                case DataTypeIdentifier.Signed8:
                    return new Integer8(decimalPlaces);
                case DataTypeIdentifier.Signed16:
                    return new Integer16(decimalPlaces);
                case DataTypeIdentifier.Signed32:
                    return new Integer32(decimalPlaces);
                case DataTypeIdentifier.Unsigned8:
                    return new Unsigned8(decimalPlaces);
                case DataTypeIdentifier.Unsigned16:
                    return new Unsigned16(decimalPlaces);
                case DataTypeIdentifier.Unsigned32:
                    return new Unsigned32(decimalPlaces);
                case DataTypeIdentifier.Domain:
                    if(!dataLength.HasValue)
                        throw new ArgumentException("Domain must have length.");
                    return new Domain(dataLength.Value);
                case DataTypeIdentifier.Timer:
                    return new Timer();
                case DataTypeIdentifier.Binary8:
                    return new Binary8();
                case DataTypeIdentifier.Binary16:
                    return new Binary16();
                case DataTypeIdentifier.Binary32:
                    return new Binary32();
                case DataTypeIdentifier.FTime:
                    return new FTime();
                case DataTypeIdentifier.FDate:
                    return new FDate();
                case DataTypeIdentifier.Char:
                    return new Char();
                case DataTypeIdentifier.StringList:
                    return new StrList();
                case DataTypeIdentifier.ShortString:
                    return new ShortString();
                case DataTypeIdentifier.LongString:
                    return new LongString();
                case DataTypeIdentifier.HugeString:
                    return new HugeString();
                case DataTypeIdentifier.IpAddress:
                    return new IpAddress();
                case DataTypeIdentifier.TelephoneNumber:
                    return new TelephoneNumber();
                case DataTypeIdentifier.Email:
                    return new Email();
                default:
                    throw new NotSupportedException($"Data type {identifier} is not supported.");
            }
        }

        /// <summary>
        /// States is copied to a local so that the null check and the scan see the same list.
        /// </summary>
        public bool IsAnyStateInvalid()
        {
            var states = States;
            return states != null && states.Any(IsStateInvalid);
        }

        /// <summary>
        /// Throws when States is null or the index is outside the list.
        /// </summary>
        public bool IsStateInvalid(int index)
        {
            return IsStateInvalid(States[index]);
        }

        public bool IsStateInvalid(ValueState state)
        {
            return state.SensorFail.HasFlag(ProtectionState.Active);
        }

        /// <summary>
        /// Clears IsValue, so data read as a parameter is never reported invalid.
        /// </summary>
        public void ReadParameter(Stream stream)
        {
            Read(stream, false);
        }

        public void ReadParameter(byte[] data)
        {
            using (Stream stream = new MemoryStream(data))
            {
                ReadParameter(stream);
            }
        }

        /// <summary>
        /// Sets IsValue, and when states is given, builds one state entry per byte of it.
        /// </summary>
        public void ReadValue(Stream stream, byte[] states = null)
        {
            Read(stream, true, states);
        }

        public void ReadValue(byte[] data, byte[] states = null)
        {
            using (Stream stream = new MemoryStream(data))
            {
                ReadValue(stream, states);
            }
        }

        public void Write(Stream stream)
        {
            stream.Write(Data, 0, Data.Length);
        }

        /// <summary>
        /// Default for types with no reserved byte pattern; subclasses return true when Data holds
        /// their invalid marker.
        /// </summary>
        protected virtual bool? IsValueInvalid()
        {
            return null;
        }

        /// <summary>
        /// Zeroing first means a short stream leaves the tail at zero instead of old bytes;
        /// Stream.Read may return fewer bytes than asked, so it is repeated until Data is full.
        /// </summary>
        private void Read(Stream stream, bool isValue, byte[] states = null)
        {
            IsValue = isValue;
            for (int i = 0; i < Data.Length; ++i)
                Data[i] = 0x00;
            int offset = 0;
            int read;
            while (offset < Data.Length && (read = stream.Read(Data, offset, Data.Length - offset)) > 0)
                offset += read;
            // States are only replaced when a state array is passed, so earlier states survive a
            // read without one.
            if (states != null)
                ReadState(states); 
        }

        public void Read(byte[] data, bool isValue, byte[] states = null)
        {
            using (Stream stream = new MemoryStream(data))
            {
                Read(stream, isValue, states);
            }
        }

        /// <summary>
        /// Unlike the stream reads, this copies bytes without touching IsValue or States. Shorter
        /// input is padded with zeros, and longer input throws ArgumentException.
        /// </summary>
        protected void Read(byte[] bytes)
        {
            if(bytes.Length > Data.Length)
                throw new ArgumentException("User data too long.");
            for(int i = 0; i < Data.Length; ++i)
                Data[i] = bytes.Length > i ? bytes[i] : (byte)0x00;
        }

        /// <summary>
        /// Each byte becomes one ValueState; nothing checks the count against the number of
        /// elements in Data.
        /// </summary>
        private void ReadState(IEnumerable<byte> states)
        {
            States = new List<ValueState>();
            foreach (byte state in states)
            {
                ValueState newState = new ValueState
                {
                    State = state
                };
                States.Add(newState);
            }
        }
    }
}
