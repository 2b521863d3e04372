/*
 * Contract for objects that take updated texts from a UserTextsXml container.
 */
namespace FenteVo.ExternalUserTexts
{
    public interface IExternalTextsControl
    {
        void UpdateTexts(UserTextsXml userTexts);
    }
}
