/*
 * Numbers the color modes of archived alarm records from 0 to 11, with most states in Active and
 * Inactive pairs.
 */
namespace FenteVo.Communication.DataContracts
{
    /// <summary>
    /// Define colors of Alarm records from archive
    /// </summary>
    public enum ControllerAlarmRecordColorMode
    {
        /// <summary>
        /// Plain Inactive has no Active partner and is the zero value, which an unset field also
        /// holds.
        /// </summary>
        Inactive = 0,
        ActiveEcu = 1,
        InactiveEcu = 2,
        ActiveProtectionLevel1 = 3,
        InactiveProtectionLevel1 = 4,
        ActiveProtectionLevel2 = 5,
        InactiveProtectionLevel2 = 6,
        ActiveProtectionLevel3 = 7,
        InactiveProtectionLevel3 = 8,
        ActiveUnconfirmed = 9,
        InactiveUnconfirmed = 10,
        Confirmed = 11,
    }
}
