/*
 * Handler signature for the device-discovered event.
 */
namespace FenteVo.Communication.Core
{
    public delegate void DeviceDiscoveredEventHandler(object sender, DeviceDiscoveredEventArgs e);
}
