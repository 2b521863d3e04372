/*
 * Contract for one item that round-trips itself through a memory stream and XML.
 */
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public interface ICfgSubTableItem
    {
        void ReadFromStream(System.IO.MemoryStream Stream);
        void SaveToStream(System.IO.MemoryStream Stream);
        void ReadFromXml(XmlNode Node);
        void SaveToXml(XmlWriter Writer);
    }
}
