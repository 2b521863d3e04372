/*
 * Reads string values from XML nodes and turns version text into numbers or ApplicationVersion
 * objects. A value is looked up first as an attribute and then as the text of a child element. The
 * converters map null, the literal "all" and text that fails to convert onto the same wildcard
 * sentinels in CustomXMLParserConsts. A caller therefore cannot tell a missing value from a bad
 * one.
 */
using System;
using System.Linq;
using System.Xml;
using FenteVo.Cooperation;

namespace FenteVo.Files.EngineControlUnit
{
    public class CustomXMLParserException : ApplicationException
    {
        public CustomXMLParserException(string message) : base(message)
        {
        }
    }


    public class CustomXMLParserValues
    {
        public const string All = "all";
    }

    public class CustomXMLParserConsts
    {
        /// <summary>
        /// The -1 wildcard that StrToInt returns; an input of "-1" also yields this value.
        /// </summary>
        public const int All = -1;
        public const ApplicationVersion AllVersions = null;
        public const object AllControllerTypes = null;
    }

    public class CustomXMLParser
	{
        public static string GetAttributeOrSubTagStringValue(XmlNode node, string name)
        {
            // An attribute with this name takes precedence over a child element of the same name.
            var attr = node.Attributes[name];
            if (attr != null)
            {
                return attr.Value;
            }
            return GetSubTagStringValue(node, name);
        }

        public static string GetSubTagStringValue(XmlNode node, string name)
        {
            // The first matching element whose first child is text wins; a matching element that
            // is empty, or starts with another node type, is skipped and the search goes on. If
            // nothing qualifies, the result is null.
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.NodeType == XmlNodeType.Element)
                {
                    if (subNode.Name == name)
                    {
                        if (subNode.HasChildNodes)
                        {
                            if (subNode.ChildNodes[0].NodeType == XmlNodeType.Text)
                            {
                                return subNode.ChildNodes[0].Value;
                            }
                        }
                    }
                }
            }
            return null;
        }

		#region Public functions
		public static int StrToInt(string version)
		{
			if (version == null)
                return CustomXMLParserConsts.All;
			if (version == CustomXMLParserValues.All)
                return CustomXMLParserConsts.All;
			try
			{
				// Convert.ToInt16 throws on text that is not a number or lies outside
				// -32768..32767, so "40000" or "abc" both end up as All.
				int ret = Convert.ToInt16(version);
				return ret;
			}
			catch (Exception)
			{
                return CustomXMLParserConsts.All;
			}
		}
        
        public static ApplicationVersion StrToFullVersion(string version)
        {
            if (version == null)
                return null;
            if (version == CustomXMLParserValues.All)
                return null;
            try
            {
                // Text with a dot is handed whole to the ApplicationVersion constructor; any
                // exception it throws makes the result null.
                if (version.Contains("."))
                {
                    //full version
                    return new ApplicationVersion(version);
                }
                else
                {
                    int ret = Convert.ToInt16(version);
                    // A dot-free number is split into tens and units, so "23" becomes
                    // ApplicationVersion(2, 3) and "7" becomes (0, 7).
                    return new ApplicationVersion(ret / 10,ret % 10);
                }                
            }
            catch (Exception)
            {
                return null;
            }
        }
		#endregion Public functions
	}
}
