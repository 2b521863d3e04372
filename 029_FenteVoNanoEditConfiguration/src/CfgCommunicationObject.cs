/*
 * Defines a base for configuration entries addressed by a communication object number, plus a
 * table of fixed byte sizes used when reading such objects. The base stores the number, the domain
 * flag, a type byte and raw 16-bit limits, and loads and saves them as XML attributes. It converts
 * limits and the entry's data to decimals through DataParser, using the decimal places of the
 * current dimension. Derived classes supply the owning configuration and the data item. The
 * dimension index they set selects a unit from the configuration's dimension list, and when the
 * configuration uses the alternative dimension, the limits and the decimal data use the next list
 * entry.
 */
using System;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public class CommunicationObjectSize
    {
        /// <summary>
        /// Maximum read lengths that go with the object numbers of the same names in
        /// CommunicationObject. For example, Read asks for 4 bytes of the length object and uses
        /// their value as the size of the table read.
        /// </summary>
        public const ushort CfgLength = 4;
        public const ushort DongleAndIDChip = 68;
        public const ushort SerialNumber = 8;
        public const ushort HistoryCount = 2;
        public const ushort ControllerIdString = 32;

        public const ushort RunningHours = 4;
        public const ushort PowerConsumption = 4;
        public const ushort ReactivePowerConsumption = 4;
        public const ushort NumberOfStarts = 2;
        public const ushort APMSerialNumber = 4;
    }

    public abstract class CfgCommunicationObject
    {
        private bool domain;
        /// <summary>
        /// Holds either a DataType value or, for domain entries, a domain length. Type and
        /// DomainLength both read and write this one byte.
        /// </summary>
        private byte type;
        /// <summary>
        /// Limits are kept as raw 16-bit patterns; whether they count as signed is decided from
        /// Type only when they are read or saved.
        /// </summary>
        private ushort lowLimit;
        private ushort highLimit;
        private ushort number;

        /// <summary>
        /// Index into Cfg.Dimensions of the base unit; the alternative unit is the entry right
        /// after it.
        /// </summary>
        protected byte dimensionIndex;
        
        abstract protected CfgDataItem GetData();
        
        /// <summary>
        /// Reinterprets the raw limit by type: for a signed type, the short cast turns 0xFFFF into
        /// -1, while for an unsigned type it stays 65535. The value is converted to the alternative
        /// unit when that is active, turned back into raw bytes of Type, and then passed to
        /// DataParser.ToDecimal with the active dimension's decimal places.
        /// </summary>
        virtual protected decimal GetLowLimit()
        {
            int tmpData;
            if (DataTypeConversions.SignedType(Type))
            {
                tmpData = (short)lowLimit;
            }
            else
            {
                tmpData = (int)lowLimit;
            }

            if (Cfg.AlternativeDimension)
            {
                tmpData = ConvertToAlternativeDimension(tmpData);
            }

            return DataParser.ToDecimal(DataParser.ToRawData((long)tmpData, Type), Type, Dimension.DecimalPlaces);
        }

        /// <summary>
        /// Applies the same steps as GetLowLimit to highLimit, so both limits always come out in
        /// the same unit and scale.
        /// </summary>
        virtual protected decimal GetHighLimit()
        {
            int tmpData;
            if (DataTypeConversions.SignedType(Type))
            {
                tmpData = (short)highLimit;
            }
            else
            {
                tmpData = (int)highLimit;
            }

            if (Cfg.AlternativeDimension)
            {
                tmpData = ConvertToAlternativeDimension(tmpData);
            }

            return DataParser.ToDecimal(DataParser.ToRawData((long)tmpData, Type), Type, Dimension.DecimalPlaces);
        }

        /// <summary>
        /// Converts an integer in the base unit through the Celsius-to-Fahrenheit or bar-to-psi
        /// conversion as a whole number. DecimalsConverter then rescales it from the base entry's
        /// decimal places to those of the following entry. Other dimension groups pass through
        /// unchanged. Cfg.Dimensions must hold an entry at dimensionIndex + 1.
        /// </summary>
        protected int ConvertToAlternativeDimension(int data)
        {
            CfgDimension CurrentDimension = Cfg.Dimensions[dimensionIndex];
            CfgDimension AlternativeDimension = Cfg.Dimensions[dimensionIndex + 1];

            switch ((DimensionFamily)Dimension.Group)
            {
                case DimensionFamily.Temperature:
                    return DecimalsConverter.ConvertInt(CurrentDimension.DecimalPlaces, AlternativeDimension.DecimalPlaces, (int)UnitConverter.CelsiusToFahrenheit((decimal)data));
                case DimensionFamily.Pressure:
                    return DecimalsConverter.ConvertInt(CurrentDimension.DecimalPlaces, AlternativeDimension.DecimalPlaces, (int)UnitConverter.BarToPsi((decimal)data));
                default:
                    return data;
            }
        }

        public abstract InteliNanoCfg Cfg
        {
            get;
        }

        /// <summary>
        /// Domain must be read before Type, because the Type attribute is parsed as a byte length
        /// for domain entries and as a DataType name otherwise. Limits are parsed as 64-bit numbers
        /// and truncated to 16 bits, so a signed "-1" is stored as 0xFFFF.
        /// </summary>
        virtual public void ReadFromXml(XmlNode Node)
        {
            number = XmlConvert.ToUInt16(Node.Attributes["Number"].Value);
            domain = XmlConvert.ToBoolean(Node.Attributes["Domain"].Value);
            if (Domain)
            {
                DomainLength = XmlConvert.ToByte(Node.Attributes["Type"].Value);
            }
            else
            {
                Type = (DataType)Enum.Parse(typeof(DataType), Node.Attributes["Type"].Value);
            }
            lowLimit = (ushort)XmlConvert.ToInt64(Node.Attributes["LowLimit"].Value);
            highLimit = (ushort)XmlConvert.ToInt64(Node.Attributes["HighLimit"].Value);
        }

        /// <summary>
        /// For signed types the limits are written as signed text, so that the Int64 parse and
        /// ushort cast in ReadFromXml restore the same bit pattern.
        /// </summary>
        virtual public void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteAttributeString("Number", XmlConvert.ToString(Number));
            Writer.WriteAttributeString("Dimension", XmlConvert.ToString(dimensionIndex));
            Writer.WriteAttributeString("Domain", XmlConvert.ToString(Domain));
            if (Domain)
            {
                Writer.WriteAttributeString("Type", XmlConvert.ToString(DomainLength));
            }
            else
            {
                Writer.WriteAttributeString("Type", Type.ToString());
            }
            if (DataTypeConversions.SignedType(Type))
            {
                Writer.WriteAttributeString("LowLimit", XmlConvert.ToString((short)lowLimit));
                Writer.WriteAttributeString("HighLimit", XmlConvert.ToString((short)highLimit));
            }
            else
            {
                Writer.WriteAttributeString("LowLimit", XmlConvert.ToString(lowLimit));
                Writer.WriteAttributeString("HighLimit", XmlConvert.ToString(highLimit));
            }
        }

        /// <summary>
        /// Picks the base entry or, when Cfg.AlternativeDimension is set, the entry after it. The
        /// limit and data conversions in this class take their decimal places from it.
        /// </summary>
        public CfgDimension Dimension
        {
            get
            {
                int alternativeOffset = (Cfg.AlternativeDimension ? 1 : 0);
                return Cfg.Dimensions[dimensionIndex + alternativeOffset];
            }
        }

        public bool Domain
        {
            set
            {
                domain = value;
            }
            get
            {
                return domain;
            }
        }

        public DataType Type
        {
            set
            {
                type = (byte)value;
            }
            get
            {
                return (DataType)type;
            }
        }

        public byte DomainLength
        {
            set
            {
                type = value;
            }
            get
            {
                return type;
            }
        }

        public decimal LowLimit
        {
            get
            {
                return GetLowLimit();
            }
        }

        public decimal HighLimit
        {
            get
            {
                return GetHighLimit();
            }
        }

        public ushort LowLimitAsUshort
        {
            set
            {
                lowLimit = value;
            }
            get
            {
                return lowLimit;
            }
        }

        public ushort HighLimitAsUshort
        {
            set
            {
                highLimit = value;
            }
            get
            {
                return highLimit;
            }
        }

        virtual public string Name
        {
            // Looks the display name up in the user texts under "co" followed by the number; for
            // example, object 8205 uses the key "co8205".
            get { return Cfg.UserTexts.GetText("co" + Number.ToString()); }
        }

        public ushort Number
        {
            set
            {
                number = value;
            }
            get
            {
                return number;
            }
        }

        public ushort DataIndex
        {
            set;
            get;
        }

        public CfgDataItem Data
        {
            get
            {
                return GetData();
            }
        }

        /// <summary>
        /// Converts between the data item's raw bytes and a decimal, using Type and the active
        /// dimension's decimal places. The setter replaces the item's raw data.
        /// </summary>
        public decimal DataAsDecimal
        {
            set
            {
                Data.RawData = DataParser.ToRawData(value, Type, (int)Dimension.DecimalPlaces);
            }
            get
            {
                return DataParser.ToDecimal(Data.RawData, Type, Dimension.DecimalPlaces);
            }
        }

        /// <summary>
        /// Integer view of the same raw bytes. It passes no decimal places, so no decimal scaling
        /// is applied.
        /// </summary>
        public int DataAsInt
        {
            set
            {
                Data.RawData = DataParser.ToRawData((long)value, Type);
            }
            get
            {
                return DataParser.ToInt(Data.RawData);
            }
        }

        /// <summary>
        /// Inclusive range check: DataAsDecimal must lie between LowLimit and HighLimit. Each
        /// evaluation reads Data twice.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return ((DataAsDecimal >= LowLimit) && (DataAsDecimal <= HighLimit));
            }
        }
    }
}
