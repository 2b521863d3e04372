/*
 * Describes one configuration parameter: a four-character short name, data index, dimension, type
 * and limits. These come from a packed binary record or from XML. Either limit can be variable. A
 * variable limit is taken at run time from the current data of another parameter in the same list,
 * whose position is stored in the limit field. The parameter's current raw data sits in the
 * archive's parameter data at the same position this parameter has in its list. Its display name
 * prefers a user text over the stored short name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgParameter : CfgCommunicationObject
    {
        /// <summary>
        /// Size of the name field in the binary record. A shorter name ends at a zero character,
        /// which NameInConfigurationAsString cuts off.
        /// </summary>
        public const byte NameInConfigurationLength = 4;
        
        private bool lowLimitVariable;

        private bool highLimitVariable;

        private CfgParameters parent;
        
        protected override decimal GetLowLimit()
        {
            // With a variable low limit, LowLimitAsUshort is a position in the parent list. That
            // parameter's raw data is converted with its own type and decimal places.
            if (lowLimitVariable == true)
            {
                return DataParser.ToDecimal(this.LowLimitParameter.Data.RawData, this.LowLimitParameter.Type, this.LowLimitParameter.Dimension.DecimalPlaces);
            }
            else
            {
                return base.GetLowLimit();
            }
        }

        protected override decimal GetHighLimit()
        {
            // Same scheme as the low limit, using HighLimitAsUshort as the list position.
            if (highLimitVariable == true)
            {
                return DataParser.ToDecimal(this.HighLimitParameter.Data.RawData, this.HighLimitParameter.Type, this.HighLimitParameter.Dimension.DecimalPlaces);
            }
            else
            {
                return base.GetHighLimit();
            }
        }

        protected override CfgDataItem GetData()
        {
            // Parameters and their data items are paired by position, so both lists must keep the
            // same order, and the data list must be at least as long.
            return this.Cfg.Archive.ParametersData[parent.IndexOf(this)];
        }

        public CfgParameter(CfgParameters parent)
        {
            this.parent = parent;
            // Starts as four zero characters, so the name reads as empty until it is loaded.
            this.NameInConfiguration = new char[NameInConfigurationLength];
        }

        public void ReadFromStream(MemoryStream cfgStream)
        {
            BinaryReader reader = new BinaryReader(cfgStream);
            NameInConfiguration = reader.ReadChars(NameInConfigurationLength);
            ushort masked = reader.ReadUInt16();
            // The packed word holds the data index in bits 0–8, the dimension index in bits 9–14
            // and the domain flag in bit 15. E.g. 0x8A05 gives data index 5, dimension 5 and
            // domain true.
            DataIndex = (ushort)(masked & 511);
            dimensionIndex = (byte)(masked >> 9 & 63);
            Domain = ((masked >> 15) == 1);
            this.Type = (DataType)reader.ReadByte();
            masked = reader.ReadByte();
            // Bit 0 of the flag byte marks a variable low limit and bit 1 a variable high limit;
            // other bits are ignored.
            this.lowLimitVariable = ((masked & 0x01) > 0);
            this.highLimitVariable = ((masked & 0x02) > 0);
            this.LowLimitAsUshort = reader.ReadUInt16();
            this.HighLimitAsUshort = reader.ReadUInt16();
        }

        public override void ReadFromXml(XmlNode node)
        {
            base.ReadFromXml(node);
            char[] cinc = node.Attributes["Name"].Value.ToCharArray();
            // A name shorter than four characters is copied to the start of the array, and the
            // remaining characters keep their previous contents (zeros after construction). A
            // longer name is cut to four characters.
            if (cinc.Length < CfgParameter.NameInConfigurationLength)
            {
                cinc.CopyTo(this.NameInConfiguration, 0);
            }
            else
            {
                Array.Copy(cinc, this.NameInConfiguration, CfgParameter.NameInConfigurationLength);
            }
            this.dimensionIndex = XmlConvert.ToByte(node.Attributes["Dimension"].Value);
            this.LowLimitVariable = XmlConvert.ToBoolean(node.Attributes["LowLimitVariable"].Value);
            this.HighLimitVariable = XmlConvert.ToBoolean(node.Attributes["HighLimitVariable"].Value);
        }
        public override void SaveToXml(XmlWriter writer)
        {
            // The element is opened here so that the base attributes and the ones below are
            // written into the same Parameter element.
            writer.WriteStartElement("Parameter");
            base.SaveToXml(writer);
            writer.WriteAttributeString("Name", this.NameInConfigurationAsString);
            writer.WriteAttributeString("LowLimitVariable", XmlConvert.ToString(this.LowLimitVariable));
            writer.WriteAttributeString("HighLimitVariable", XmlConvert.ToString(this.HighLimitVariable));
            writer.WriteEndElement();
        }

        public bool LowLimitVariable
        {
            get
            {
                return this.lowLimitVariable;
            }
            set
            {
                this.lowLimitVariable = value;
            }
         
        }

        public bool HighLimitVariable
        {
            get
            {
                return this.highLimitVariable;
            }
            set
            {
                this.highLimitVariable = value;
            }
        }

        public CfgParameter LowLimitParameter
        {
            get
            {
                // Indexes the parent list by position, not by parameter number; CfgParameters.Find
                // is the lookup by number.
                return parent[LowLimitAsUshort];
            }
        }

        public CfgParameter HighLimitParameter
        {
            get
            {
                return parent[HighLimitAsUshort];
            }
        }

        public override InteliNanoCfg Cfg
        {
            get
            {
                return parent.Cfg;
            }
        }

        public override string Name
        {
            get
            {
                bool exist;
                // The user text key is "co" plus the parameter number, e.g. number 1234 looks up
                // "co1234". Without such a text, the stored short name is used.
                string userText = this.Cfg.UserTexts.GetText("co" + this.Number.ToString(), out exist);
                if (exist == true)
                {
                    return userText;
                }
                else
                {
                    return this.NameInConfigurationAsString;
                }                
            }
        }

        public char[] NameInConfiguration { get; set; }
        
        public string NameInConfigurationAsString
        {
            get
            {
                string name = new string(this.NameInConfiguration);
                // Cuts at the first zero character, so a name stored as 'A', 'B', 0, 0 reads as
                // "AB".
                int terminator = name.IndexOf('\0');
                if (terminator >= 0)
                    name = name.Remove(terminator);
                return name;
            }
        }
    }
}
