using System;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Linq;

namespace FenteVo.Cooperation {
    /// <summary>
    /// Contains check utils.
    /// </summary>
    public static class CheckUtils {
        /// <summary>
        /// Checks if a value is defined in an enum.
        /// </summary>
        /// <typeparam name="T">Enum class.</typeparam>
        /// <param name="value">Checked value.</param>
        /// <returns>Returns the <paramref name="value"/>.</returns>
        public static T CheckEnumValue<T>(T value) {
            // Checked first, so a non-enum T gets this message rather than the ArgumentException
            // from Enum.IsDefined.
            if (!typeof(T).IsEnum) {
                throw new ArgumentOutOfRangeException(String.Format("Checked value \"{0}\" is not an enum.", value));
            }

            // IsDefined accepts only named values: with A = 1 and B = 2, the combination 3 is
            // rejected even for a flags enum.
            if (!Enum.IsDefined(typeof(T), value)) {
                throw new ArgumentOutOfRangeException(String.Format("Value \"{0}\" doesn't exist in the enum {1}", value, typeof(T)));
            }

            // The value is returned unchanged so the check can sit inline in an assignment.
            return value;
        }
    }

    /// <summary>
    /// Contains extension methods for <see cref="XAttribute"/> class.
    /// </summary>
    public static class XAttributeExtensions {
        /// <summary>
        /// Gets a value of a given attribute or <paramref name="defaultValue"/> value when its not available.
        /// </summary>
        /// <param name="xmlAttribute">Parsed attribute.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns}>
        /// Attribute value or <paramref name="defaultValue"/> value when its not available.
        /// </returns>
        public static string AsString(this XAttribute xmlAttribute, string defaultValue) {
            // A missing attribute gives defaultValue; a present but empty attribute gives "", not
            // defaultValue.
            if (xmlAttribute == null) {
                return defaultValue;
            }

            return xmlAttribute.Value;
        }

