/*
 * Owns the open controller connections and the proxies they share, with connections identified by
 * proxy identification and controller address. Create reuses an existing proxy with the same
 * identification and registers a new proxy only after its connection was built. Remove closes and
 * disposes a connection, releases its proxy once no other connection uses it, and raises
 * ConnectionRemoved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Communication.Core.Contexts;
using log4net;

namespace FenteVo.Communication.ConnectionManager
{
    internal class ControllerConnectionCollection : List<ControllerConnection>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ControllerConnectionCollection));

        private readonly ConnectionProxyCollection _connectionProxies = new ConnectionProxyCollection();

        internal event Action<ControllerConnection> ConnectionRemoved;
        
        public ControllerConnection Create(ConnectionInfo info, IContext context)
        {
            // Only one connection may exist per proxy and address; a null address here matches any
            // connection on that proxy.
            var connection = Find(info.ProxyIdentification, info.ControllerAddress);

            if (connection != null)
            {
                throw new ArgumentException("Connection already exists");
            }

            var proxy = _connectionProxies.Find(info.ProxyIdentification);
            var createdNewProxy = proxy == null;

            if (createdNewProxy)
            {
                proxy = _connectionProxies.Create(info, context);
            }

            // If construction throws, a proxy made for this call is disposed and never added; a
            // reused proxy is left untouched.
            try
            {
                connection = info.HidDeviceDescription != null
                    ? new HidControllerConnection(proxy, info)
                    : new ControllerConnection(proxy, info);
            }
            catch
            {
                if (createdNewProxy)
                {
                    _connectionProxies.DisposeProxy(proxy);
                }
                throw;
            }

            if (createdNewProxy)
            {
                _connectionProxies.Add(proxy);
            }

            return connection;
        }

        public ControllerConnection Find(string proxyIdentificaton, byte? controllerAddress)
        {
            // A null controllerAddress matches every connection on the proxy, so the first one in
            // list order is returned.
            return Find(connection => connection.Proxy.Identification == proxyIdentificaton && (!controllerAddress.HasValue || connection.ControllerAddress.Equals(controllerAddress)));
        }

        public ControllerConnection Find(Guid connectionId)
        {
            return Find(connection => connection.Identifier.Equals(connectionId));
        }

        public bool Remove(ControllerConnection connection)
        {
            connection.SetState(Core.ConnectionState.Closed);
            DisposeConnection(connection);

            var removed = base.Remove(connection);
            Log.Info($"{nameof(ControllerConnection)} {connection.Identifier} removed");

            // The log line is written even if the connection was not in the list, but
            // ConnectionRemoved fires only for an actual removal.
            if (removed)
            {
                ConnectionRemoved?.Invoke(connection);
            }

            return removed;
        }

        public void DisposeConnection(ControllerConnection connection)
        {
            connection.RefreshManager.StopRefreshing();
            connection.StopReenteringAccessCode();
            // The archive is saved after the refresh has stopped, so no refresh runs while it is
            // being written, and before its proxy closes.
            connection.RefreshManager.SaveArchiveToPersistentStorage();

            var proxy = connection.Proxy;
            // Remove calls this while the connection is still listed, so a count of one means it
            // is the proxy's last user; the proxy is then removed and its access-code handler
            // detached.
            var proxyUsers = FindAll(con => con.Proxy.Equals(proxy));

            if (proxyUsers.Count <= 1)
            {
                if (proxy.IsAccessCodeRequired)
                {
                    proxy.AccessCodesRequired -= connection.OnAccessCodesRequired;
                }

                _connectionProxies.Remove(proxy);
            }

            Log.Info($"{nameof(ControllerConnection)} {connection.Identifier} disposed");
        }
    }
}
