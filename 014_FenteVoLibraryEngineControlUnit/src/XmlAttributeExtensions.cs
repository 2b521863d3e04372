/*
 * Each method copies the System.Xml attribute into a standalone XAttribute and hands it to the
 * extension of the same name in FenteVo.Cooperation, so all parsing rules live in one place. A
 * null attribute becomes a null XAttribute.
 */
using System.Xml;
using System.Xml.Linq;
using FenteVo.Cooperation;

namespace FenteVo.Library.EngineControlUnit
{
    /// <summary>
    /// The optional-attribute readers of <see cref="XAttributeExtensions"/> for the System.Xml
    /// attributes the ECU files are read with: a missing or unparsable attribute gives the default.
    /// </summary>
    internal static class XmlAttributeExtensions
    {
        private static XAttribute ToXAttribute(XmlAttribute attribute)
        {
            // LocalName drops any namespace prefix; the copy leaves the source document unchanged.
            return attribute == null ? null : new XAttribute(attribute.LocalName, attribute.Value);
        }

        /// <summary>
        /// Callers pass node.Attributes[name], which is null for a missing attribute. Calling on
        /// null works because these are static extension methods.
        /// </summary>
        public static string AsString(this XmlAttribute attribute, string defaultValue) => ToXAttribute(attribute).AsString(defaultValue);
        public static bool AsBool(this XmlAttribute attribute, bool defaultValue) => ToXAttribute(attribute).AsBool(defaultValue);
        /// <summary>
        /// The overload is chosen by the type of the default. Passing null selects the nullable
        /// overload, since null does not convert to bool, so a missing setting stays null and is
        /// kept apart from false.
        /// </summary>
        public static bool? AsBool(this XmlAttribute attribute, bool? defaultValue) => ToXAttribute(attribute).AsBool(defaultValue);
        public static byte AsByte(this XmlAttribute attribute, byte defaultValue) => ToXAttribute(attribute).AsByte(defaultValue);
        public static byte? AsByte(this XmlAttribute attribute, byte? defaultValue) => ToXAttribute(attribute).AsByte(defaultValue);
        public static ushort AsUInt16(this XmlAttribute attribute, ushort defaultValue) => ToXAttribute(attribute).AsUInt16(defaultValue);
        public static ushort? AsUInt16(this XmlAttribute attribute, ushort? defaultValue) => ToXAttribute(attribute).AsUInt16(defaultValue);
        public static int AsInt32(this XmlAttribute attribute, int defaultValue) => ToXAttribute(attribute).AsInt32(defaultValue);
        public static int? AsInt32(this XmlAttribute attribute, int? defaultValue) => ToXAttribute(attribute).AsInt32(defaultValue);
        public static decimal AsDecimal(this XmlAttribute attribute, decimal defaultValue) => ToXAttribute(attribute).AsDecimal(defaultValue);
        public static decimal? AsDecimal(this XmlAttribute attribute, decimal? defaultValue) => ToXAttribute(attribute).AsDecimal(defaultValue);
    }
}
