/*
 * Ushort-backed programming outcomes, numbered from 0 for Success in declaration order, covering
 * firmware, periphery, data and decipher-library failures.
 */
namespace FenteVo.Communication.Core
{
    public enum ProgrammingResultCode : ushort
    {
        Success,
        NoResult,
        InProgress,
        BadFirmware,
        FirmwareProgramedRequestError,
        BadFirmwareRequestError,
        MissingPeriphery,
        PeripheryIsFake,
        InvalidData,
        PeripheryReturnedError,
        PeripheryCommunicationError,
        FirmwareRequiresUnsupportedSpiFlash,
        InvalidOrMissingDecipherLibrary
    }
}
