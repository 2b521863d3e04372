/*
 * Keeps the links between clients and controller connections and removes links that went idle or
 * were released. When a removal leaves a connection or a client without any link, that connection
 * is removed from the connection collection and that client from the client list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenteVo.Communication.ConnectionManager
{
    internal class RecordLinkCollection : List<RecordLink>
    {
        private readonly ClientList _clients;
        private readonly ControllerConnectionCollection _controllerConnectionCollection;

        public RecordLinkCollection(ClientList clients, ControllerConnectionCollection controllerConnectionCollection)
        {
            _clients = clients;
            _controllerConnectionCollection = controllerConnectionCollection;
        }

        public RecordLink Add(Client client, ControllerConnection controllerConnection)
        {
            var link = new RecordLink(client, controllerConnection);
            Add(link);

            return link;
        }

        public void Collect(TimeSpan maximalSpan)
        {
            // FindAll returns a separate list, so RemoveLinks can remove entries from this
            // collection while walking that list.
            RemoveLinks(FindAll(link => link.CanCollect(maximalSpan)));
        }

        private void Collect()
        {
            RemoveLinks(FindAll(link => link.LastUpdate.Equals(RecordLink.CollectFlag)));
        }

        public void KeepOpen(ControllerConnection controllerConnection)
        {
            var links = FindAll(link => link.ControllerConnection.Equals(controllerConnection));

            foreach (var link in links)
            {
                link.KeepOpen();
            }
        }

        public void Remove(Client client, ControllerConnection controllerConnection)
        {
            try
            {
                var links = FindAll(link => link.Client.Equals(client) && link.ControllerConnection.Equals(controllerConnection));

                foreach (var link in links)
                {
                    link.MarkForCollection();
                }
            }
            finally
            {
                // Collect runs in finally, so links flagged before a failure are still removed; it
                // removes every flagged link, not only this pair's.
                Collect();
            }
        }

        private void RemoveLinks(List<RecordLink> links)
        {
            foreach (var link in links)
            {
                link.ControllerConnection.UnregisterClient(link.Client);
                Remove(link);
            }

            // Only connections that no remaining link references are removed. With links (A,C1)
            // and (B,C1), dropping (A,C1) keeps C1 because B still uses it, while A, left with no
            // link, is removed from the client list.
            var removedConnections = links
                .Select(link => link.ControllerConnection)
                .Distinct()
                .Except(this.Select(link => link.ControllerConnection));
            
            foreach (var controllerConnection in removedConnections)
            {
                _controllerConnectionCollection.Remove(controllerConnection);
            }

            var removedClients = links
                .Select(link => link.Client)
                .Distinct()
                .Except(this.Select(link => link.Client));

            foreach (var client in removedClients)
            {
                _clients.Remove(client);
            }
        }
    }
}
