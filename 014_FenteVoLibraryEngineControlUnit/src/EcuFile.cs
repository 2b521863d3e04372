using System.IO;
using System.Linq;
using System.Xml;
using FenteVo.Files.EngineControlUnit.Extension;
using FenteVo.Library.EngineControlUnit.J1939;

namespace FenteVo.Library.EngineControlUnit
{
    /// <summary>
    /// ECU description file ("esf" root; an .esc file goes through the LoadXmlDocument hook): the
    /// ECU's code, name, version and protocol, its J1939 values, frames and items, and the names of
    /// its diagnostic codes.
    /// </summary>
    public class EcuFile : CustomEcuFile
    {
        public EcuFile()
        {
            Values = new J1939Values(this);
            Frames = new J1939Frames(this);
            Items = new J1939Items(this);
            DiagCodes = new DiagCodes(this);
        }

        public EcuFile(string fileName) : this()
        {
            LoadFromFile(fileName);
        }

        public byte Code { get; private set; }
        public string Name { get; private set; }
        public int Protocol { get; private set; }
        public bool LoadFromEncrypted { get; private set; }
        public J1939Values Values { get; private set; }
        public J1939Frames Frames { get; private set; }
        public J1939Items Items { get; private set; }
        public DiagCodes DiagCodes { get; private set; }

        protected override void LoadXmlDocument(Stream stream, bool isEncrypted, XmlDocument document)
        {
            LoadFromEncrypted = isEncrypted;
            base.LoadXmlDocument(stream, isEncrypted, document);
        }

        /// <summary>
        /// Values and frames load before the items that refer to them.
        /// </summary>
        public override void LoadFromXml(XmlNode node)
        {
            base.LoadFromXml(node);
            Code = node.GetByteAttribute("code");
            Name = node.GetAttribute("name").Value;
            Protocol = GetAttributeValueAsInt(node, "protocol", true).GetValueOrDefault();
            if (node["values"] != null) Values.LoadFromXml(node["values"]);
            if (node["frames"] != null) Frames.LoadFromXml(node["frames"]);
            if (node["items"] != null) Items.LoadFromXml(node["items"]);
            if (node["diagcodes"] != null) DiagCodes.LoadFromXml(node["diagcodes"]);
        }

        /// <summary>
        /// Gives each value the settings of the first of its controller specifications that the
        /// controller supports, then drops the item frames whose value is hidden and the items left
        /// without frames.
        /// </summary>
        public void FilterJ1939Items(ESFSupportInfo supportInfo)
        {
            foreach (J1939Value value in Values)
                value.Apply(value.ContrSpecs.FirstOrDefault(spec => supportInfo.Supports(spec.ContrSpecID)));
            foreach (J1939Item item in Items)
                item.Frames.RemoveAll(frame => frame.Value != null && !frame.Value.Visible);
            Items.RemoveAll(item => item.Frames.Count == 0);
        }
    }

    /// <summary>
    /// Name of one diagnostic code (SPN) of the ECU.
    /// </summary>
    public class DiagCode : EcuFileSubItem
    {
        public uint Spn { get; private set; }
        public string Name { get; private set; }

        public override void LoadFromXml(XmlNode node)
        {
            Spn = node.GetUintAttribute("spn");
            Name = node.GetAttribute("name").Value;
        }
    }

    public class DiagCodes : EcuFileSubItems<DiagCode>
    {
        public DiagCodes(EcuFile parent) : base(parent) { }

        protected override string ChildTagName => "diagcode";
        protected override EcuFileSubItem NewItem => new DiagCode();

        /// <summary>
        /// Null when the ECU file names no such code.
        /// </summary>
        public string GetName(uint spn)
        {
            return Find(code => code.Spn == spn)?.Name;
        }
    }
}
