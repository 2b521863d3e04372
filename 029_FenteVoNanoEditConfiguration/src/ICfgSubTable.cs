/*
 * Contract for a sub-table: reading from a stream takes an item count, while stream writing and
 * XML reading and writing do not; it exposes its code, header and maximum version.
 */
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public interface ICfgSubTable
    {
        void ReadFromStream(System.IO.MemoryStream Stream, int ItemsCount);
        void SaveToStream(System.IO.MemoryStream Stream);
        void ReadFromXml(XmlNode Node);
        void SaveToXml(XmlWriter Writer);

        //properties
        TableCode TabCode { get; }
        CfgSubTableHeader Header { get; }
        int MaximalSupportedVersion { get; }
    }
}
