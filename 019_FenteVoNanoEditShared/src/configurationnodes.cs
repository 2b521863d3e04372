using System.Collections.Generic;
using System.Xml;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// Trida popisujici jednu polozku ve stromu konfigurace
    /// </summary>
    public class ConfigurationNode : BasicNode
    {
        /// <summary>
        /// Initial state of tree node
        /// </summary>
        public enum NodeState {Collapsed, Expanded}

        private readonly ConfigurationNodes _parent;
        private readonly ConfigurationNodes _nodes;
        private readonly TableCodes _subTablesCodes;
        private readonly CfgFilledNodes _cfgFilledNodes;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Parent node</param>
        public ConfigurationNode(ConfigurationNodes parent)
        {
            // Child collections are created here so Nodes, SubTablesCodes and CfgFilledNodes are
            // never null, even when the XML has none.
            _parent = parent;
            _nodes = new ConfigurationNodes(this);
            _subTablesCodes = new TableCodes();
            _cfgFilledNodes = new CfgFilledNodes(this);
        }

        /// <summary>
        /// Loads xml data
        /// </summary>
        /// <param name="configurationNode">Xml data node</param>
        public override void LoadFromXml(XmlNode configurationNode)
        {
            // Common attributes such as icon, tooltip, colour and help settings are read first by
            // BasicNode.
            base.LoadFromXml(configurationNode);

            try
            {
                // Missing or unknown types fall back to Text, and a missing state falls back to
                // Expanded.
                Type = (NodeType) NodeType.Parse(typeof (NodeType), configurationNode.Attributes["type"].Value);
            }
            catch
            {
                Type = NodeType.Text;
            }

            try
            {
                InitialState = (NodeState) NodeState.Parse(typeof (NodeState), configurationNode.Attributes["state"].Value);
            }
            catch
            {
                InitialState = NodeState.Expanded;
            }

            // The text attribute is required; without it this line throws and the load stops.
            TextCode = configurationNode.Attributes["text"].Value;

            XmlNode node = configurationNode.FirstChild;
            while (node != null)
            {
                // Children with other names are ignored; repeated sections append to the same
                // collection rather than replacing it.
                switch (node.Name)
                {
                    case "nodes":
                        this.Nodes.LoadFromXml(node);
                        break;

                    case "tables":
                        this.SubTablesCodes.LoadFromXml(node);
                        break;

                    case "cfgfillednodes":
                        this.CfgFilledNodes.LoadFromXml(node);
                        break;
                }
                node = node.NextSibling;
            }
        }

        /// <summary>
        /// Code of apropriate user text for node title
        /// </summary>
        public string TextCode { get; set; }

        /// <summary>
        /// Node text title
        /// </summary>
        public string Text { get { return this.UserTexts.GetText(this.TextCode);}}

        /// <summary>
        /// Child nodes
        /// </summary>
        public ConfigurationNodes Nodes { get { return _nodes; } }

        /// <summary>
        /// List of tables which will be displayed when is node selected.
        /// </summary>
        public TableCodes SubTablesCodes { get { return _subTablesCodes; } }

        /// <summary>
        /// List of filled nodes 
        /// </summary>
        public CfgFilledNodes CfgFilledNodes { get { return _cfgFilledNodes;}}

        /// <summary>
        /// Node's type
        /// </summary>
        public NodeType Type { get; set; }

        /// <summary>
        /// User texts to show appropriate texts for node
        /// </summary>
        public override UserTextsXml UserTexts
        {
            get
            {
                // Resolved through the parent chain up to the root list, whose own value is the
                // one used.
                return _parent.UserTexts;
            }
        }

        /// <summary>
        /// Initial state of tree node
        /// </summary>
        public NodeState InitialState { get; set; }
	
    }

    /// <summary>
    /// Kolekce trid popisujicich polozky ve stromu konfigurace
    /// </summary>
    public class ConfigurationNodes : List<ConfigurationNode>
    {
        private readonly ConfigurationNode _parent;
        private UserTextsXml _userTexts;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Parent node</param>
        public ConfigurationNodes(ConfigurationNode parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Loads xml data
        /// </summary>
        /// <param name="parentNode">Xml data node</param>
        public void LoadFromXml(XmlNode parentNode)
        {
            // Every child becomes a ConfigurationNode, with no node type or name check, so
            // comments or whitespace nodes here would be loaded too and fail on missing
            // attributes.
            XmlNode node = parentNode.FirstChild;
            while (node != null)
            {
                ConfigurationNode confNode = new ConfigurationNode(this);
                confNode.LoadFromXml(node);
                this.Add(confNode);
                node = node.NextSibling;
            }
        }

        /// <summary>
        /// User texts for appropriate strings which are used in all nodes.
        /// </summary>
        public UserTextsXml UserTexts 
        { 
            get
            {
                // Only the root list, made with a null parent, uses its stored value; nested lists
                // always defer to their parent, so setting it on them has no effect.
                return _parent == null ? _userTexts : _parent.UserTexts;
            }
            set
            {
                _userTexts = value;
            }
        }
}
}
