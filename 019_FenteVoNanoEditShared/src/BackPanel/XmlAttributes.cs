/*
 * Holds the attribute names read from and written to back panel XML elements as compile-time
 * constants, so parsing code refers to one spelling per attribute.
 */
using System;

namespace FenteVo.NanoEdit.Shared.BackPanel
{
	internal static class XmlAttributes
	{
        #region Public member constants

        public const String Identifier = "id";
        public const String Image = "image";
        /// <summary>
        /// These alternative image attributes for the disabled, selected and selecting states have
        /// values that differ from their constant names, so search XML files by value, not by name.
        /// </summary>
        public const String ImageDisabled = "disabled";
        public const String ImageSelected = "selected";
        public const String ImageSelecting = "selecting";
        public const string OtherGroup = "othergroup";
        public const String Path = "path";
        public const String Branch = "br";
        public const String Picture = "picture";
        /// <summary>
        /// Coordinates use the single-letter names x and y, and size uses w and h below, so XML
        /// files must contain these exact short forms.
        /// </summary>
        public const String CoordX = "x";
        public const String CoordY = "y";
        public const String Orientation = "orientation";
        public const String OrientationDetail = "orientationdetail";
        /// <summary>
        /// Pictogram size has its own attributes, pictogramw and pictogramh, separate from the
        /// element-level w and h.
        /// </summary>
        public const String PictogramWidht = "pictogramw";
        public const String PictogramHeight = "pictogramh";
        public const String Group = "group";
        public const String Widht = "w";
        public const String Height = "h";
        public const String RectangleColor = "rectcolor";
        public const String PictogramSelects = "pictogramselects";
        public const String TextBackColor = "textbackcolor";
        public const String PictogramPadding = "pictogrampadding";
        public const String TextPadding = "textpadding";
        #endregion
    }
}
