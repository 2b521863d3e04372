using System;
using FenteVo.Controller.Common;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Where the names of one category lie in a table format, and how they are stored.
    /// </summary>
    public class ConfigurationNamesOffsetDescription
    {
        public NamesCategory NamesCategory { get; set; }

        /// <summary>
        /// True when the count is at an absolute position, false when it is relative to the language's names block.
        /// </summary>
        public bool NumNamesIsInHeader { get; set; }
        public bool NumNamesIsByte { get; set; }
        public int NumNamesOffset { get; set; }
        public int TabNamesOffset { get; set; }

        /// <summary>
        /// Absolute position of the index of the first name kept; 0 when all names are kept.
        /// </summary>
        public int FirstNameIndexOffset { get; set; }

        /// <summary>
        /// Fixed length of a name; 0 when each name carries its own length.
        /// </summary>
        public int MaxNameLength { get; set; }
        public bool AreDynamicTextsSupported { get; set; }
        public bool HasLongerPcTexts { get; set; }
        public bool ReplaceUnderscores { get; set; }
        public int StructItemNameOffset { get; set; }
        public int? StructItemLength { get; set; }

        /// <summary>
        /// The class of the names made: <see cref="NameDescription"/> or <see cref="CommandName"/>.
        /// </summary>
        public Type NameItemType { get; set; }
    }
}
