/*
 * Loads the CONTROLLER children of a specification node and finds the first controller that
 * accepts a type, format, branch and version.
 */
using System.Collections.Generic;
using System.Xml;

using FenteVo.Cooperation;
using FenteVo.GlobalShared;


namespace FenteVo.Files.EngineControlUnit.ContrSpec
{
    public class ContrSpecControllerList : List<ContrSpecController>
    {
        /// <summary>
        /// Appends after any controllers already in the list, such as those inherited through
        /// extends.
        /// </summary>
        public void LoadFromXML(XmlNode node)
        {
            XmlNode subNode = node.FirstChild;
            while (subNode != null)
            {
                if (subNode.Name == ContrSpecXMLTags.Controller)
                {
                    this.Add(new ContrSpecController(subNode, this));
                }
                subNode = subNode.NextSibling;
            }
        }

        /// <summary>
        /// Checks the entries in list order and returns the first one that matches, or null.
        /// </summary>
        public ContrSpecController FindController(ControllerType? controllerType, int cfgFormat, int branch, ApplicationVersion swVersion)
        {
            foreach (ContrSpecController contr in this)
            {
                if (contr.Matches(controllerType, cfgFormat, branch, swVersion))
                {
                    return contr;
                }
            }

            return null;
        }
   }
}
