/*
 * Color modes for alarm records, pairing active and inactive states for ECU alarms, three
 * protection levels and unconfirmed alarms.
 */
namespace FenteVo.Controller.Entities
{

    public enum AlarmRecordColorMode
    {
        Inactive,
        ActiveEcu,
        InactiveEcu,
        ActiveProtectionLevel1,
        InactiveProtectionLevel1,
        ActiveProtectionLevel2,
        InactiveProtectionLevel2,
        ActiveProtectionLevel3,
        InactiveProtectionLevel3,
        ActiveUnconfirmed,
        InactiveUnconfirmed,
        Confirmed
    }
}
