/*
 * One show-mask rule, linking a parameter to a mask and to the parameter value that enables that
 * mask.
 */
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public class ShowMaskItem
    {
        private ShowMask parent;

        public ShowMaskItem(ShowMask Parent)
        {
            parent = Parent;
        }

        public void ReadFromStream(System.IO.MemoryStream CfgStream)
        {
            System.IO.BinaryReader Reader = new System.IO.BinaryReader(CfgStream);
            // The binary record stores a position in the parameter list, so the parameters must be
            // loaded first. A record is 8 bytes: the position, the mask and a 32-bit value.
            Parameter = Cfg.Parameters[Reader.ReadUInt16()];
            Mask = Reader.ReadUInt16();
            ParameterValue = Reader.ReadUInt32();
        }

        public void ReadFromXml(XmlNode Node)
        {
            // XML stores the parameter number instead and resolves it with Find, which gives null
            // for an unknown number.
            Parameter = Cfg.Parameters.Find(XmlConvert.ToUInt16(Node.Attributes["Number"].Value));
            Mask = XmlConvert.ToUInt16(Node.Attributes["Mask"].Value);
            ParameterValue = XmlConvert.ToUInt32(Node.Attributes["ParameterValue"].Value);
        }

        public void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("ShowMaskItem");
            // Writes Parameter.Number, so saving needs a resolved parameter.
            Writer.WriteAttributeString("Number", XmlConvert.ToString(Parameter.Number));
            Writer.WriteAttributeString("Mask", XmlConvert.ToString(Mask));
            Writer.WriteAttributeString("ParameterValue", XmlConvert.ToString(ParameterValue));
            Writer.WriteEndElement();
        }

        public CfgParameter Parameter
        {
            get;
            set;
        }

        public ushort Mask
        {
            get;
            set;
        }

        public uint ParameterValue
        {
            get;
            set;
        }

        public InteliNanoCfg Cfg
        {
            get
            {
                return parent.Cfg;
            }
        }
    }
}
