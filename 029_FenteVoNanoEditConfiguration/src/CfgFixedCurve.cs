/*
 * Describes one fixed curve as two byte codes, a curve code and a logical input code. The codes
 * are read from the binary configuration or from XML and written back to XML. The display name and
 * the logical input are not stored. Each is looked up on every access through the owning list's
 * configuration, in the user texts and the sub tables respectively.
 */
using System;
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgFixedCurve
    {
        private CfgFixedCurves parent;        
        
        public CfgFixedCurve(CfgFixedCurves parent)
        {
            this.parent = parent;
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Reads exactly two bytes at the stream's current position, so the caller positions the
        /// stream and reads the curves one after another.
        /// </summary>
        public void ReadFromStream(MemoryStream cfgStream)
        {
            BinaryReader reader = new BinaryReader(cfgStream);
            this.CurveCode = reader.ReadByte();
            this.LogicalInputCode = reader.ReadByte();
        }

        public void ReadFromXml(XmlNode node)
        {
            this.CurveCode = XmlConvert.ToByte(node.Attributes["CurveCode"].Value);
            this.LogicalInputCode = XmlConvert.ToByte(node.Attributes["LogicalInputCode"].Value);
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("FixedCurve");
            writer.WriteAttributeString("CurveCode", XmlConvert.ToString(this.CurveCode));
            writer.WriteAttributeString("LogicalInputCode", XmlConvert.ToString(this.LogicalInputCode));
            writer.WriteEndElement();
        }

        public byte CurveCode
        {
            get;
            set;
        }

        public byte LogicalInputCode
        {
            get;
            set;
        }

        public CfgLogicalInput LogicalInput
        {
            get
            {
                // Resolved anew on every read, so changing LogicalInputCode changes which input is
                // returned.
                return this.Cfg.SubTables.LogicalInputs.GetLogicalInput(this.LogicalInputCode);
            }
            set
            {
                // The cast keeps only the low byte of LogicalCode.
                this.LogicalInputCode = (byte)value.LogicalCode;
            }
        }

        public InteliNanoCfg Cfg
        {
            get
            {
                return this.parent.Cfg;
            }
        }

        public int Index
        {
            get
            {
                // Position in the parent list, found by reference search.
                return this.parent.IndexOf(this);
            }
        }

        public string Name
        {
            get
            {
                // The text key is "fxc" followed by the decimal curve code, e.g. curve code 12
                // looks up "fxc12".
                return this.Cfg.UserTexts.GetText("fxc" + this.CurveCode.ToString());
            }
        }
    }
}
