/*
 * Keeps the controller entries a firmware declares it supports, loads them from the children of a
 * controllers element, writes them back, and answers whether a given identifier and branch may use
 * the firmware.
 */
using System.Collections.Generic;
using System.Xml;

namespace FenteVo.NanoEdit.Shared
{
    public class FirmwareCompatibleControllers : List<FirmwareCompatibleController>
    {
        public void Add(short identifier, short branch)
        {
            FirmwareCompatibleController controller = new FirmwareCompatibleController(identifier, branch);
            Add(controller);
        }

        public bool Compatible(byte identifier, byte branch)
        {
            foreach (FirmwareCompatibleController controller in this)
            {
                // An entry matches on an exact pair, on the identifier when its branch is
                // Undefined, or on the branch when its identifier is Undefined; with entry (5,
                // -1), Compatible(5, 3) is true. An entry with both parts Undefined never matches,
                // since byte arguments cannot be -1.
                if (controller.Identifier == identifier && controller.Branch == branch ||
                    controller.Identifier == identifier && controller.Branch == FirmwareCompatibleController.Undefined || 
                    controller.Identifier == FirmwareCompatibleController.Undefined && controller.Branch == branch)
                {
                    return true;
                }
            }
            // Reached only when no entry matched, so an empty list means every pair is compatible
            // and a non-empty one means none is.
            return Count == 0;
        }

        public void LoadFromXml(XmlNode node)
        {
            Clear();
            node = node.FirstChild;
            while (node != null)
            {
                // Only direct child elements named controller are read; text, comments and other
                // elements are skipped.
                if (node.NodeType == XmlNodeType.Element && node.Name == "controller")
                {
                    FirmwareCompatibleController controller = new FirmwareCompatibleController();
                    controller.LoadFromXml(node);
                    Add(controller);
                }

                node = node.NextSibling;
            }
        }

        public void SaveToXml(XmlWriter writer)
        {
            // A firmware with no restriction therefore stores no controllers element at all.
            if (Count == 0)
            {
                return;
            }
            writer.WriteStartElement("controllers");
            foreach (FirmwareCompatibleController controller in this)
            {
                controller.SaveToXml(writer);
            }
            writer.WriteEndElement();
        }
    }
}
