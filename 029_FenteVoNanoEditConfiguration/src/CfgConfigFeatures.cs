/*
 * Keeps the configuration's feature list, filled either from the binary table at the offset and
 * count given in the terminal header or from XML child nodes, and saved as a ConfigFeatures
 * element. Two features, ids 3 and 4, pair an output with an input: the high byte of the value is
 * an output index and the low byte is an input index. SharedInput and SharedOutput decode those
 * pairs and look up the partner in the configuration's input and output subtables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgConfigFeatures : List<CfgConfigFeature>
    {
        public enum ConfigFeatureId
        {
            IoReuse1 = 3,
            IoReuse2
        }

        class InvalidConfigFeatureException : ApplicationException
        {
            public InvalidConfigFeatureException()
            {
            }
        }

        private InteliNanoCfg parent;

        /// <summary>
        /// Returns the value of the first feature with the given id, and throws when none matches;
        /// Reuse turns that throw into 0xFF.
        /// </summary>
        private ushort ConfigFeatureValue(ConfigFeatureId id)
        {
            foreach (CfgConfigFeature configFeature in this)
            {
                if (configFeature.Id == (byte)id)
                {
                    return configFeature.Value;
                }
            }
            throw new InvalidConfigFeatureException();
        }

        public CfgConfigFeatures(InteliNanoCfg Parent)
        {
            parent = Parent;
        }

        public void ReadFromStream(MemoryStream CfgStream, CfgTerminalHeader TerminalHeader)
        {
            // Positions the stream itself, so callers need not seek first; the four-byte records
            // are then read back to back.
            CfgStream.Position = TerminalHeader.ConfigFeaturesOffset;
            for (int i = 0; i < TerminalHeader.ConfigFeaturesCount; i++)
            {
                CfgConfigFeature configFeature = new CfgConfigFeature(this);
                configFeature.ReadFromStream(CfgStream);
                Add(configFeature);
            }
        }

        public void ReadFromXml(XmlNode Node)
        {
            for (XmlNode configFeature = Node.FirstChild; configFeature != null; configFeature = configFeature.NextSibling)
            {
                CfgConfigFeature cfg = new CfgConfigFeature(this);
                cfg.ReadFromXml(configFeature);
                Add(cfg);
            }
        }

        public void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("ConfigFeatures");
            {
                for (int i = 0; i < Count; i++)
                {
                    this[i].SaveToXml(Writer);
                }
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

        /// <summary>
        /// Returns the value of reuse pair 1 or 2, or 0xFF for a missing feature or for any other
        /// index.
        /// </summary>
        private ushort Reuse(int index)
        {
            if (index == 1)
            {
                try
                {
                    return ConfigFeatureValue(ConfigFeatureId.IoReuse1);
                }
                catch (Exception)
                {
                    return 0xFF;
                }
            }
            if (index == 2)
            {
                try
                {
                    return ConfigFeatureValue(ConfigFeatureId.IoReuse2);
                }
                catch (Exception)
                {
                    return 0xFF;
                }
            }
            return 0xFF;
        }

        /// <summary>
        /// Finds the pair whose high byte equals the output's index and returns the input at the
        /// low byte; for example, a value of 0x0205 links output 2 with input 5. Pair 1 wins when
        /// both pairs match. An input index beyond the end of the inputs list gives null.
        /// </summary>
        public CfgInput SharedInput(CfgOutput output)
        {
            int sharedInput = -1;
            int index = output.Index;
            if (((Reuse(1) >> 8) & 0xFF) == index)
            {
                sharedInput = Reuse(1) & 0xff;
            }
            else if (((Reuse(2) >> 8) & 0xFF) == index)
            {
                sharedInput = Reuse(2) & 0xff;
            }
            if (sharedInput >= 0 && Cfg.SubTables.Inputs.Items.Count > sharedInput)
            {
                return Cfg.SubTables.Inputs.Items[sharedInput];
            }
            return null;
        }

        /// <summary>
        /// Reverse of SharedInput: matches the low byte against the input's index and returns the
        /// output at the high byte, or null when that index is beyond the end of the outputs list.
        /// </summary>
        public CfgOutput SharedOutput(CfgInput input)
        {
            int sharedOutput = -1;
            int index = input.Index;
            if ((Reuse(1) & 0xff) == index)
            {
                sharedOutput = (Reuse(1) >> 8) & 0xFF;
            }
            else if ((Reuse(2) & 0xff) == index)
            {
                sharedOutput = (Reuse(2) >> 8) & 0xFF;
            }
            if (sharedOutput >= 0 && Cfg.SubTables.Outputs.Items.Count > sharedOutput)
            {
                return Cfg.SubTables.Outputs.Items[sharedOutput];
            }
            return null;
        }
    }
}
