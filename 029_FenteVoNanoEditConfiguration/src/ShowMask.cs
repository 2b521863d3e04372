/*
 * Combines show-mask items into one 16-bit mask. Each item names a parameter, a mask and a
 * parameter value, and adds its mask bits when that parameter's current data equals the value.
 * Items come from a counted block of the binary configuration or from XML children. Mask is
 * computed anew on each read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public class ShowMask : List<ShowMaskItem>
    {
        private InteliNanoCfg parent;

        public ShowMask(InteliNanoCfg Parent)
        {
            parent = Parent;
        }

        public ushort Mask
        {
            get
            {
                ushort Result = 0;
                foreach (ShowMaskItem Item in this)
                {
                    // The result is the OR of the matching items' masks, e.g. matches with masks
                    // 0x0001 and 0x0004 give 0x0005. The decimal data is cast to uint before
                    // comparing.
                    if (Item.ParameterValue == (uint)Item.Parameter.DataAsDecimal)
                        Result = (ushort)(Result | Item.Mask);
                }
                return Result;
            }
        }

        public void ReadFromStream(MemoryStream CfgStream, CfgTerminalHeader TerminalHeader)
        {
            // Seeks to the absolute offset and reads ShowMaskCount records of 8 bytes in order.
            CfgStream.Position = TerminalHeader.ShowMaskOffset;
            for (int Index = 0; Index < TerminalHeader.ShowMaskCount; Index++)
            {
                ShowMaskItem MaskItem = new ShowMaskItem(this);
                MaskItem.ReadFromStream(CfgStream);
                this.Add(MaskItem);
            }
        }

        public void ReadFromXml(XmlNode Node)
        {
            for (XmlNode SubNode = Node.FirstChild; SubNode != null; SubNode = SubNode.NextSibling)
            {
                ShowMaskItem MaskItem = new ShowMaskItem(this);
                MaskItem.ReadFromXml(SubNode);
                this.Add(MaskItem);
            }
        }

        public void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("ShowMask");
            for (int i = 0; i < this.Count; i++)
            {
                this[i].SaveToXml(Writer);
            }
            Writer.WriteEndElement();
        }

        public InteliNanoCfg Cfg
        {
            get
            {
                return parent;
            }
        }
    }
}
