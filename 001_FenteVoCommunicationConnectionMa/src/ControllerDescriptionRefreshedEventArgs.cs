/*
 * Event payload that carries a single controller connection to event handlers.
 */
using System;

namespace FenteVo.Communication.ConnectionManager
{
    internal class ControllerDescriptionRefreshedEventArgs : EventArgs
    {
        public ControllerDescriptionRefreshedEventArgs(ControllerConnection connection)
        {
            Connection = connection;
        }

        public ControllerConnection Connection { get; }
    }
}
