/*
 * Wraps the 16-bit communication-object number of one history column; Save writes the two bytes
 * that BinaryHistory counts per column.
 */
using FenteVo.Cooperation.IO;
using FenteVo.Controller.Common;

namespace FenteVo.Controller.Archives
{
    public class BinaryHistoryColumn
    {
        public BinaryHistoryColumn(ushort communicationObject)
        {
            CommunicationObject = communicationObject;
        }

        public ushort CommunicationObject { get; }

        internal void Save(BinaryWriter binaryWriter)
        {
            binaryWriter.Write(CommunicationObject);
        }
    }
}
