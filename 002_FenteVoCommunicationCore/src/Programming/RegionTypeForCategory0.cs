/*
 * Byte codes of category-0 memory regions: controller firmware and configuration, SPI slot
 * firmware for one or both slots, web pages, logo, and the ICD package.
 */
namespace FenteVo.Communication.Core.Programming
{
    /// <summary>
    /// Regions identifiers for category 0.
    /// </summary>
    enum RegionTypeForCategory0 : byte
    {
        ControllerFirmware = 0x00,
        ControllerConfiguration = 0x01,
        SpiSlotFirmware = 0x02,
        SpiSlotAFirmware = 0x03,
        SpiSlotBFirmware = 0x04,
        SpiSlotAAndBFirmware = 0x05,
        SpiSlotWebPages = 0x06,
        SpiSlotLogo = 0x07,
        ICDPackage = 0x0A,
    }
}
