/*
 * Keeps the archive's state bytes in order. The binary load reads a caller-given count of single
 * bytes from the current stream position. The XML load reads State elements inside a States child.
 * CfgValue uses a position in this list as its state index.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgStates : List<CfgState>
    {
        private InteliNanoArchive parent;

        public CfgStates(InteliNanoArchive parent)
        {
            this.parent = parent;
        }

        public void ReadFromStream(MemoryStream cfgStream, int count)
        {
            // Does not seek: the caller positions the stream, and each state consumes one byte.
            for (int i = 0; i < count; i++)
            {
                CfgState state = new CfgState(this);
                state.ReadFromStream(cfgStream);
                this.Add(state);
            }
        }

        public void ReadFromXml(XmlNode stateNode)
        {
            // The given node must contain a States child. Only State elements inside it are read,
            // and other nodes are skipped.
            XmlNode node = stateNode.SelectSingleNode("States");
            node = node.FirstChild;
            while (node != null)
            {
                if (node.NodeType == XmlNodeType.Element && (node.Name == "State"))
                {
                    CfgState state = new CfgState(this);
                    state.ReadFromXml(node);
                    this.Add(state);
                }
                node = node.NextSibling;
            }
        }

        public virtual void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("States");
            for (int i = 0; i < this.Count; i++)
                this[i].SaveToXml(writer);
            writer.WriteEndElement();
        }

        public InteliNanoArchive Archive
        {
            get
            {
                return this.parent;
            }
        }
    }
}
