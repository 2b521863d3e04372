using System.Xml;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// Trida provadejici nacteni konfigurace stromu z xml
    /// </summary>
    public class ConfigurationTreeXml
    {
        private ConfigurationNodes _nodes;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ConfigurationTreeXml()
        {
            // A null parent marks this list as the root, where UserTexts must be set for texts to
            // resolve.
            _nodes = new ConfigurationNodes(null);
        }

        /// <summary>
        /// Load from xml file
        /// </summary>
        /// <param name="fileName">xlmfile name</param>
        public void LoadFromXml(string fileName)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(fileName);

            // Top level nodes are the direct children of the document element.
            XmlNode configurationNode = xDoc.DocumentElement;
            this.Nodes.LoadFromXml(configurationNode);
        }

        /// <summary>
        /// Trida popisujici kompletni strom 
        /// </summary>
        public ConfigurationNodes Nodes
        {
            get
            {
                return _nodes;
            }
        }
    }
}
