/*
 * Reads the back-panel XML into BackPanels, one BackPanel per branch, each a list of connectors
 * that hold their terminals. LoadFromFile empties the list, then reads the shared picture sets
 * into a dictionary keyed by identifier. It then walks every backpanel element, its terminal
 * groups and their terminals, and each terminal looks up its picture set in that dictionary. Image
 * paths are taken relative to BitmapsDir, so BitmapsDir must be set before loading, or every image
 * stays null. A missing number attribute reads as 0, a missing colour as Transparent and a missing
 * orientation as RoundRight.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;

namespace FenteVo.NanoEdit.Shared.BackPanel
{
    /// <summary>
    /// Pictures of one kind of terminal in its states, read from the bitmaps folder.
    /// </summary>
    public class TerminalPicture
    {
        /// <summary>
        /// Key of the dictionary built in LoadFromFile; a terminal names it in its picture
        /// attribute, and with duplicate identifiers the picture element read last wins.
        /// </summary>
        public string Identifier { get; set; }
        /// <summary>
        /// Each of these images is null when its attribute is absent, BitmapsDir is null or the
        /// file does not exist.
        /// </summary>
        public Image Image { get; set; }
        public Image ImageDisabled { get; set; }
        public Image ImageSelected { get; set; }
        public Image ImageSelecting { get; set; }
        public Image OtherGroup { get; set; }
    }

    /// <summary>
    /// One terminal of the back panel: the controller's name of the input or output, its group,
    /// place, size and look.
    /// </summary>
    public class BackPanelTerminal
    {
        /// <summary>
        /// Taken verbatim from the id attribute; XmlElement.GetAttribute gives an empty string when
        /// it is absent.
        /// </summary>
        public string Identifier { get; set; }
        public TerminalGroup Group { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public TerminalOrientation Orientation { get; set; }
        /// <summary>
        /// After loading this is never null: a terminal whose picture identifier is not found gets
        /// a new TerminalPicture whose images are all null.
        /// </summary>
        public TerminalPicture Picture { get; set; }
        public Size PictogramSize { get; set; }
        public int PictogramPadding { get; set; }
        public int TextPadding { get; set; }
        /// <summary>
        /// Parsed with Color.FromName from a colour name; an absent attribute gives
        /// Color.Transparent.
        /// </summary>
        public Color TextBackColor { get; set; }
        public Color RectangleColor { get; set; }
    }

    /// <summary>
    /// A connector of the back panel: its picture, place and size, and its terminals.
    /// </summary>
    public class BackPanelTerminalGrop : List<BackPanelTerminal>
    {
        /// <summary>
        /// GraphicBackPanel draws this unscaled as the connector's background, from its top-left
        /// corner.
        /// </summary>
        public Image Picture { get; set; }
        /// <summary>
        /// Position of the connector within the whole back panel; GraphicBackPanel uses it only
        /// when showing the whole panel and puts a single connector at 0,0.
        /// </summary>
        public Point Location { get; set; }
        public Size Size { get; set; }
    }

    /// <summary>
    /// The back panel of the controllers of one application branch.
    /// </summary>
    public class BackPanel : List<BackPanelTerminalGrop>
    {
        /// <summary>
        /// Read from the br attribute with XmlConvert.ToInt32, which throws a FormatException when
        /// the attribute is absent or not an integer.
        /// </summary>
        public int Branch { get; set; }
    }

    public class BackPanels : List<BackPanel>
    {
        /// <summary>
        /// The back panel of the branch, or null.
        /// </summary>
        public BackPanel Find(int branch)
        {
            // Returns the first panel with that branch, so with duplicate branches the later
            // panels are never found; returns null when there is none.
            return this.FirstOrDefault(b => b.Branch == branch);
        }
    }

    /// <summary>
    /// The back panels (NE-BackPanel.xml):
    /// &lt;backpanels&gt;&lt;pictures&gt;&lt;picture id="" image="" disabled="" selected=""
    /// selecting="" othergroup=""/&gt;&lt;/pictures&gt;
    /// &lt;backpanel br=""&gt;&lt;terminalgroup picture="" x="" y="" w="" h=""&gt;
    /// &lt;terminal id="" group="Inputs" picture="" x="" y="" w="" h="" orientation="RoundRight"
    /// pictogramw="" pictogramh="" pictogrampadding="" textpadding="" textbackcolor=""
    /// rectcolor=""/&gt;…; picture files are in BitmapsDir.
    /// </summary>
    public class BackPanelFile
    {
        public BackPanelFile()
        {
            // Created only here and refilled in place by LoadFromFile, so a reference to the list
            // stays current across loads.
            BackPanels = new BackPanels();
        }

        /// <summary>
        /// Set this before LoadFromFile: a null value leaves every image null, and otherwise each
        /// file name is combined with this folder.
        /// </summary>
        public string BitmapsDir { get; set; }

        public BackPanels BackPanels { get; private set; }

        public void LoadFromFile(string fileName)
        {
            // Cleared before the existence check, so a missing file leaves an empty list rather
            // than the panels of an earlier load.
            BackPanels.Clear();
            if (!File.Exists(fileName))
            {
                return;
            }
            XmlDocument document = new XmlDocument();
            // Without a resolver, external resources the document refers to, such as a DTD, are
            // not fetched.
            document.XmlResolver = null;
            document.Load(fileName);
            Dictionary<string, TerminalPicture> pictures = new Dictionary<string, TerminalPicture>();
            // Picture sets are read before any panel so that terminals, whatever their order in
            // the file, can find them in the dictionary.
            foreach (XmlElement element in document.DocumentElement.SelectNodes(XmlTags.Pictures + "/" + XmlTags.Picture))
            {
                TerminalPicture picture = new TerminalPicture
                {
                    Identifier = element.GetAttribute(XmlAttributes.Identifier),
                    Image = LoadImage(element, XmlAttributes.Image),
                    ImageDisabled = LoadImage(element, XmlAttributes.ImageDisabled),
                    ImageSelected = LoadImage(element, XmlAttributes.ImageSelected),
                    ImageSelecting = LoadImage(element, XmlAttributes.ImageSelecting),
                    OtherGroup = LoadImage(element, XmlAttributes.OtherGroup),
                };
                // The indexer overwrites on a duplicate identifier instead of throwing.
                pictures[picture.Identifier] = picture;
            }
            foreach (XmlElement panelElement in document.DocumentElement.SelectNodes(XmlTags.BackPanel))
            {
                BackPanel backPanel = new BackPanel { Branch = XmlConvert.ToInt32(panelElement.GetAttribute(XmlAttributes.Branch)) };
                foreach (XmlElement groupElement in panelElement.SelectNodes(XmlTags.TerminalGroup))
                {
                    BackPanelTerminalGrop group = new BackPanelTerminalGrop
                    {
                        Picture = LoadImage(groupElement, XmlAttributes.Picture),
                        Location = new Point(Number(groupElement, XmlAttributes.CoordX), Number(groupElement, XmlAttributes.CoordY)),
                        Size = new Size(Number(groupElement, XmlAttributes.Widht), Number(groupElement, XmlAttributes.Height)),
                    };
                    foreach (XmlElement terminal in groupElement.SelectNodes(XmlTags.Terminal))
                    {
                        TerminalPicture picture;
                        // When the identifier is not found, picture stays null and is replaced by
                        // an empty TerminalPicture below.
                        pictures.TryGetValue(terminal.GetAttribute(XmlAttributes.Picture), out picture);
                        // Enum.Parse of the group is case-sensitive and throws on an absent or
                        // unknown name, which stops the load; panels added before stay in
                        // BackPanels.
                        group.Add(new BackPanelTerminal
                        {
                            Identifier = terminal.GetAttribute(XmlAttributes.Identifier),
                            Group = (TerminalGroup)Enum.Parse(typeof(TerminalGroup), terminal.GetAttribute(XmlAttributes.Group)),
                            Location = new Point(Number(terminal, XmlAttributes.CoordX), Number(terminal, XmlAttributes.CoordY)),
                            Size = new Size(Number(terminal, XmlAttributes.Widht), Number(terminal, XmlAttributes.Height)),
                            Orientation = terminal.HasAttribute(XmlAttributes.Orientation) ? (TerminalOrientation)Enum.Parse(typeof(TerminalOrientation), terminal.GetAttribute(XmlAttributes.Orientation)) : TerminalOrientation.RoundRight,
                            Picture = picture ?? new TerminalPicture(),
                            PictogramSize = new Size(Number(terminal, XmlAttributes.PictogramWidht), Number(terminal, XmlAttributes.PictogramHeight)),
                            PictogramPadding = Number(terminal, XmlAttributes.PictogramPadding),
                            TextPadding = Number(terminal, XmlAttributes.TextPadding),
                            TextBackColor = Colour(terminal, XmlAttributes.TextBackColor),
                            RectangleColor = Colour(terminal, XmlAttributes.RectangleColor),
                        });
                    }
                    backPanel.Add(group);
                }
                BackPanels.Add(backPanel);
            }
        }

        /// <summary>
        /// Absent attribute gives 0; a present one that is not an integer makes XmlConvert throw a
        /// FormatException.
        /// </summary>
        private static int Number(XmlElement element, string attribute)
        {
            return element.HasAttribute(attribute) ? XmlConvert.ToInt32(element.GetAttribute(attribute)) : 0;
        }

        private static Color Colour(XmlElement element, string attribute)
        {
            return element.HasAttribute(attribute) ? Color.FromName(element.GetAttribute(attribute)) : Color.Transparent;
        }

        /// <summary>
        /// Returns null instead of throwing when the attribute is absent, BitmapsDir is null or the
        /// file does not exist.
        /// </summary>
        private Image LoadImage(XmlElement element, string attribute)
        {
            string path = element.HasAttribute(attribute) && BitmapsDir != null ? Path.Combine(BitmapsDir, element.GetAttribute(attribute)) : null;
            return path != null && File.Exists(path) ? Image.FromFile(path) : null;
        }
    }
}
