using System;
using System.Xml;
using FenteVo.Files.EngineControlUnit.Extension;

namespace FenteVo.Library.EngineControlUnit
{
    /// <summary>
    /// One J1939 value of an ECU file: where it lies in its frame, its formats (units) and the
    /// controller specifications that change its settings.
    /// </summary>
    public class J1939Value : EcuFileSubItem
    {
        public enum ValueType
        {
            AnalogInput = 0,
            AnalogInputLong,
            BinaryInput,
            StringList,
            BinaryOutput,
            AnalogOutput,
        }

        public J1939Value()
        {
            Formats = new J1939ValueFormats(this);
            ContrSpecs = new J1939ValueContrSpecs();
        }

        public string Id { get; private set; }
        public byte BitIndex { get; private set; }
        public byte BitCount { get; private set; }
        public ushort Constant { get; private set; }
        public ValueType Type { get; private set; }
        public int LogicalIoIndex { get; private set; }
        public bool Visible { get; private set; }
        public J1939ValueFormats Formats { get; private set; }
        public J1939ValueContrSpecs ContrSpecs { get; private set; }

        /// <summary>
        /// The attributes are those of a value's controller specification; "format" is the main
        /// format, "altformats" holds the others.
        /// </summary>
        public override void LoadFromXml(XmlNode node)
        {
            Id = node.GetAttribute("id").Value;
            BitIndex = node.Attributes["bitindex"].AsByte(0);
            BitCount = node.Attributes["numbits"].AsByte(0);
            Constant = node.Attributes["const"].AsUInt16(0);
            XmlAttribute type = node.Attributes["type"];
            Type = type == null ? ValueType.AnalogInput : (ValueType)Enum.Parse(typeof(ValueType), type.Value);
            LogicalIoIndex = node.Attributes["logioindex"].AsInt32(0);
            Visible = node.Attributes["visible"].AsBool(true);
            if (node["format"] != null) Formats.AddFormat(node["format"]);
            if (node["altformats"] != null) Formats.LoadFromXml(node["altformats"]);
            if (node["contrspecs"] != null) ContrSpecs.LoadFromXml(node["contrspecs"]);
        }

        /// <summary>
        /// Takes the settings that the specification gives; null changes nothing.
        /// </summary>
        internal void Apply(J1939ValueContrSpec spec)
        {
            if (spec == null)
                return;
            BitIndex = spec.BitIndex ?? BitIndex;
            BitCount = spec.BitsCount ?? BitCount;
            Constant = spec.Constant ?? Constant;
            Type = spec.Type ?? Type;
            LogicalIoIndex = spec.LogicalIoIndex ?? LogicalIoIndex;
            Visible = spec.Visible ?? Visible;
        }
    }

    public class J1939Values : EcuFileSubItems<J1939Value>
    {
        public J1939Values(EcuFile parent) : base(parent) { }

        protected override string ChildTagName => "value";
        protected override EcuFileSubItem NewItem => new J1939Value();
    }
}
