/*
 * Represents one CONTROLLER entry: a controller type, or "all" for any type, together with
 * condition and exclusion lists read from its child elements. Matches accepts a request only when
 * some condition accepts it, the type agrees, and no exclusion accepts it.
 */
using System.Xml.Serialization;
using System.Xml;

using FenteVo.Cooperation;
using FenteVo.GlobalShared;

namespace FenteVo.Files.EngineControlUnit.ContrSpec
{
    public class ContrSpecController
    {
        public ContrSpecController(XmlNode node, ContrSpecControllerList parent)
        {
            this.Controllers = parent;
            this.Condition = new ContrSpecConditionList();
            this.Exclusion = new ContrSpecExclusionList();

            this.LoadFromXML(node);
        }
        private void LoadFromXML(XmlNode node)
        {
            string strValue = CustomXMLParser.GetAttributeOrSubTagStringValue(node, "contrtype");
            // The exact string "all" stores null, which acts as a wildcard in Matches.
            if (strValue != "all")
            {
                // The parsed integer is cast through byte, so in an unchecked context only its low
                // eight bits remain (300 becomes 44).
                this.ControllerType = (ControllerType)(byte)CustomXMLParser.StrToInt(strValue);
            }
            else
            {
                this.ControllerType = null;
            }
            // SelectSingleNode returns the first CONDITION child; the list loader then continues
            // through the following siblings and also picks up any later CONDITION elements.
            XmlNode condNode = node.SelectSingleNode(ContrSpecXMLTags.Condition);
            if (condNode != null)
            {
                this.Condition.LoadFromXML(condNode);
            }
            XmlNode exclNode = node.SelectSingleNode(ContrSpecXMLTags.Exclusion);
            if (exclNode != null)
            {
                this.Exclusion.LoadFromXML(exclNode);
            }
        }

        public ContrSpecControllerList Controllers { get; private set; }
        public ContrSpecConditionExclusionList Condition { get; private set; }
        public ContrSpecConditionExclusionList Exclusion { get; private set; }
        public ControllerType? ControllerType { get; private set; }

        /// <summary>
        /// An entry with no conditions never matches, because an empty condition list reports
        /// false.
        /// </summary>
        public bool Matches(ControllerType? controllerType, int cfgFormat, int branch, ApplicationVersion swVersion)
        {
            if (this.Condition.Supports(cfgFormat, branch, swVersion))
            {
                // A null controllerType argument matches only entries of type "all".
                if (this.ControllerType == null || this.ControllerType == controllerType)
                {
                    return !this.Exclusion.Supports(cfgFormat, branch, swVersion);
                }
            }
            return false;
        }
    }
}
