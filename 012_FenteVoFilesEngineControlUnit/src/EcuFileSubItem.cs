/*
 * Base for items that fill themselves from an XML node.
 */
using System.Xml;

namespace FenteVo.Files.EngineControlUnit
{
    public abstract class EcuFileSubItem
    {
        protected EcuFileSubItem() {}

        public abstract void LoadFromXml(XmlNode node);
    }
}
