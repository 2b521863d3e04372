/*
 * Ties a client to a controller connection and tracks, in UTC, when the link was last used.
 * MarkForCollection replaces that time with DateTime.MinValue as a flag that the owning collection
 * looks for.
 */
using System;

namespace FenteVo.Communication.ConnectionManager
{
    internal class RecordLink
    {
        public static readonly DateTime CollectFlag = DateTime.MinValue;

        public RecordLink(Client client, ControllerConnection controllerConnection)
        {
            Client = client;
            ControllerConnection = controllerConnection;
            KeepOpen();
        }

        public bool CanCollect(TimeSpan maximalSpan)
        {
            // With a 300 s span, a link kept open 299 s ago stays, and one kept open 300 s ago can
            // be collected.
            return ((AcualTime - LastUpdate) >= maximalSpan) && !ControllerConnection.Settings.IsCollectingDisabled;
        }

        public void KeepOpen()
        {
            LastUpdate = AcualTime;
        }

        public void MarkForCollection()
        {
            LastUpdate = CollectFlag;
        }

        private DateTime AcualTime
        {
            get { return DateTime.UtcNow; }
        }

        public Client Client { get; private set; }
        public ControllerConnection ControllerConnection { get; private set; }
        public DateTime LastUpdate { get; private set; }
    }
}
