/*
 * Binds ObjectChangeInfo to HmiProjectDto; the constructor passes the changed project and its
 * callback type straight to the base, adding no logic.
 */
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
    public class HmiProjectChangeInfo : ObjectChangeInfo<HmiProjectDto>
    {
        public HmiProjectChangeInfo(HmiProjectDto changedObject, WcfConst.CallbackTypes changeType) : base(changedObject, changeType)
        {
        }
    }
}
