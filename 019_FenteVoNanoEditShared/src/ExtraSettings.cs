/*
 * Reads two optional boolean switches from an XML file in the product data directory when
 * constructed. A missing file, a root element other than extrasettings, or an absent or unreadable
 * node leaves the affected switch false.
 */
using System.IO;
using System.Xml;

namespace FenteVo.NanoEdit.Shared
{
    public class ExtraSettings
    {
        private const string FileName = "NE-ExtraSettings.xml";

        /// <summary>
        /// Any failure, whether a missing node (null from SelectSingleNode) or text that XmlConvert
        /// rejects, such as "yes", returns the default; accepted values are true, false, 1 and 0.
        /// </summary>
        private bool GetBoolean(XmlNode node, string nodeName, bool defaultValue = false)
        {
            try
            {
                return XmlConvert.ToBoolean(node.SelectSingleNode(nodeName).InnerText);
            }
            catch
            {
                return defaultValue;
            }
        }

        private void LoadFromXml(XmlNode node)
        {
            this.SaveDecrypted = GetBoolean(node, "savedecrypted", false);
            this.MainMenuVisible = GetBoolean(node, "mainmenuvisible", false);
        }

        private void LoadFromFile(string fileName)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, references in the file to external resources are not followed.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(fileName);
            XmlNode node = xmlDocument.DocumentElement;
            if (node.NodeType == XmlNodeType.Element && node.Name == "extrasettings")
                this.LoadFromXml(node);
        }

        /// <summary>
        /// Errors from an existing but malformed file are not caught and propagate out of the
        /// constructor.
        /// </summary>
        public ExtraSettings()
        {
            string fileName = Path.Combine(NanoEditPaths.GetProductDataDir(), FileName);
            if (File.Exists(fileName))
                this.LoadFromFile(fileName);
        }

        /// <summary>Sets whether archive is saved decrypted or not.</summary>
        public bool SaveDecrypted { get; private set; }
        public bool MainMenuVisible { get; private set; }
    }
}
