/*
 * Builds each item from an "item" element and resolves its "itemframe" children against the frames
 * and values already loaded into the same EcuFile. Those lists must therefore be filled first,
 * which EcuFile.LoadFromXml does. An unknown frame or value id throws CustomXMLParserException and
 * aborts loading.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using FenteVo.Files.EngineControlUnit;
using FenteVo.Files.EngineControlUnit.Extension;

namespace FenteVo.Library.EngineControlUnit.J1939
{
    /// <summary>
    /// One item of an ECU file: what the controller does with its frames ("itemframe" children).
    /// An item with a "master" is subordinate to the item with that "id".
    /// </summary>
    public class J1939Item : EcuFileSubItem
    {
        public enum ItemKind
        {
            Value,
            Constant,
            LogicalOutput,
            LogicalState,
            AlarmItemState
        }

        public J1939Item(J1939Items items)
        {
            Items = items;
            Frames = new List<J1939ItemFrame>();
        }

        public J1939Items Items { get; private set; }
        public string Id { get; private set; }
        public string MasterId { get; private set; }
        public ItemKind Kind { get; private set; }
        public List<J1939ItemFrame> Frames { get; private set; }

        public bool IsSubordinateItem
        {
            get { return MasterId != null; }
        }

        public List<J1939Item> SubordinateItems
        {
            // Computed on each read by a linear search of the owning list, and returned as a new
            // list. An item without an id has no subordinates, because a subordinate always has a
            // non-null MasterId.
            get { return Items.FindAll(item => item.IsSubordinateItem && item.MasterId == Id); }
        }

        public override void LoadFromXml(XmlNode node)
        {
            // Unlike frames and values, items may lack an id.
            Id = node.Attributes["id"].AsString(null);
            MasterId = node.Attributes["master"].AsString(null);
            XmlAttribute kind = node.Attributes["kind"];
            // An item without a "kind" attribute is a Value item.
            Kind = kind == null ? ItemKind.Value : (ItemKind)Enum.Parse(typeof(ItemKind), kind.Value);
            foreach (XmlNode child in node.ChildNodes)
            {
                // Only direct element children named exactly "itemframe" are read; text and
                // comments are skipped, and document order is kept.
                if (child.NodeType == XmlNodeType.Element && child.Name == "itemframe")
                    Frames.Add(new J1939ItemFrame(this, child));
            }
        }
    }

    public class J1939Items : EcuFileSubItems<J1939Item>
    {
        public J1939Items(EcuFile parent) : base(parent) { }

        protected override string ChildTagName => "item";
        /// <summary>
        /// Passing the list lets each item reach its EcuFile through Items.EcuFile.
        /// </summary>
        protected override EcuFileSubItem NewItem => new J1939Item(this);
    }

    /// <summary>
    /// A frame of an item, with the value it carries ("value", null when absent).
    /// </summary>
    public class J1939ItemFrame
    {
        public J1939ItemFrame(J1939Item item, XmlNode node)
        {
            Item = item;
            EcuFile ecuFile = item.Items.EcuFile;
            string frameId = node.GetAttribute("frame").Value;
            // Find returns the first match, so a duplicated frame id resolves to the first frame
            // with that id.
            Frame = ecuFile.Frames.Find(frame => frame.Id == frameId)
                ?? throw new CustomXMLParserException(string.Format("Unknown frame \"{0}\".", frameId));
            string valueId = node.Attributes["value"].AsString(null);
            // A missing "value" leaves Value null, and FilterJ1939Items keeps such frames whatever
            // the visibility of values.
            if (valueId != null)
            {
                Value = ecuFile.Values.Find(value => value.Id == valueId)
                    ?? throw new CustomXMLParserException(string.Format("Unknown value \"{0}\".", valueId));
            }
        }

        public J1939Item Item { get; private set; }
        public J1939Frame Frame { get; private set; }
        public J1939Value Value { get; private set; }
    }
}
