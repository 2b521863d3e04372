/*
 * Keeps up to eight intro text lines and converts them between XML and a packed form. The packed
 * form is the NUL-terminated texts plus a ushort that holds two alignment bits per line. Init
 * splits the packed string and decodes the alignments, and Align and Lines rebuild the packed form
 * from the list.
 */
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public class IntroTextLines : System.Collections.Generic.List<IntroTextLine>
    {
        public const byte MaxLinesCount = 8;

        /// <summary>
        /// Clears the list first. Each pass cuts at the next NUL, removes that segment and its
        /// terminator, and passes align shifted right two bits per line to BinaryToAlign. Text
        /// after the last NUL and any lines beyond eight are dropped.
        /// </summary>
        public void Init(string lines, ushort align)
        {
            Clear();
            for (int cr = 0, cut = lines.IndexOf('\0'); (cut >= 0) && (cr < MaxLinesCount); cut = lines.IndexOf('\0'), cr++)
            {
                string text = lines.Substring(0, cut);
                lines = lines.Remove(0, cut + 1);
                Add(new IntroTextLine(text, IntroTextLine.BinaryToAlign(align >> 2 * cr)));
            }
        }

        /// <summary>
        /// Appends one line per child node without clearing the items already held.
        /// </summary>
        public void ReadFromXml(XmlNode Node)
        {
            for (XmlNode node = Node.FirstChild; node != null; node = node.NextSibling)
            {
                IntroTextLine referrancedItem = new IntroTextLine();
                referrancedItem.ReadFromXml(node);
                Add(referrancedItem);
            }
        }

        public void SaveToXml(XmlWriter Writer)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].SaveToXml(Writer);
            }
        }

        public ushort Align
        {
            get
            {
                ushort align = 0;
                for (int cr = 0; cr < Count; cr++)
                {
                    align |= (ushort)((byte)this[cr].Align << 2 * cr);
                }
                return align;
            }
        }

        public string Lines
        {
            get
            {
                string txt = "";
                for (int cr = 0; (cr < Count) && (cr < MaxLinesCount); cr++)
                {
                    txt += this[cr].Text + '\0';
                }
                // Pads with NULs to 176 characters. If the joined text is longer, the count is
                // negative and the string constructor throws.
                return txt + new string('\0', 176 - txt.Length);
            }
        }
    }
}
