using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    /// <summary>
    /// Represents the convert definition loaded from XML.
    /// The convert definition is for converting values from one dimension to another
    /// </summary>
    public class DimensionConvertXml
    {
        DimensionConvertItems items;

        public DimensionConvertXml()
        {
            items = new DimensionConvertItems();
        }

        public void LoadFromXml(string fileName)
        {
            XmlDocument document = new XmlDocument();
            // With a null resolver, the load does not fetch external DTDs or entities.
            document.XmlResolver = null;
            document.Load(fileName);
            XmlNode node= document.DocumentElement;
            while (node!=null && node.NodeType!=XmlNodeType.Element) node=node.NextSibling;
            // Conversions are read from the children of the root element.
            Items.LoadFromXml(node);

        }

        public DimensionConvertItems Items { get { return items; } }

    }
}
