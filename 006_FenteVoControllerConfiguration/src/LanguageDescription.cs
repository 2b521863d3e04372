/*
 * Holds what the table says about each language of its names, such as identification, date and
 * time format, text direction, and screen template and typeface indexes. The collection gathers
 * these for one configuration table behind a read-only list interface.
 */
using System.Collections.Generic;
using System.Text;
using FenteVo.Controller.Common;

namespace FenteVo.Controller.Configuration
{
    public interface ILanguageDescriptionCollection : IReadOnlyList<LanguageDescription>
    {
    }

    /// <summary>
    /// A language of the configuration table's names.
    /// </summary>
    public class LanguageDescription
    {
        public string Name { get; set; }
        public uint Identification { get; set; }
        /// <summary>
        /// Kept as read. The Encoding property gives the same single-byte encoding whatever this
        /// holds.
        /// </summary>
        public byte? CodePage { get; set; }
        public LocalSettings DateTimeFormat { get; set; }
        /// <summary>
        /// Defaults to left to right, so a language the loader does not set reads that way.
        /// </summary>
        public TextFlowDirection TextFlowDirection { get; set; } = TextFlowDirection.LeftToRight;
        public int LanguageNameIndex { get; set; }
        public IName NameDescription { get; set; }
        public byte ScreenTemplateIndex { get; set; }
        public byte ScreenTemplatesCount { get; set; }
        public byte TypefaceIndex { get; set; }

        /// <summary>
        /// Encoding of the language's names in the table: one byte a character.
        /// </summary>
        public Encoding Encoding => Encoding.GetEncoding(28591);
    }

    public class LanguageDescriptionCollection : DescriptionCollection<LanguageDescription>, ILanguageDescriptionCollection
    {
        public LanguageDescriptionCollection(ConfigurationTableTerminal cfgTab) : base(cfgTab)
        {
        }
    }
}
