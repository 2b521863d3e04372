/*
 * Attaches a ConnectionState value to a method, read back through State; applying the attribute
 * without an argument stores ConnectionState.Online.
 */
using FenteVo.Communication.Core;
using System;

namespace FenteVo.Communication.ConnectionManager
{
    [AttributeUsage(AttributeTargets.Method)]
    class SetStateAttribute : Attribute
    {
        public ConnectionState State { get; }
        public SetStateAttribute(ConnectionState state = ConnectionState.Online)
        {
            State = state;
        }
    }
}
