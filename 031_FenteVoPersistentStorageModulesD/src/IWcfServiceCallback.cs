/*
 * Duplex WCF contract: clients subscribe by id and receive IPsWcfCallback notifications.
 */
using System;
using System.ServiceModel;

namespace FenteVo.PersistentStorageModules.Dto
{
    [ServiceContract(Name = "PersistentStorageCallback", CallbackContract = typeof(IPsWcfCallback))]
    public interface IWcfServiceCallback
    {
        /// <summary>
        /// One-way, so the call returns without waiting for the service or seeing its faults.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SubscribeClient(Guid id);
    }
}
