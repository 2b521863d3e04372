/*
 * Pairs a client's callback proxy with its WCF context channel; the constructors set only the
 * callback and leave Channel null for the caller to fill.
 */
using System.ServiceModel;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.Server.ServerWcfLib
{
    public class WcfChannels
    {
        public IPsWcfCallback Callback { get; set; } // WCF callback interface

        public IContextChannel Channel { get; set; } // WCF context

        public WcfChannels()
            : this(null)
        {
        }

        public WcfChannels(IPsWcfCallback callback)
        {
            Callback = callback;
            Channel = null;
        }
    }
}
