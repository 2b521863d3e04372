/*
 * Holds the specifications of one file. It loads them from the direct children of a root element,
 * adding each CONTRSPEC element in document order.
 */
using System.Collections.Generic;
using System.Xml;

namespace FenteVo.Library.EngineControlUnit.ContrSpec
{
    public class ContrSpecContrSpecList:List<ContrSpecContrSpec>
    {
        public ContrSpecContrSpecList(ContrSpecFile parent)
        {
            Parent = parent;
        }

        #region Properties

        public ContrSpecFile Parent { get; private set; }

        #endregion

        #region Methods

        public ContrSpecContrSpec FindContrSpec(string contrSpecID)
        {
            foreach (ContrSpecContrSpec contrSpec in this)
            {
                // Returns the first match, so with duplicate ids the later entries are never
                // found.
                if (contrSpec.ID == contrSpecID)
                    return contrSpec;
            }

            return null;
        }

        public void LoadFromXML(XmlNode node)
        {
            node = node.FirstChild;

            while (node != null)
            {
                if (node.Name == ContrSpecXMLTags.ContrSpec)
                {
                    // The new entry gets this list before it is added, so it can inherit only from
                    // earlier entries.
                    Add(new ContrSpecContrSpec(node, this));
                }

                node = node.NextSibling;
            }

        }


        #endregion

    }
}
