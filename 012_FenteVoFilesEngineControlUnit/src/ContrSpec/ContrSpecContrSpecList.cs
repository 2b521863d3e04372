/*
 * Holds a file's controller specifications, loaded in document order from the CONTRSPEC children
 * of a node. Each spec gets this list so it can resolve the spec it extends.
 */
using System.Collections.Generic;
using System.Xml;

using FenteVo.Cooperation;

namespace FenteVo.Files.EngineControlUnit.ContrSpec
{
    public class ContrSpecContrSpecList : List<ContrSpecContrSpec>
    {
        public ContrSpecContrSpecList(ContrSpecFile parent)
        {
            this.Parent = parent;
        }

        public ContrSpecFile Parent { get; private set; }

        /// <summary>
        /// Exact, case-sensitive id comparison; returns the first spec with that id, or null.
        /// </summary>
        public ContrSpecContrSpec FindContrSpec(string contrSpecID)
        {
            foreach (ContrSpecContrSpec ctrSpec in this)
            {
                if (ctrSpec.ID == contrSpecID)
                {
                    return ctrSpec;
                }
            }
            return null;
        }

        /// <summary>
        /// Appends to whatever the list already holds.
        /// </summary>
        public void LoadFromXML(XmlNode node)
        {
            XmlNode subNode = node.FirstChild;
            while (subNode != null)
            {
                if (subNode.Name == ContrSpecXMLTags.ContrSpec)
                {
                    // The spec is constructed before it is added, so while it loads it sees only
                    // the specs before it.
                    this.Add(new ContrSpecContrSpec(subNode, this));
                }
                subNode = subNode.NextSibling;
            }
        }
    }
}
