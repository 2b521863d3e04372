using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// Bazova trida pro polozky ve stromu
    /// </summary>
    public abstract class BasicNode
    {
        private string _toolTip;

        /// <summary>
        /// Loads data from XML file
        /// </summary>
        /// <param name="xmlNode">Xml data node</param>
        public virtual void LoadFromXml(XmlNode xmlNode)
        {
            // Each attribute is optional; any missing or malformed value drops to its default
            // instead of failing the whole tree.
            try
            {
                IconCode = XmlConvert.ToInt32(xmlNode.Attributes["iconcode"].Value);
            }
            catch
            {
                IconCode = 0;
            }

            try
            {
                _toolTip = xmlNode.Attributes["tooltip"].Value;
            }
            catch
            {
                _toolTip = string.Empty;
            }

            try
            {
                TopicId = XmlConvert.ToInt32(xmlNode.Attributes["topicid"].Value);
            }
            catch
            {
                TopicId = 0;
            }

            try
            {
                ApplicationHelp = XmlConvert.ToBoolean(xmlNode.Attributes["applicationhelp"].Value);
            }
            catch
            {
                ApplicationHelp = false;
            }

            try
            {
                PictureName = xmlNode.Attributes["picture"].Value;
            }
            catch
            {
                PictureName = string.Empty;
            }

            try
            {
                // A colour name is tried first; anything unknown is read as a hex ARGB value, so
                // "FF00FF00" gives opaque green.
                Color = Color.FromName(xmlNode.Attributes["color"].Value);
                if (!Color.IsKnownColor)
                {
                    // Parse failure, such as a name that is neither known nor hex, ends in
                    // DefaultColor.
                    Color = Color.FromArgb(Convert.ToInt32((xmlNode.Attributes["color"].Value),16));                    
                }
            }
            catch (Exception)
            {
                Color = DefaultColor;
            }
        }

        /// <summary>
        /// Node picture icon index
        /// </summary>
        public int IconCode { get; set; }

        /// <summary>
        /// Node tool tip 
        /// </summary>
        public string ToolTip
        {
            get
            {
                // An empty tooltip is returned as is without a user text lookup; any other value
                // is treated as a text code.
                return (_toolTip == string.Empty) ? _toolTip : UserTexts.GetText(_toolTip);
            }
        }

        /// <summary>
        /// Link to user text xml file which provides application help texts
        /// </summary>
        public abstract UserTextsXml UserTexts { get; }

        /// <summary>
        /// Help topic identificator for context help
        /// </summary>
        public int TopicId { get; set; }

        /// <summary>
        /// Shows if contoller help should be called (false) or application help (true) 
        /// </summary>
        public bool ApplicationHelp { get; set; }

        /// <summary>
        /// Name of picture which will be shown in node
        /// </summary>
        public string PictureName { get; private set; }

        /// <summary>
        /// Picture which will be shown for node
        /// </summary>
        public Image Picture
        {
            get
            {
                // The image is read from disk on every call, and null is returned when the file is
                // absent or PictureName is empty.
                string imagesDir = NanoEditPaths.GetImagesDir();
                string path = Path.Combine(imagesDir, PictureName);
                return File.Exists(path) ? Image.FromFile(path) : null;
            }
        }

        /// <summary>
        /// Node's color
        /// </summary>
        public Color Color { get; private set; }

        /// <summary>
        ///  Default node's color
        /// </summary>
        public static Color DefaultColor { get { return Color.White; } }
    }
}
