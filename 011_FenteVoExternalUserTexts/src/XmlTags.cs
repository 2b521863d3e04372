namespace FenteVo.ExternalUserTexts
{
    /// <summary>
    /// Conatins Xml tags 
    /// </summary>
    class XmlTags
    {
        // Tags
        public const string Languages = "languages";
        public const string Language = "language";
        public const string Item = "item";
    }
}
