/*
 * Builds a list of Firmware entries from an XML document: the DataBlocks element is found through
 * GetUniqueRequiredElement, and each DataBlock child becomes one Firmware, added in document
 * order.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;

namespace FenteVo.Communication.Core.Programming
{
    class FirmwareCollection : List<Firmware>
    {
        internal void ReadFromXml(XDocument xml)
        {
            var root = xml.GetUniqueRequiredElement("DataBlocks");
            ReadFirmwareCollectionFromXElement(root);
        }

        void ReadFirmwareCollectionFromXElement(XElement root)
        {
            // Only direct DataBlock children are read, so with none the collection stays empty.
            foreach (var element in root.Elements(XName.Get("DataBlock")))
            {
                var firmware = new Firmware();
                firmware.ReadFromXElement(element);
                Add(firmware);
            }
        }
    }
}
