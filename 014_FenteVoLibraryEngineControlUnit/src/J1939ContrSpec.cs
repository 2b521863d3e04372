using System.Collections.Generic;
using System.Xml;
using FenteVo.Files.EngineControlUnit.Extension;

namespace FenteVo.Library.EngineControlUnit
{
    /// <summary>
    /// Settings of an ECU file entry for the controllers of one CONTRSPEC of the controller
    /// specification file, named by "id".
    /// </summary>
    public abstract class J1939ContrSpec : EcuFileSubItem
    {
        public string ContrSpecID { get; private set; }

        public override void LoadFromXml(XmlNode node)
        {
            ContrSpecID = node.GetAttribute("id").Value;
        }
    }

    /// <summary>
    /// The "contrspec" children of a node, in document order.
    /// </summary>
    public class J1939ContrSpecs<T> : List<T> where T : J1939ContrSpec, new()
    {
        public void LoadFromXml(XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.Name == "contrspec")
                {
                    T spec = new T();
                    spec.LoadFromXml(child);
                    Add(spec);
                }
            }
        }
    }
}
