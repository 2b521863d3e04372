/*
 * Attribute names for specification elements. The last four are lowercased when the type
 * initializes, giving contrtype, formatto, swver and swverto, and they are readonly fields, not
 * constants.
 */
namespace FenteVo.Library.EngineControlUnit.ContrSpec
{
    public static class ContrSpecXMLAttributes
    {
        public const string ID = "id";
        public const string Extends = "extends";

        public const string Format = "format";
        public const string Br = "br";

        public static readonly string ContrType = "ContrType".ToLower();
        public static readonly string FormatTo = "FormatTo".ToLower();
        public static readonly string SWVer = "SWVer".ToLower();
        public static readonly string SWVerTo = "SWVerTo".ToLower();
    }
}