        /// <summary>
        /// Gets a value of a given attribute as a boolean or <paramref name="defaultValue"/> value when its not available.
        /// </summary>
        /// <param name="xmlAttribute">Parsed attribute.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns}>
        /// Attribute value or <paramref name="defaultValue"/> value when its not available.
        /// </returns>
        public static bool AsBool(this XAttribute xmlAttribute, bool defaultValue = false) {
            // XmlConvert.ToBoolean accepts only "true", "false", "1" and "0", case-sensitive and
            // with surrounding whitespace trimmed, so "True" gives defaultValue.
            if (xmlAttribute == null) {
                return defaultValue;
            }

            // Any parse failure falls back to defaultValue rather than throwing.
            try {
                return XmlConvert.ToBoolean(xmlAttribute.Value);
            } catch {

            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a value of a given attribute as a boolean or <paramref name="defaultValue"/> value when its not available.
        /// </summary>
        /// <param name="xmlAttribute">Parsed attribute.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns}>
        /// Attribute value or <paramref name="defaultValue"/> value when its not available.
        /// </returns>
        public static Nullable<bool> AsBool(this XAttribute xmlAttribute, Nullable<bool> defaultValue = false) {
            // The default for defaultValue is false, not null, so a missing or unparseable
            // attribute gives false unless null is passed.
            if (xmlAttribute == null) {
                return defaultValue;
            }

            try {
                return XmlConvert.ToBoolean(xmlAttribute.Value);
            } catch {

            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a value of a given attribute as a byte or <paramref name="defaultValue"/> value when its not available.
        /// </summary>
        /// <param name="xmlAttribute">Parsed attribute.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns}>
        /// Attribute value or <paramref name="defaultValue"/> value when its not available.
        /// </returns>
        public static byte AsByte(this XAttribute xmlAttribute, byte defaultValue) {
            // Any exception from InputFormat.ToByte, including a value that does not fit in a
            // byte, gives defaultValue.
            if (xmlAttribute == null) {
                return defaultValue;
            }

            try {
                return InputFormat.ToByte(xmlAttribute.Value);
            } catch {

            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a value of a given attribute as a byte or <paramref name="defaultValue"/> value when its not available.
        /// </summary>
        /// <param name="xmlAttribute">Parsed attribute.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns}>
        /// Attribute value or <paramref name="defaultValue"/> value when its not available.
        /// </returns>
        public static Nullable<byte> AsByte(this XAttribute xmlAttribute, Nullable<byte> defaultValue = null) {
            // With the default argument, a missing or unparseable attribute gives null.
            if (xmlAttribute == null) {
                return defaultValue;
            }

            try {
                return InputFormat.ToByte(xmlAttribute.Value);
            } catch {

            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a value of a given attribute as an Int16 or <paramref name="defaultValue"/> value when its not available.
        /// </summary>
        /// <param name="xmlAttribute">Parsed attribute.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns}>
        /// Attribute value or <paramref name="defaultValue"/> value when its not available.
        /// </returns>
        public static Int16 AsInt16(this XAttribute xmlAttribute, Int16 defaultValue) {
            // Any exception from InputFormat.ToInt16 gives defaultValue.
            if (xmlAttribute == null) {
                return defaultValue;
            }

            try {
                return InputFormat.ToInt16(xmlAttribute.Value);
            } catch {

            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a value of a given attribute as an Int16 or <paramref name="defaultValue"/> value when its not available.
        /// </summary>
        /// <param name="xmlAttribute">Parsed attribute.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns}>
        /// Attribute value or <paramref name="defaultValue"/> value when its not available.
        /// </returns>
        public static Nullable<Int16> AsInt16(this XAttribute xmlAttribute, Nullable<Int16> defaultValue) {
            // Same as the Int16 overload, but null may be passed as defaultValue.
            if (xmlAttribute == null) {
                return defaultValue;
            }

            try {
                return InputFormat.ToInt16(xmlAttribute.Value);
            } catch {

            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a value of a given attribute as an UInt16 or <paramref name="defaultValue"/> value when its not available.
        /// </summary>
        /// <param name="xmlAttribute">Parsed attribute.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns}>
        /// Attribute value or <paramref name="defaultValue"/> value when its not available.
        /// </returns>
        public static UInt16 AsUInt16(this XAttribute xmlAttribute, UInt16 defaultValue) {
            // Any exception from InputFormat.ToUInt16 gives defaultValue.
            if (xmlAttribute == null) {
                return defaultValue;
            }

            try {
                return InputFormat.ToUInt16(xmlAttribute.Value);
            } catch {

            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a value of a given attribute as an UInt16 or <paramref name="defaultValue"/> value when its not available.
        /// </summary>
        /// <param name="xmlAttribute">Parsed attribute.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns}>
        /// Attribute value or <paramref name="defaultValue"/> value when its not available.
        /// </returns>
        public static Nullable<UInt16> AsUInt16(this XAttribute xmlAttribute, Nullable<UInt16> defaultValue) {
            // Same as the UInt16 overload, but null may be passed as defaultValue.
            if (xmlAttribute == null) {
                return defaultValue;
            }

            try {
                return InputFormat.ToUInt16(xmlAttribute.Value);
            } catch {

            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a value of a given attribute as an Int32 or <paramref name="defaultValue"/> value when its not available.
        /// </summary>
        /// <param name="xmlAttribute">Parsed attribute.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns}>
        /// Attribute value or <paramref name="defaultValue"/> value when its not available.
        /// </returns>
        public static int AsInt32(this XAttribute xmlAttribute, int defaultValue) {
            // Any exception from InputFormat.ToInt32 gives defaultValue.
            if (xmlAttribute == null) {
                return defaultValue;
            }

            try {
                return InputFormat.ToInt32(xmlAttribute.Value);
            } catch {

            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a value of a given attribute as an Int32 or <paramref name="defaultValue"/> value when its not available.
        /// </summary>
        /// <param name="xmlAttribute">Parsed attribute.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns}>
        /// Attribute value or <paramref name="defaultValue"/> value when its not available.
        /// </returns>
        public static Nullable<int> AsInt32(this XAttribute xmlAttribute, Nullable<int> defaultValue) {
            // Same as the Int32 overload, but null may be passed as defaultValue.
            if (xmlAttribute == null) {
                return defaultValue;
            }

            try {
                return InputFormat.ToInt32(xmlAttribute.Value);
            } catch {

            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a value of a given attribute as a decimal or <paramref name="defaultValue"/> value when its not available.
        /// </summary>
        /// <param name="xmlAttribute">Parsed attribute.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns}>
        /// Attribute value or <paramref name="defaultValue"/> value when its not available.
        /// </returns>
        public static decimal AsDecimal(this XAttribute xmlAttribute, decimal defaultValue) {
            if (xmlAttribute == null) {
                return defaultValue;
            }

            try {
                // XmlConvert.ToDecimal ignores the current culture: "1.5" parses, while "1,5" and
                // "1E3" fail and give defaultValue.
                return XmlConvert.ToDecimal(xmlAttribute.Value);
            } catch {

            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a value of a given attribute as a decimal or <paramref name="defaultValue"/> value when its not available.
        /// </summary>
        /// <param name="xmlAttribute">Parsed attribute.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns}>
        /// Attribute value or <paramref name="defaultValue"/> value when its not available.
        /// </returns>
        public static Nullable<decimal> AsDecimal(this XAttribute xmlAttribute, Nullable<decimal> defaultValue) {
            // Parses the same way as the decimal overload above; null may be passed as
            // defaultValue.
            if (xmlAttribute == null) {
                return defaultValue;
            }

            try {
                return XmlConvert.ToDecimal(xmlAttribute.Value);
            } catch {

            }

            return defaultValue;
        }
    }
}
