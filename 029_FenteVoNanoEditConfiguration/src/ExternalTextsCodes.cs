/*
 * Holds the text code used to look up the unknown-objects text.
 */
namespace FenteVo.NanoEdit.Configuration
{
    class ExternalTextsCodes
    {
        public const string UnknownObjects = "nedUnknownObjects";
    }
}
