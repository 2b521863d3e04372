/*
 * Four value categories stored as 0 to 3, with OneTime last.
 */
namespace FenteVo.Controller.Common
{
    public enum ValueCategory
    {
        First = 0,
        Second = 1,
        Third = 2,
        OneTime = 3
    }
}
