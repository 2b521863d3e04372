using System.Xml;

using FenteVo.Cooperation;

namespace FenteVo.Files.EngineControlUnit.ContrSpec
{
    /// <summary>
    /// One CONDITION or EXCLUSION record: the configuration formats "format" to "formatto" (either
    /// side open when missing or "all") and its BRANCH entries.
    /// </summary>
    public class ContrSpecConditionExclusion
    {
        public ContrSpecConditionExclusion(XmlNode node)
        {
            Format = CustomXMLParser.StrToInt(CustomXMLParser.GetAttributeOrSubTagStringValue(node, "format"));
            FormatTo = CustomXMLParser.StrToInt(CustomXMLParser.GetAttributeOrSubTagStringValue(node, "formatto"));
            Branches = new ContrSpecBranchList();
            Branches.LoadFromXML(node);
        }

        public int Format { get; private set; }
        public int FormatTo { get; private set; }
        public ContrSpecBranchList Branches { get; private set; }

        public bool Supports(int cfgFormat, int branch, ApplicationVersion swVersion)
        {
            return (Format == CustomXMLParserConsts.All || cfgFormat >= Format)
                && (FormatTo == CustomXMLParserConsts.All || cfgFormat <= FormatTo)
                && Branches.Supports(branch, swVersion);
        }
    }
}
