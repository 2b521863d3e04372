/*
 * Names the attributes read and written on language and item elements; Branch and DoNotOverwrite
 * are optional on items.
 */
namespace FenteVo.ExternalUserTexts
{
    /// <summary>
    /// Conatins Xml attributes
    /// </summary>
    class XmlAttributes
    {
        // Attributes
        public const string Code = "code";
        public const string Text = "text";
        public const string Id = "id";
        public const string Culture = "culture";
        public const string Branch = "br";
        public const string DoNotOverwrite = "donotoverwrite";
    }
}
