/*
 * Implements the licence check with one shared service object; it reports every product as
 * licensed, whatever value is passed.
 */
using FenteVo.Cooperation;
using System.ServiceModel;

namespace FenteVo.LicenceService.ServerWcfLib
{
    /// <summary>
    /// Single lets ServerWorker host one existing instance, and Reentrant lets that instance accept
    /// calls while an outgoing call is in progress.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class LicenceWcfService : ILicenceWcfService
    {
        public bool IsLicenceProductOk(ProgramCode product)
        {
            return true;
        }
    }
}
