/*
 * Declares the one WCF operation that asks whether a product's licence is valid.
 */
using FenteVo.Cooperation;
using System.ServiceModel;

namespace FenteVo.LicenceService.ServerWcfLib
{
    [ServiceContract()]
    public interface ILicenceWcfService
    {
        [OperationContract()]
        bool IsLicenceProductOk(ProgramCode product);
    }
}
