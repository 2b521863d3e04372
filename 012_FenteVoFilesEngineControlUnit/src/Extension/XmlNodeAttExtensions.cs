/*
 * Extension methods that read byte, int, uint and ushort XML attributes written either in decimal
 * or with a lowercase 0x hex prefix. Each typed reader gets the attribute through GetAttribute,
 * parses it, and throws a FormatException naming the attribute, its value and the node's path.
 * Private helpers build that path by walking parent nodes.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace FenteVo.Files.EngineControlUnit.Extension
{
    public static class XmlNodeAttExtensions
    {
        /// <summary>
        /// When throwMisingException is false, a missing attribute returns defaultValue, but a node
        /// with no attributes at all still throws in GetAttribute.
        /// </summary>
        public static byte GetByteAttribute(this XmlNode xmlNode, string attName, bool throwMisingException = true, byte defaultValue = 0)
        {
            var attValue = xmlNode.GetAttribute(attName,throwMisingException)?.Value;

            if (attValue == null) return defaultValue;
            // Decimal is tried first. For "0x1F" the decimal parse fails, IsHex is true, and "1F"
            // parses as 31. A value such as "256" fails both parses and throws.
            if (byte.TryParse(attValue, out byte returnValue) || attValue.IsHex() && byte.TryParse(attValue.Substring(2),NumberStyles.HexNumber,CultureInfo.InvariantCulture, out returnValue)) return returnValue;
            throw new FormatException($"Attribute \"{attName}\" has wrong value \"{attValue}\" for type \"byte\" in {xmlNode.GetNodePath()}.");
        }

        /// <summary>
        /// There is no optional mode, so a missing attribute always throws in GetAttribute before
        /// Value is read.
        /// </summary>
        public static int GetIntAttribute(this XmlNode xmlNode, string attName)
        {
            var attValue = xmlNode.GetAttribute(attName).Value;

            // Hex parsing fills all 32 bits, so "0xFFFFFFFF" gives -1.
            if (int.TryParse(attValue, out int returnValue) || attValue.IsHex() && int.TryParse(attValue.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out returnValue)) return returnValue;
            throw new FormatException($"Attribute \"{attName}\" has wrong value \"{attValue}\" for type \"int\" in {xmlNode.GetNodePath()}.");
        }

        /// <summary>
        /// Same rules as the byte reader, with the range of uint.
        /// </summary>
        public static uint GetUintAttribute(this XmlNode xmlNode, string attName, bool throwMisingException = true, uint defaultValue = 0)
        {
            var attValue = xmlNode.GetAttribute(attName,throwMisingException)?.Value;

            if (attValue == null) return defaultValue;
            if (uint.TryParse(attValue, out uint returnValue) || attValue.IsHex() && uint.TryParse(attValue.Substring(2), NumberStyles.HexNumber,CultureInfo.InvariantCulture, out returnValue)) return returnValue;
            throw new FormatException($"Attribute \"{attName}\" has wrong value \"{attValue}\" for type \"uint\" in {xmlNode.GetNodePath()}.");
        }

        /// <summary>
        /// Always requires the attribute; otherwise the same as the int reader, with the range of
        /// ushort.
        /// </summary>
        public static ushort GetUshortAttribute(this XmlNode xmlNode, string attName)
        {
            var attValue = xmlNode.GetAttribute(attName).Value;

            if (ushort.TryParse(attValue, out ushort returnValue) || attValue.IsHex() && ushort.TryParse(attValue.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out returnValue)) return returnValue;
            throw new FormatException($"Attribute \"{attName}\" has wrong value \"{attValue}\" for type \"ushort\" in {xmlNode.GetNodePath()}.");
        }

        /// <summary>
        /// Checks run in this order: a null node, then a node with no attributes, both of which
        /// always throw, and then a missing name, which throws only when throwMisingException is
        /// true and otherwise returns null.
        /// </summary>
        public static XmlAttribute GetAttribute(this XmlNode xmlNode, string attName, bool throwMisingException = true)
        {
            if (xmlNode == null)
            {
                // Frame 1 is the caller of this method, so its name is included in the error.
                var stackTrace = new StackTrace();
                throw new ArgumentNullException($"XmlNode is null for retrieving \"{attName}\". It was called from method {stackTrace.GetFrame(1).GetMethod().Name}.");
            }

            if (xmlNode.Attributes == null || xmlNode.Attributes.Count == 0)
            {
                throw new InvalidDataException($"Attributes are empty for {xmlNode.GetNodePath()} but trying to retrieve \"{attName}\".");
            }

            if (xmlNode.Attributes[attName] == null & throwMisingException)
            {
                throw new MissingFieldException($"Missing attribute \"{attName}\" for {xmlNode.GetNodePath()}.");
            }
             
            return xmlNode.Attributes[attName];
        }
        
        /// <summary>
        /// A null string counts as not hex; the prefix check is case-sensitive, so "0X" is read
        /// only as decimal.
        /// </summary>
        private static bool IsHex(this string text) => text?.StartsWith("0x") ?? false;

        /// <summary>
        /// An element CONTROLLER with id "a", inside CONTRSPECS in a loaded document, gives
        /// "[#document][CONTRSPECS][CONTROLLER-a]".
        /// </summary>
        private static string GetNodePath(this XmlNode xmlNode)
        {
            var nodeText = $"{xmlNode.GetParentPath()}[{xmlNode.Name}{xmlNode.TryGetNameOrId()}]";
            return nodeText;
        }

        /// <summary>
        /// Prefers the name attribute over id, adds a dash before it, and returns an empty string
        /// if neither is present.
        /// </summary>
        private static string TryGetNameOrId(this XmlNode xmlNode)
        {
            var nameOrId = string.Empty;
            if (xmlNode.Attributes?["name"] != null)
            {
                nameOrId = $"-{xmlNode.Attributes["name"].Value}";
            }
            else if (xmlNode.Attributes?["id"] != null)
            {
                nameOrId = $"-{xmlNode.Attributes["id"].Value}";
            }

            return nameOrId;
        }

        /// <summary>
        /// Recurses up to the node that has no parent, so the path starts at the outermost
        /// ancestor.
        /// </summary>
        private static string GetParentPath(this XmlNode xmlNode)
        {
            var parentNode = xmlNode.ParentNode;
            if (parentNode == null) return string.Empty;

            var parentNodeText = $"{parentNode.GetParentPath()}[{parentNode.Name}{parentNode.TryGetNameOrId()}]";
            return parentNodeText;
        }
    }

}
