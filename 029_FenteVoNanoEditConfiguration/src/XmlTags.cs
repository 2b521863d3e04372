/*
 * Holds the element names for the configuration XML as const strings, which are inlined into
 * callers when they compile. Several names come in singular and plural pairs that differ by one
 * letter, such as SubTables and SubTable, Points and Point, Dimensions and Dimension, States and
 * State, and Conversions and Conversion. Because lookups by name are exact, swapping one name of a
 * pair silently targets the other element.
 */
namespace FenteVo.NanoEdit.Configuration
{
    public class XmlTags
    {
        public const string Archive = "Archive";
        public const string Cfg = "Cfg";
        public const string SubTables = "SubTables";
        public const string SubTable = "SubTable";
        public const string Input = "Input";
        public const string Output = "Output";
        public const string UserCurve = "UserCurve";
        public const string Points = "Points";
        public const string Point = "Point";
        /// <summary>
        /// Values and Value, and Parameters and Parameter, are also one-letter pairs.
        /// </summary>
        public const string Values = "Values";
        public const string Parameters = "Parameters";
        public const string DataItem = "DataItem";
        public const string Data = "Data";
        /// <summary>
        /// Header and TerminalHeader are distinct tags, and neither matches the other.
        /// </summary>
        public const string Header = "Header";
        public const string TerminalHeader = "TerminalHeader";
        public const string Dimensions = "Dimensions";
        public const string Dimension = "Dimension";
        public const string Value = "Value";
        public const string Parameter = "Parameter";

        public const string ConfigFeatures = "ConfigFeatures";
        public const string ConfigFeature = "ConfigFeature";
        public const string ShowMask = "ShowMask";
        public const string ShowMaskItem = "ShowMaskItem";
        public const string GroupItem = "GroupItem";
        public const string Group = "Group";
        public const string ValuesGroups = "ValuesGroups";
        public const string ParametersGroups = "ParametersGroups";
        public const string States = "States";
        public const string State = "State";
        public const string Line = "Line";
        public const string LogicalIO = "LogicalIO";
        public const string Conversion = "Conversion";
        public const string Conversions = "Conversions";
        public const string FixedCurves = "FixedCurves";
        public const string FixedCurve = "FixedCurve";
        public const string History = "History";
        public const string HistoryItem = "HistoryItem";
        public const string Controller = "Controller";
        public const string SupportedIcon = "SupportedIcon";
        public const string IconDefinition = "IconDefinition";
        public const string HistoryIcon = "HistoryIcon";

        public const string ControllerName = "ControllerName";

        /// <summary>
        /// The J1939 names keep the digits inside the tag, which XML allows after the first
        /// character.
        /// </summary>
        public const string J1939Frame = "J1939Frame";
        public const string J1939Value = "J1939Value";
        public const string J1939Ecu = "J1939Ecu";

        public const string Encrypted = "Encrypted";
    }
}
