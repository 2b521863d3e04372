/*
 * Reads one "frame" element into properties that can only be set while loading. "id", "kind" and
 * "pgn" are required, while the other attributes fall back to zero or false when they are missing
 * or cannot be parsed. J1939Frames gives EcuFileSubItems the tag name and the factory it builds
 * the list with, and J1939ItemFrame later looks frames up by Id.
 */
using System;
using System.Xml;
using FenteVo.Files.EngineControlUnit.Extension;

namespace FenteVo.Library.EngineControlUnit.J1939
{
    /// <summary>
    /// One J1939 frame of an ECU file: received (Rx) or transmitted (Tx) by the controller.
    /// </summary>
    public class J1939Frame : EcuFileSubItem
    {
        public enum FrameKind
        {
            Rx,
            Tx
        }

        public string Id { get; private set; }
        public FrameKind Kind { get; private set; }
        public ushort ParameterGroupNumber { get; private set; }
        public byte Priority { get; private set; }
        public byte Source { get; private set; }
        public byte Destination { get; private set; }
        public bool DataPage { get; private set; }
        public bool Request { get; private set; }
        /// <summary>
        /// In milliseconds.
        /// </summary>
        public int Period { get; private set; }

        public override void LoadFromXml(XmlNode node)
        {
            Id = node.GetAttribute("id").Value;
            // The name must match Rx or Tx with the same case; an unknown name makes Enum.Parse
            // throw ArgumentException.
            Kind = (FrameKind)Enum.Parse(typeof(FrameKind), node.GetAttribute("kind").Value);
            ParameterGroupNumber = node.GetUshortAttribute("pgn");
            // AsByte(0) turns a missing or unparsable attribute into 0.
            Priority = node.Attributes["priority"].AsByte(0);
            Source = node.Attributes["source"].AsByte(0);
            Destination = node.Attributes["destination"].AsByte(0);
            DataPage = node.Attributes["datapage"].AsBool(false);
            Request = node.Attributes["request"].AsBool(false);
            Period = node.Attributes["period"].AsInt32(0);
        }
    }

    public class J1939Frames : EcuFileSubItems<J1939Frame>
    {
        public J1939Frames(EcuFile parent) : base(parent) { }

        /// <summary>
        /// Only "frame" children of the "frames" node become frames.
        /// </summary>
        protected override string ChildTagName => "frame";
        protected override EcuFileSubItem NewItem => new J1939Frame();
    }
}
