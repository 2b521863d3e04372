using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// One icon of the computer's own icon set: its code, its image and its inverted image.
    /// </summary>
    public class LocalIcon
    {
        public int Code { get; set; }

        public Image Icon { get; set; }

        public Image IconInverted { get; set; }

        /// <summary>
        /// An icon the controller does not have, such as those of the tree nodes of the computer.
        /// </summary>
        public bool ComputerOnly { get; set; }
    }

    /// <summary>
    /// The local icons (NE-LocalIcons.xml): &lt;localicons&gt;&lt;localicon code="" filename=""
    /// filenameinverted="" computeronly="true"/&gt;…&lt;/localicons&gt;, the files in the bitmaps
    /// folder. They stand in for the controller's icons of the same code, or add icons of their own.
    /// </summary>
    public class LocalIconsDatabase : List<LocalIcon>
    {
        private const int PlaceholderSize = 16;

        public void LoadFromFile(string fileName)
        {
            Clear();
            if (!File.Exists(fileName))
            {
                return;
            }
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(fileName);
            foreach (XmlElement element in document.DocumentElement.SelectNodes(XmlTags.LocalIcon))
            {
                Add(new LocalIcon
                {
                    Code = XmlConvert.ToInt32(element.GetAttribute(XmlAttributes.Code)),
                    Icon = LoadImage(element.GetAttribute(XmlAttributes.FileName)),
                    IconInverted = LoadImage(element.GetAttribute(XmlAttributes.FileNameInverted)),
                    ComputerOnly = element.GetAttribute("computeronly") == "true",
                });
            }
        }

        /// <summary>
        /// A picture that is missing from the bitmaps folder is drawn blank.
        /// </summary>
        private static Image LoadImage(string fileName)
        {
            string path = Path.Combine(NanoEditPaths.GetImagesDir(), fileName);
            return fileName.Length > 0 && File.Exists(path) ? Image.FromFile(path) : new Bitmap(PlaceholderSize, PlaceholderSize);
        }

        /// <summary>
        /// The local image of the icon code, or null where there is none.
        /// </summary>
        public Image Icon(int code, bool inverted)
        {
            LocalIcon icon = this.FirstOrDefault(i => i.Code == code);
            if (icon == null)
            {
                return null;
            }
            return inverted ? icon.IconInverted : icon.Icon;
        }

        public IEnumerable<LocalIcon> ComputerOnly
        {
            get { return this.Where(i => i.ComputerOnly); }
        }
    }
}
