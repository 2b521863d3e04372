using System.Xml;

using FenteVo.Cooperation;

namespace FenteVo.Files.EngineControlUnit.ContrSpec
{
    /// <summary>
    /// One BRANCH entry: an application branch ("br", "all" or missing for every branch) and the
    /// software versions it covers ("swver" to "swverto", either side open when missing).
    /// </summary>
    public class ContrSpecBranch
    {
        public ContrSpecBranch(XmlNode node)
        {
            Branch = CustomXMLParser.StrToInt(CustomXMLParser.GetAttributeOrSubTagStringValue(node, "br"));
            SoftwareVersion = CustomXMLParser.StrToFullVersion(CustomXMLParser.GetAttributeOrSubTagStringValue(node, "swver"));
            SoftwareVersionTo = CustomXMLParser.StrToFullVersion(CustomXMLParser.GetAttributeOrSubTagStringValue(node, "swverto"));
        }

        public int Branch { get; private set; }
        public ApplicationVersion SoftwareVersion { get; private set; }
        public ApplicationVersion SoftwareVersionTo { get; private set; }
    }
}
