/*
 * Immutable value describing a connection state together with the method name and communication
 * object it relates to. Equality and hashing both use all three fields, so two instances built
 * from the same values compare equal and hash alike.
 */
using FenteVo.Communication.Core;
using FenteVo.Controller.Common;

namespace FenteVo.Communication.ConnectionManager
{
    /// <summary>
    /// Contains informations about controller connection state.
    /// </summary>
    public class ControllerConnectionState
    {
        public ControllerConnectionState(ConnectionState connectionState, string methodName, CommunicationObject communicationObject)
        {
            ConnectionState = connectionState;
            MethodName = methodName;
            CommunicationObject = communicationObject;
        }

        public ConnectionState ConnectionState { get; }
        public string MethodName { get; }
        public CommunicationObject CommunicationObject { get; }

        public override bool Equals(object obj)
        {
            // An instance of a different runtime type, including a subclass, is never equal to
            // this one.
            if ((obj == null) || (GetType() != obj.GetType()))
            {
                return false;
            }
            var other = (ControllerConnectionState)obj;
            return (other.ConnectionState == ConnectionState)
                   && (other.MethodName == MethodName)
                   && (other.CommunicationObject == CommunicationObject);
        }

        public override int GetHashCode()
        {
            // Summing the part hashes gives equal instances equal hashes; a null name or a null
            // object adds 0.
            return ConnectionState.GetHashCode() +
                (MethodName == null ? 0 : MethodName.GetHashCode()) +
                (CommunicationObject == null ? 0 : CommunicationObject.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}", ConnectionState, MethodName, CommunicationObject);
        }
    }
}
