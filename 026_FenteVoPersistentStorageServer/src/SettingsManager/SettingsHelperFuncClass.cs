/*
 * Converts between setting values and their text form in XML. Each MemoryStream is written as
 * uppercase hexadecimal, two characters per byte, and a null stream as the literal null, which
 * cannot collide with hex output. It also reads the productGuid and itemId attributes from nodes,
 * treating a missing or empty attribute as absent.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace FenteVo.PersistentStorage.Server.SettingsManager
{
    static class SettingsHelperFuncClass
    {
        public const string GuidProductAttrName = "productGuid";
        public const string ItemIdAttrName = "itemId";
        private const string NullStoredStream = "null";
        

        public static bool TryParseProductGuidFromXmlNode(XmlNode node, out Guid productGuid)
        {
            productGuid = Guid.Empty;
            if (node.Attributes != null && node.Attributes[GuidProductAttrName] != null)
            {
                var productGuidStr = node.Attributes[GuidProductAttrName].Value;
                if (!string.IsNullOrEmpty(productGuidStr))
                    if (Guid.TryParse(productGuidStr, out productGuid))
                        return true;
            }
            return false;
        }

        public static string GetItemIdFromXmlNode(XmlNode node)
        {
            if (node.Attributes != null && node.Attributes[ItemIdAttrName] != null)
            {
                var itemIdStr = node.Attributes[ItemIdAttrName].Value;
                if (!string.IsNullOrEmpty(itemIdStr))
                    return itemIdStr;
            }
            return null;
        }

        public static MemoryStream GetMemoryStreamFromSettingXmlNode(XmlNode settingsNode)
        {


            // Empty text is not the marker, so it decodes to an empty, non-null stream.
            if (settingsNode.InnerText == NullStoredStream)
                return null;

            var ms = new MemoryStream();
            // Reads two characters per step and ignores a trailing odd one, so 0A1 becomes the
            // single byte 0x0A. Any pair that is not hex makes the whole value null. The returned
            // stream's position is left at its end.
            for (int i = 0; i < settingsNode.InnerText.Length - 1; i += 2)
            {
                try
                {
                    var b = Convert.ToByte(settingsNode.InnerText.Substring(i, 2), 16);
                    ms.WriteByte(b);
                }
                catch
                {
                    ms.Dispose();
                    return null;
                }
            }
            return ms;
        }


        public static string GetTextBytesFormMemoryStream(MemoryStream ms)
        {
            if (ms == null)
                return NullStoredStream;
            // Rewinds the caller's stream and leaves it at the end. Byte 10 formats as A and is
            // padded to 0A, so every byte takes exactly two characters.
            ms.Position = 0;
            var r = new StringBuilder((int)(ms.Length * 2));
            for (var i = 0; i < ms.Length; i++)
            {
                var s = ms.ReadByte().ToString("X"); 
                if (s.Length < 2)
                {
                    r.Append(0);
                    r.Append(s);
                }
                else
                {
                    r.Append(s);
                }
            }
            return r.ToString();
        }
    }
}
