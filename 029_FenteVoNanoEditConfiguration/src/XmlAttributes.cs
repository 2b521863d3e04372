/*
 * Holds the attribute names used when configuration objects are written to and read from XML, as
 * const strings, so readers and writers share one spelling. C# inlines const values into every
 * referencing assembly, so a changed string takes effect elsewhere only after those assemblies are
 * rebuilt. XML names are matched exactly and case-sensitively, so a single changed character makes
 * existing files unreadable by name.
 */
namespace FenteVo.NanoEdit.Configuration
{
    public class XmlAttributes
    {
        public const string LogIndex = "LogIndex";
        public const string Negation = "Negation";
        /// <summary>
        /// The XML name is shorter than the member name: files carry ConfLocked, so searching them
        /// for ConfigurationLocked finds nothing.
        /// </summary>
        public const string ConfigurationLocked = "ConfLocked";
        public const string CurveIndex = "CurveIndex";
        public const string Kind = "Kind";
        public const string DimensionGroup = "DimensionGroup";
        public const string AlternativeDimension = "AlternativeDimension";
        public const string Code = "Code";
        public const string X = "X";
        public const string Y = "Y";
        public const string Version = "Version";
        public const string Type = "Type";
        public const string ItemSize = "ItemSize";
        public const string MaxItems = "MaxItems";
        public const string Offset = "Offset";
        public const string Number = "Number";
        public const string RawData = "RawData";
        /// <summary>
        /// Serialized in upper case as CRC, unlike the member name.
        /// </summary>
        public const string Crc = "CRC";
        public const string ConfigFormat = "ConfigFormat";

        public const string ControllerId = "ControllerId";
        public const string ConfigurationLength = "ConfigurationLength";
        public const string ApplicationVersion = "ApplicationVersion";
        public const string ApplicationBranch = "ApplicationBranch";
        public const string Group = "Group";
        public const string DecimalPlaces = "DecimalPlaces";
        public const string Dimension = "Dimension";
        public const string Domain = "Domain";
        public const string LowLimit = "LowLimit";
        public const string HighLimit = "HighLimit";
        /// <summary>
        /// The member names are abbreviated, but the XML names are spelled out as LowLimitVariable
        /// and HighLimitVariable.
        /// </summary>
        public const string LowLimitVar = "LowLimitVariable";
        public const string HighLimitVar = "HighLimitVariable";
        public const string State = "State";
        /// <summary>
        /// Id and IdString are separate names, and exact matching means Id never matches IdString
        /// or ID.
        /// </summary>
        public const string Id = "Id";
        /// <summary>
        /// Value, Group, State and Dimension also appear in XmlTags with the same spelling. The
        /// same string serves as an element name there and an attribute name here, and XML keeps
        /// those two namespaces apart.
        /// </summary>
        public const string Value = "Value";
        public const string Mask = "Mask";
        public const string ParameterValue = "ParameterValue";
        public const string Text = "Text";
        public const string Align = "Align";
        public const string Name = "Name";
        public const string LogicalCode = "LogicalCode";
        public const string AllowedPositions = "AllowedPositions";
        public const string From = "From";
        public const string To = "To";
        /// <summary>
        /// Written as Const, not Constant.
        /// </summary>
        public const string Constant = "Const";
        public const string ResolutionFirst = "ResolutionFirst";
        public const string CurveCode = "CurveCode";
        public const string LogicalInputCode = "LogicalInputCode";
        public const string IsAnalog = "IsAnalog";
        public const string Reason = "Reason";
        public const string Description = "Description";
        public const string TimeStamp = "TimeStamp";

        public const string CfgCreator = "CfgCreator";

        public const string IdString = "IdString";

        public const string SerialNumber = "SerialNumber";

        public const string Length = "Length";
        public const string SizeX = "SizeX";
        public const string SizeY = "SizeY";
        public const string Pgn = "Pgn";
        public const string SourceAddress = "SourceAddress";
        public const string DestinationAddress = "DestinationAddress";
        public const string Priority = "Priority";
        public const string NotUsed = "NotUsed";
        public const string TransmitFrame = "TransmitFrame";
        public const string DataPage = "DataPage";
        public const string Request = "Request";
        public const string ValuesCount = "ValuesCount";
        public const string ValueIndex = "ValueIndex";
        public const string Period = "Period";
        public const string BitsFrom = "BitsFrom";
        public const string BitsLength = "BitsLength";
        public const string ValueType = "ValueType";
        public const string Range = "Range";
        public const string EngineCode = "EngineCode";
        public const string MajorVersion = "MajorVersion";
        public const string MinorVersion = "MinorVersion";

    }
}
