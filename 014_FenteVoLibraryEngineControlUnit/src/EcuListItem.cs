using System;
using System.IO;
using System.Xml;
using FenteVo.Files.EngineControlUnit.Extension;

namespace FenteVo.Library.EngineControlUnit
{
    /// <summary>
    /// One "esfitem" of an ECU list: an ECU by its code, with the ECU file that describes it in the
    /// list's folder.
    /// </summary>
    public class EcuListItem : CustomEcuVersionInfo
    {
        /// <summary>
        /// What the item brings; an item without a "type" attribute is an ECU file.
        /// </summary>
        [Flags]
        public enum ItemType
        {
            Esf = 1
        }

        public EcuListItem(EcuListItems items)
        {
            Items = items;
        }

        public EcuListItems Items { get; private set; }
        public byte Code { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public ItemType Type { get; private set; }
        public int Protocol { get; private set; }
        public string FullFileName { get; private set; }

        /// <summary>
        /// Loaded afresh on each read; null when the file does not exist.
        /// </summary>
        public EcuFile EcuFile
        {
            get { return File.Exists(FullFileName) ? new EcuFile(FullFileName) : null; }
        }

        public override void LoadFromXml(XmlNode node)
        {
            base.LoadFromXml(node);
            Code = node.GetByteAttribute("code");
            Name = node.GetAttribute("name").Value;
            Description = node.Attributes["description"].AsString(string.Empty);
            FullFileName = Path.Combine(Items.Directory, node.GetAttribute("file").Value);
            Protocol = GetAttributeValueAsInt(node, "protocol", true).GetValueOrDefault();
            XmlAttribute type = node.Attributes["type"];
            Type = type == null ? ItemType.Esf : (ItemType)Enum.Parse(typeof(ItemType), type.Value);
        }

        public override string ToString()
        {
            return string.Format("{0} - {1}", Name, Version);
        }
    }
}
