using System.Collections.Generic;
using System.Xml;
using FenteVo.ExternalUserTexts;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// Descriptor of node which is defined by configuration and will
    /// be filled withappropriate conf. data.
    /// </summary>
    public class CfgFilledNode : BasicNode
    {
        private readonly CfgFilledNodes _parent;
        private int _key;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">List of nodes</param>
        public CfgFilledNode(CfgFilledNodes parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Loads xml data
        /// </summary>
        /// <param name="xmlNode">Xml data node</param>
        public override void LoadFromXml(XmlNode xmlNode)
        {
            base.LoadFromXml(xmlNode);
            // Unlike the other attributes, key is required: a missing or non-numeric key throws
            // and aborts loading.
            _key = XmlConvert.ToInt32(xmlNode.Attributes["key"].Value);
        }

        /// <summary>
        /// Specific ID which identifies data in some structure.
        /// </summary>
        public int Key
        {
            get
            {
                return _key;
            }
        }

        /// <summary>
        /// Arbitrary object
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Xml file holding user texts which will be shown as node's title.
        /// </summary>
        public override UserTextsXml UserTexts
        {
            get
            {
                // Texts come from the owning list, which in turn takes them from its
                // ConfigurationNode, so a node needs a parent before its tooltip is read.
                return _parent.UserTexts;
            }
        }
    }

    /// <summary>
    /// List of CfgFilledNode 
    /// </summary>
    public class CfgFilledNodes : List<CfgFilledNode>
    {
        private readonly ConfigurationNode _parent;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Parent node.</param>
        public CfgFilledNodes(ConfigurationNode parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Load xml data
        /// </summary>
        /// <param name="xmlNode">Xml node with some key - value properties</param>
        public void LoadFromXml(XmlNode xmlNode)
        {
            // Only element children named cfgfillednode are loaded; comments, text and other
            // elements are skipped.
            xmlNode = xmlNode.FirstChild;
            while (xmlNode != null)
            {
                if (xmlNode.NodeType == XmlNodeType.Element)
                {
                    if (xmlNode.Name == "cfgfillednode")
                    {
                        var node = new CfgFilledNode(this);
                        node.LoadFromXml(xmlNode);
                        Add(node);
                    }
                }
                xmlNode = xmlNode.NextSibling;
            }
        }

        /// <summary>
        /// Returns node by key value 
        /// </summary>
        /// <param name="key">Key to find</param>
        /// <returns>Appropriate node</returns>
        public CfgFilledNode Node(int key)
        {
            // Linear search returning the first match, so with duplicate keys the earlier node
            // wins; null when the key is absent.
            foreach (CfgFilledNode node in this)
            {
                if (node.Key == key)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// User texts used to display nodes titles.
        /// </summary>
        public UserTextsXml UserTexts 
        {
            get
            {
                // The owning ConfigurationNode supplies the texts, so all filled nodes under one
                // tree node share them.
                return _parent.UserTexts;
            }
        }
    }
}
