/*
 * Holds connection proxies and ties their lifetime to the list: Create builds and opens a proxy,
 * and Remove closes it before taking it out. Create does not add the proxy to the list, so callers
 * add it themselves.
 */
using System;
using System.Collections.Generic;
using FenteVo.Communication.Core.Contexts;
using log4net;

namespace FenteVo.Communication.ConnectionManager
{
    internal class ConnectionProxyCollection : List<ConnectionProxy>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ConnectionProxyCollection));

        public ConnectionProxy Create(ConnectionInfo connectionInfo, IContext context)
        {
            var connectionProxy = new ConnectionProxy(connectionInfo);
            connectionProxy.Open(context);

            Log.Info("ConnectionProxy (" + connectionProxy.Identification + ") created");
            
            return connectionProxy;
        }

        public ConnectionProxy Find(string proxyIdentification)
        {
            // Returns null when no proxy has the identification.
            return Find(proxy => proxy.Identification == proxyIdentification);
        }

        /// <summary>
        /// This hides List.Remove rather than overriding it, so a call through a
        /// List&lt;ConnectionProxy&gt; reference skips closing. The proxy is closed even if it is
        /// not in the list, and then false is returned.
        /// </summary>
        public new bool Remove(ConnectionProxy connectionProxy)
        {
            DisposeProxy(connectionProxy);

            var result = base.Remove(connectionProxy);
            Log.Info("ConnectionProxy (" + connectionProxy.Identification + ") removed");
            
            return result;
        }

        public void DisposeProxy(ConnectionProxy connectionProxy)
        {
            // A close failure is logged as a warning and swallowed, so removal still completes.
            try
            {
                connectionProxy.Close();
            }
            catch (Exception ex)
            {
                Log.Warn("ConnectionProxy (" + connectionProxy.Identification + ") close failed.", ex);
            }

            Log.Info("ConnectionProxy (" + connectionProxy.Identification + ") disposed");
        }
    }
}
