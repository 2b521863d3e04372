/*
 * What an LED indicates, numbered 0 to 15. None is -1, so a default-initialized value reads as
 * Gen, not None.
 */
namespace FenteVo.Controller.Entities
{
    public enum LEDMeaning
    {
        None = -1,
        Gen = 0,
        GCB = 1,
        MCB = 2,
        MCBFDB = 3,
        Mains = 4,
        Load = 5,
        Bus = 6,
        Alarm = 7,
        Run = 8,
        Power = 9,
        State = 10,
        ReadyAuto = 11,
        ReadyManual = 12,
        Warning = 13,
        Remote = 14,
        RemoteRequest = 15
    }
}
