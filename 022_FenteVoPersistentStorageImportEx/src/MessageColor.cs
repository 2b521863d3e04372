using System.Drawing;

namespace FenteVo.PersistentStorage.ImportExport
{
    /// <summary>
    /// Colours of the import log's lines in the PS Import window.
    /// </summary>
    public static class MessageColor
    {
        public static readonly Color Error = Color.Red;
        public static readonly Color Warning = Color.DarkOrange;
        public static readonly Color Info = Color.Black;
        public static readonly Color Ok = Color.Green;
        public static readonly Color Package = Color.Blue;
    }
}
