/*
 * WCF contract to read or set the service's logging level and to read its log directory.
 * IWcfService inherits it, so these operations are part of the storage contract too.
 */
using System.ServiceModel;
using FenteVo.Cooperation.Logging;

namespace FenteVo.PersistentStorageModules.Dto.Logging
{
    [ServiceContract]
    public interface ILoggingService
    {
        [OperationContract]
        LoggingLevel GetLoggingLevel();

        [OperationContract]
        void SetLoggingLevel(LoggingLevel valueToSet);

        [OperationContract]
        string GetLoggingDirectory();
    }
}
