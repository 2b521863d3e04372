/*
 * Represents one language of a text set, identified either by a region or by a culture, and reads
 * and writes its language element. Each text is kept in two places: in this language's Texts list
 * and in the shared TextCode for its code. Codes and branches come from the parent UserLanguages,
 * so all languages of a set share one code list and the same branch objects. Loading adds each
 * item through Add, and saving walks the shared codes and writes only the entries whose Language
 * is this instance.
 */
using System.Globalization;
using System.Xml;

namespace FenteVo.ExternalUserTexts
{
    /// <summary>
    /// Language of user external texts
    /// </summary>
    public class UserLanguage
    {
        #region Private Fields
        /// <summary>
        /// Supplies the shared Branches and Codes, so it must not be null before Add or SaveToXml
        /// is called.
        /// </summary>
        private readonly UserLanguages _parent;
        #endregion

        #region Constructors
        public UserLanguage(UserLanguages parent)
        {
            _parent = parent;
            Texts = new UserTexts();
        }

        public UserLanguage(UserLanguages parent, RegionInfo region, CultureInfo culture)
            : this(parent)
        {
            Region = region;
            Culture = culture;
        }
        #endregion

        #region Properties
        // Branches
        public UserTextBranches Branches => _parent.Branches;

        // Texts in this language    
        public UserTexts Texts { get; }

        // Codes 
        public TextCodes Codes => _parent.Codes;

        // Language region (should exist Region xor Culture)     
        public RegionInfo Region { get; private set; }

        // Language culture (should exist Region xor Culture)
        public CultureInfo Culture { get; private set; }
        #endregion

        /// <summary>
        /// A branch of -1 means the text applies to any branch. Each call appends a new UserText,
        /// even when this language already has the same code and branch; GetText then returns the
        /// first exact-branch entry.
        /// </summary>
        public void Add(string code, string text, int branch, bool doNotOverwrite)
        {
            var ut = new UserText(this, Branches.Add(branch), doNotOverwrite) {
                Text = text
            };

            Codes.Add(code).Texts.Add(ut);

            Texts.Add(ut);
        }

        /// <summary>
        /// Region and Culture are overwritten from the element, and a missing attribute leaves that
        /// property null; UserLanguages checks afterwards that exactly one of them is set.
        /// </summary>
        public void LoadFromXml(XmlNode languageNode)
        {
            string id = languageNode.Attributes[XmlAttributes.Id]?.Value;
            Region = id != null ? new RegionInfo(id) : null;
            string culture = languageNode.Attributes[XmlAttributes.Culture]?.Value;
            Culture = culture != null ? new CultureInfo(culture) : null;
            for (XmlNode n = languageNode.FirstChild; n != null; n = n.NextSibling)
            {
                if (n.NodeType == XmlNodeType.Element)    // Node with user text item
                {
                    string text;
                    string code;
                    int branch;
                    bool doNotOverwrite;

                    text = n.Attributes[XmlAttributes.Text]?.Value;
                    code = n.Attributes[XmlAttributes.Code]?.Value;

                    // Only code and text are required; br and donotoverwrite are optional.
                    if (text == null || code == null)
                    {
                        throw new ExternalUserTextsException($@"Code or text is missing ({n.OuterXml})");
                    }

                    // Turns the two-character escapes written by SaveToXml back into control
                    // characters; for example, the attribute value a\nb becomes a, a line feed,
                    // then b.
                    text = text.Replace(@"\r", "\r");
                    text = text.Replace(@"\n", "\n");
                    text = text.Replace("\\t", "\t");

                    XmlAttribute attribute = n.Attributes[XmlAttributes.Branch];
                    // A missing br attribute gives -1, the undefined branch, and a value that is
                    // not an integer makes XmlConvert throw.
                    branch = attribute == null ? -1 : XmlConvert.ToInt32(attribute.Value);

                    attribute = n.Attributes[XmlAttributes.DoNotOverwrite];
                    doNotOverwrite = false;
                    if (attribute != null)
                    {
                        // XmlConvert accepts true, false, 1 and 0; SaveToXml writes 1.
                        doNotOverwrite = XmlConvert.ToBoolean(attribute.Value);
                    }

                    Add(code, text, branch, doNotOverwrite);
                }
            }
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlTags.Language);

            if (Region != null)
            {
                writer.WriteAttributeString(XmlAttributes.Id, Region.Name);
            }

            if (Culture != null)
            {
                writer.WriteAttributeString(XmlAttributes.Culture, Culture.Name);
            }

            // Items are written in the order of the shared code list, not in the order of this
            // language's Texts. One code can yield several items if it has texts for several
            // branches here.
            foreach (TextCode tc in Codes) // Process codes
            {
                foreach (UserText ut in tc.Texts) // Process texts of each code
                {
                    // This is a reference comparison against the UserLanguage instance the text
                    // was created with.
                    if (ut.Language == this)    // Select texts for this language
                    {
                        writer.WriteStartElement(XmlTags.Item);

                        writer.WriteAttributeString(XmlAttributes.Code, tc.Code);

                        // Escape characters for strings with multiple lines: \r\n, \r, \n, tab
                        string escapedText = ut.Text;
                        // This reverses the unescaping in LoadFromXml, so a text with line breaks
                        // is written as a single-line attribute value and loads back with the
                        // breaks restored.
                        escapedText = escapedText.Replace("\r", "\\r");
                        escapedText = escapedText.Replace("\n", "\\n");
                        escapedText = escapedText.Replace("\t", @"\t");

                        writer.WriteAttributeString(XmlAttributes.Text, escapedText);

                        // The undefined branch is saved by leaving out the attribute, which loads
                        // back as -1.
                        if (ut.Branch.BranchNumber != UserTextBranch.UndefinedBranchNumber) // Branch is specified
                        {
                            writer.WriteAttributeString(
                                XmlAttributes.Branch, XmlConvert.ToString(ut.Branch.BranchNumber));
                        }

                        if (ut.DoNotOverwrite) // Save DoNotOverwrite flag
                        {
                            writer.WriteAttributeString(XmlAttributes.DoNotOverwrite, "1");
                        }

                        writer.WriteEndElement();
                    }
                }
            }

            writer.WriteEndElement();
        }
    }
}
