/*
 * Identifies the module variants CMEthernet, CMGprs and CM4G.
 */
namespace FenteVo.Communication.Core
{
    enum ModuleIdentification
    {
        CMEthernet,
        CMGprs,
        CM4G
    }
}
