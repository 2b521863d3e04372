/*
 * Byte-backed; NoAction is zero, the default for unset fields.
 */
namespace FenteVo.Controller.Configuration
{
    public enum ValidatorBehavior : byte
    {
        NoAction,
        LogError,
        ThrowException
    }
}
