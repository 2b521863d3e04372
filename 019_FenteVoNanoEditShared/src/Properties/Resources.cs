/*
 * Each property serves a new empty square bitmap: the names ending in 48 give 48 pixels, Close
 * gives 7, the other images give 16, and the window icon is made from a 32-pixel bitmap.
 */
using System.Drawing;

namespace FenteVo.NanoEdit.Shared.Properties
{
    /// <summary>
    /// Images and the icon of the NanoEdit window. The pictures themselves are not part of the
    /// sources: each is a blank placeholder of the size the window lays out for it.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Makes a size by size bitmap whose pixels all start as transparent black.
        /// </summary>
        private static Bitmap Blank(int size)
        {
            return new Bitmap(size, size);
        }

        /// <summary>
        /// Each read builds a new bitmap, so two reads never return the same object and every
        /// caller gets its own.
        /// </summary>
        internal static Bitmap About { get { return Blank(16); } }
        internal static Bitmap AddPoint { get { return Blank(16); } }
        internal static Bitmap AttachmentHS { get { return Blank(16); } }
        /// <summary>
        /// Close is the only 7-pixel image.
        /// </summary>
        internal static Bitmap Close { get { return Blank(7); } }
        internal static Bitmap DeleteHS { get { return Blank(16); } }
        internal static Bitmap FirmwareUpdate { get { return Blank(16); } }
        internal static Bitmap FirmwareUpdate48 { get { return Blank(48); } }
        internal static Bitmap Help { get { return Blank(16); } }
        internal static Bitmap Help48 { get { return Blank(48); } }
        internal static Bitmap Open { get { return Blank(16); } }
        internal static Bitmap Open48 { get { return Blank(48); } }
        internal static Bitmap ReadConfiguration { get { return Blank(16); } }
        internal static Bitmap ReadConfiguration48 { get { return Blank(48); } }
        internal static Bitmap RemovePoint { get { return Blank(16); } }
        internal static Bitmap Save { get { return Blank(16); } }
        internal static Bitmap Save48 { get { return Blank(48); } }
        internal static Bitmap WriteConfiguration { get { return Blank(16); } }
        internal static Bitmap WriteConfiguration48 { get { return Blank(48); } }

        /// <summary>
        /// Each read turns a new 32 by 32 bitmap into an icon through GetHicon, so this also
        /// returns a new object every time.
        /// </summary>
        internal static Icon InteliNano { get { return Icon.FromHandle(Blank(32).GetHicon()); } }
    }
}
