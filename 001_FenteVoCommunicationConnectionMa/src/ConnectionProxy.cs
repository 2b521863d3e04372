/*
 * Wraps one connection built from connection info and forwards commands, object reads and writes,
 * programming and auto-detection toggles, and event subscriptions to it. The proxy is identified
 * by a string from the connection info, and ConnectionProxyCollection.Create opens it right after
 * construction. Beyond forwarding, it turns object-not-found controller errors into null or false
 * results, guards access code writes, and tracks whether baud rate detection is still pending.
 */
using System;
using System.Linq;

using FenteVo.Communication.ConnectionManager.Archive;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Communication.Core.Programming;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager
{
    internal class ConnectionProxy
    {
        /// <summary>
        /// Set once from the connection info; ConnectionProxyCollection.Find matches proxies on it
        /// by string equality.
        /// </summary>
        public string Identification { get; }

        private readonly bool _isBaudRateDetectionRequired;
        private readonly IConnection _connection;

        public ConnectionProxy(ConnectionInfo connectionInfo)
        {
            Identification = connectionInfo.ProxyIdentification;
            // Only whether the info carries an access code matters here; the code's value is not
            // kept by the proxy.
            IsAccessCodeRequired = connectionInfo.AccessCode != null;
            _isBaudRateDetectionRequired = connectionInfo.IsBaudRateDetectionRequired;
            // The wrapped connection is created once here and is never replaced, so every member
            // below acts on this same instance.
            _connection = connectionInfo.Create();
        }

        public void Close()
        {
            _connection.Close();
        }

        public void ExecuteCommand(byte? controllerAddress, CommandNumber number, uint argument, IContext context, ushort? password = null)
        {
            _connection.ExecuteCommand(controllerAddress, number, argument, context, password);
        }

        public void Open(IContext context)
        {
            _connection.Open(context);
        }

        public byte[] ReadObject(CommunicationObject communicationObject, byte? controllerAddress, IContext context)
        {
            return _connection.ReadObject(communicationObject, controllerAddress, context);
        }

        /// <summary>
        /// Only a ConnectionException whose controller error belongs to the ObjectNotFound group
        /// becomes a null result; one without a controller error, or with any other error,
        /// propagates.
        /// </summary>
        public byte[] ReadObjectIfExists(CommunicationObject communicationObject, byte? controllerAddress, IContext context)
        {
            try
            {
                return _connection.ReadObject(communicationObject, controllerAddress, context);
            }
            catch (ConnectionException e) when (e.ControllerError.HasValue && ControllerErrorGroup.ObjectNotFound.Contains(e.ControllerError.Value))
            {
                return null;
            }
        }

        /// <summary>
        /// A missing object gives false either through the null read result or through a NotExist
        /// error caught in the static helper.
        /// </summary>
        public bool DoesObjectExist(CommunicationObject communicationObject, byte? controllerAddress, IContext context)
        {
            return DoesObjectExist(
                () => ReadObjectIfExists(communicationObject, controllerAddress, context));
        }

        /// <summary>
        /// A null read result or a NotExist controller error yields false. Other exceptions
        /// propagate to the caller.
        /// </summary>
        internal static bool DoesObjectExist(Func<byte[]> readObjectIfExistsFunc)
        {
            try
            {
                return readObjectIfExistsFunc() != null;
            }
            catch (ConnectionException ex) when (ex.ControllerError == GlobalShared.ControllerError.NotExist)
            {
                return false;
            }
        }

        /// <summary>
        /// Although the address parameter is nullable, a missing address throws
        /// ArgumentNullException, and a connection without an access code throws
        /// InvalidOperationException. Only an EthernetConnection receives the write; for any other
        /// connection type the call returns without writing.
        /// </summary>
        public void WriteAccessCode(byte? controllerAddress, string accessCode, IContext context)
        {
            if (!controllerAddress.HasValue)
            {
                throw new ArgumentNullException(nameof(controllerAddress));
            }

            if (!IsAccessCodeRequired)
            {
                throw new InvalidOperationException("This connection type doesn't support writing access code.");
            }

            (_connection as EthernetConnection)?.WriteAccessCode(controllerAddress.Value, accessCode, context);
        }

        public IProgrammingManager GetProgrammingManager(byte? controllerAddress, IControllerDescription controllerDescription, IContext context)
        {
            return _connection.GetProgrammingManager(controllerAddress, controllerDescription, context);
        }

        public void WriteObject(CommunicationObject communicationObject, byte[] data, byte? controllerAddress, IContext context, ushort? password = null)
        {
            _connection.WriteObject(communicationObject, controllerAddress, data, context, password);
        }

        public void ToggleAutoDetection(bool enable)
        {
            _connection.ToggleAutoDetection(enable);
        }

        internal void ToggleProgrammingMode(bool enable)
        {
            _connection.ToggleProgrammingMode(enable);
        }

        public bool IsArchive => _connection.IsArchive;

        /// <summary>
        /// Null unless the wrapped connection is a ConnectionArchive.
        /// </summary>
        public ProgramIdentification ArchiveCreator => (_connection as ConnectionArchive)?.ProgramIdentification;

        public bool IsAccessCodeRequired { get; }

        /// <summary>
        /// Example: if detection is configured and IsBaudRateDetected is false, this is true; once
        /// a caller sets IsBaudRateDetected to true, it becomes false. Without configured detection
        /// it is always false.
        /// </summary>
        public bool IsBaudRateDetectionRequired => _isBaudRateDetectionRequired && !IsBaudRateDetected;
        /// <summary>
        /// Nothing in this class sets it, so callers must mark detection as done.
        /// </summary>
        public bool IsBaudRateDetected { get; set; }

        /// <summary>
        /// Subscriptions go straight to the wrapped connection, so the proxy keeps no handler list,
        /// and unsubscribing through the proxy detaches the handler from the connection.
        /// </summary>
        public event EventHandler<AccessCodesRequiredEventArgs> AccessCodesRequired
        {
            add => _connection.AccessCodesRequired += value;
            remove => _connection.AccessCodesRequired -= value;
        }

        public event EventHandler ReenterPasswordRequired
        {
            add => _connection.ReenterPasswordRequired += value;
            remove => _connection.ReenterPasswordRequired -= value;
        }
    }
}
