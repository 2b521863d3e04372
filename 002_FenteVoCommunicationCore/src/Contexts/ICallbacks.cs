using System;

using FenteVo.Controller.Common;
namespace FenteVo.Communication.Core.Contexts
{
    /// <summary>
    /// Notifications from a connection to its client. Most carry the connection's Guid.
    /// </summary>
    public interface ICallbacks
    {
        #region Properties
        bool IsProgressChangedEnabled { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The count and actual values give total and current progress, both unsigned.
        /// </summary>
        void OnProgressChanged(Guid connectionId, uint count, uint actual, bool isHistoryLoading = false);

        /// <summary>
        /// Sets new maximal progress value.
        /// </summary>
        void SetProgressCount(uint count, bool isHistoryLoading = false);

        /// <summary>
        /// Reports that history loading has finished, passing an exception.
        /// </summary>
        void OnHistoryLoadingCompleted(Guid connectionId, Exception exception);

        /// <summary>
        /// Put this connection state call to queue of callbacks.
        /// </summary>
        void OnConnectionStateChanged(Guid connectionId, ConnectionState state, string methodName = null, CommunicationObject communicationObject = null, ConnectionException exception = null);

        /// <summary>
        /// Put this connection state call to queue of callbacks.
        /// </summary>
        void OnInitializationFailed(Guid connectionId, ConnectionException connectionException);

        /// <summary>
        /// Put this request for closing connection to queue of callbacks.
        /// </summary>
        string OnCanStopConnection(Guid connectionId);

        /// <summary>
        /// Notifies the client, that values or parameters of controller have been changed.
        /// </summary>
        /// <param name="connectionId">Identification of connection.</param>
        /// <param name="communicationObjects">List of changed objects.</param>
        void OnValuesOrParametersChanged(Guid connectionId, CommunicationObject[] communicationObjects);
        
        /// <summary>
        /// Notifies the client, that values or parameters of controller have been changed.
        /// </summary>
        /// <param name="connectionId">Identification of connection.</param>
        /// <param name="communicationObjects">List of changed objects.</param>
        void OnValuesOrParametersOrTheirDependenciesChanged(Guid connectionId, CommunicationObject[] communicationObjects);

        /// <summary>
        /// <see cref="CallbackType"/>
        /// </summary>
        void OnCallback(Guid connectionId, CallbackType callbackType, Guid clientId = new Guid());
        /// <summary>
        /// Returns a yes or no for the callback type. When no default is given, true is used.
        /// </summary>
        bool OnYesNoCallback(Guid connectionId, CallbackType callbackType, bool defaultResult = true);

        #endregion
    }
}
