/*
 * Keeps the configuration's fixed curves in file order. They are loaded from a counted block of
 * the binary configuration or from the children of an XML node, and saved under a FixedCurves
 * element. ForLogicalInput filters the curves by the logical input they refer to.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgFixedCurves : List<CfgFixedCurve>
    {
        private InteliNanoCfg parent;

        public CfgFixedCurves(InteliNanoCfg parent)
        {
            this.parent = parent;
        }

        /// <summary>Returns list of curves associated with logical input.</summary>
        public List<CfgFixedCurve> ForLogicalInput(CfgLogicalInput input)
        {
            List<CfgFixedCurve> list = new List<CfgFixedCurve>();
            foreach (CfgFixedCurve curve in this)
            {
                // Each curve resolves its logical input through the sub tables again on this
                // access.
                if (curve.LogicalInput == input)
                    list.Add(curve);
            }
            return list;
        }

        public void ReadFromStream(MemoryStream cfgStream, CfgTerminalHeader terminalHeader)
        {
            // Seeks to the absolute offset from the terminal header and reads FixCurvesCount
            // two-byte records back to back. Curves are appended, so entries already in the list
            // stay.
            cfgStream.Position = terminalHeader.FixCurvesOffset;
            for (int i = 0; i < terminalHeader.FixCurvesCount; i++)
            {
                CfgFixedCurve curve = new CfgFixedCurve(this);
                curve.ReadFromStream(cfgStream);
                Add(curve);
            }
        }

        public void ReadFromXml(XmlNode node)
        {
            // Every child node is read as a curve without checking its name, so the node is
            // expected to hold only FixedCurve elements. A comment or text child has null
            // Attributes and would fail the attribute lookup.
            node = node.FirstChild;
            while (node != null)
            {
                CfgFixedCurve curve = new CfgFixedCurve(this);
                curve.ReadFromXml(node);
                this.Add(curve);
                node = node.NextSibling;
            }
        }

        public void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("FixedCurves");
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
