using System;
using System.Xml;
using FenteVo.Files.EngineControlUnit.Extension;

namespace FenteVo.Library.EngineControlUnit
{
    /// <summary>
    /// Version of an ECU file, list or list item, read from the "major" and "minor" attributes of
    /// its node.
    /// </summary>
    public class CustomEcuVersionInfo
    {
        public Version Version { get; private set; }

        public virtual void LoadFromXml(XmlNode node)
        {
            Version = new Version(GetAttributeValueAsInt(node, "major", false).Value, GetAttributeValueAsInt(node, "minor", false).Value);
        }

        /// <summary>
        /// Decimal or "0x" hex; null for a missing optional attribute. A missing required attribute
        /// throws MissingFieldException, a value that is no int FormatException.
        /// </summary>
        protected static int? GetAttributeValueAsInt(XmlNode node, string name, bool optional)
        {
            if (optional && node.Attributes?[name] == null)
                return null;
            return node.GetIntAttribute(name);
        }
    }
}
