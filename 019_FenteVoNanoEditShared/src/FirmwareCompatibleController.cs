/*
 * Holds one compatibility entry, a controller identifier plus a branch, and reads or writes it as
 * a controller XML element; -1 marks a part that was missing or unreadable, and the list check
 * treats it as a wildcard.
 */
using System.Xml;

namespace FenteVo.NanoEdit.Shared
{
    public class FirmwareCompatibleController
    {
        public const short Undefined = -1;
        public short Identifier    { get; private set; }
        public short Branch        { get; private set; }
        
        public FirmwareCompatibleController()
        {
        }

        public FirmwareCompatibleController(short identifier, short branch) : this()
        {
            Branch        = branch;
            Identifier    = identifier;
        }

        public void LoadFromXml(XmlNode node)
        {
            try
            {
                // A missing attribute, a non-number or a value outside 0–255 throws here, and the
                // catch turns that into Undefined; for example id="300" gives -1.
                Identifier = XmlConvert.ToByte(node.Attributes["id"].Value);
            }
            catch
            {
                Identifier = Undefined;
            }
            try
            {
                Branch = XmlConvert.ToByte(node.Attributes["branch"].Value);
            }
            catch
            {
                Branch = Undefined;
            }
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("controller");
            writer.WriteAttributeString("id", XmlConvert.ToString(Identifier));
            writer.WriteAttributeString("branch", XmlConvert.ToString(Branch));
            writer.WriteEndElement();
        }
    }
}
