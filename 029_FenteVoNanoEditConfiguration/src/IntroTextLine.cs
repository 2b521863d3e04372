using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    /// <summary>
    /// One line of the intro screen: its text and how it is aligned.
    /// </summary>
    public class IntroTextLine
    {
        /// <summary>
        /// Allignment type of single line.
        /// </summary>
        public enum AlignType : int
        {
            /// <summary>
            /// Text will be alligned to center.
            /// </summary>
            Center = 0,
            /// <summary>
            /// Text will be alligned to the left.
            /// </summary>
            Left = 1,
            /// <summary>
            /// Text will be alligned to the right.
            /// </summary>
            Right = 2
        } ;

        /// <summary>
        /// Maximmum text characters on single line.
        /// </summary>
        public const byte MaxLineChars = 21;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public IntroTextLine()
        {
        }

        /// <summary>
        /// Constructor with initialization.
        /// </summary>
        /// <param name="text">Text of the line.</param>
        /// <param name="align">Allignment type.</param>
        public IntroTextLine(string text, AlignType align)
        {
            Text = text;
            Align = align;
        }

        /// <summary>
        /// Converts alignment from binary configureation to AlignType.
        /// </summary>
        /// <param name="align"></param>
        /// <returns></returns>
        public static AlignType BinaryToAlign(int align)
        {
            // Center:
            if ((align & 3) == 0)
            {
                return AlignType.Center;
            }
            // Right:
            else if ((align & 3) == 0x2)
            {
                return AlignType.Right;
            }
            // Left:
            else
            {
                return AlignType.Left;
            }
        }

        /// <summary>
        /// Reads text line from XML node object.
        /// </summary>
        /// <param name="Node">XML object.</param>
        public void ReadFromXml(XmlNode Node)
        {
            // Text is required; a missing attribute throws here, before the alignment fallback
            // applies.
            Text = Node.Attributes["Text"].Value;
            try
            {
                // An invalid or missing Align attribute falls back to Left. The catch also covers
                // the NullReferenceException from a missing attribute.
                Align = (AlignType)System.Enum.Parse(typeof(AlignType), Node.Attributes["Align"].Value);
            }
            catch
            {
                Align = AlignType.Left;
            }
        }

        /// <summary>
        /// Saves text line to XML object.
        /// </summary>
        /// <param name="Writer">XML object.</param>
        public void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("Line");
            Writer.WriteAttributeString("Text", Text);
            Writer.WriteAttributeString("Align", Align.ToString());
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Text alignment.
        /// </summary>
        public AlignType Align
        {
            get;
            set;
        }

        /// <summary>
        /// Text.
        /// </summary>
        public string Text
        {
            get;
            set;
        }

    }
}
