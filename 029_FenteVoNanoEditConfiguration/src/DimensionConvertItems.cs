/*
 * A list of unit conversions loaded from Conversion elements and searched by source and target
 * dimension string.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public class DimensionConvertItems:List<DimensionConvertItem>
    {

        public DimensionConvertItem Find(string from, string to)
        {
            foreach (DimensionConvertItem item in this)
            {
                // The comparison is exact and case-sensitive; with duplicate pairs the first in
                // list order wins, and null is returned when none matches.
                if (item.From.Equals(from) && item.To.Equals(to))
                    return item;
            }
            return null;
        }

        public void LoadFromXml(XmlNode node)
        {
            node = node.FirstChild;
            while (node != null)
            {
                // Comments, text and other elements among the children are skipped.
                if (node.NodeType == XmlNodeType.Element
                    && node.Name == "Conversion")
                {
                    DimensionConvertItem item = new DimensionConvertItem();
                    item.LoadFromXml(node);
                    Add(item);
                }
                
                node = node.NextSibling;
            }
        }
    }
}
