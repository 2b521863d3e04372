/*
 * Forwards each ICallbacks member to a wrapped instance, or does nothing when none was given. With
 * a null target, getters and questions fall back to false, null or the caller's default, so a
 * proxy over null acts as a silent sink. OnProgressChanged and OnConnectionStateChanged are
 * virtual, so subclasses can change progress and connection-state reporting while the other
 * members keep forwarding.
 */
using System;
using FenteVo.Controller.Common;

namespace FenteVo.Communication.Core.Contexts
{
    /// <summary>
    /// Hands every callback on to the given callbacks (none when null); subclasses change the ones they override.
    /// </summary>
    public class ProxyCallbacks : ICallbacks
    {
        /// <summary>
        /// May be null; every member checks it with a null-conditional access before use.
        /// </summary>
        private readonly ICallbacks _callbacks;

        public ProxyCallbacks(ICallbacks callbacks)
        {
            _callbacks = callbacks;
        }

        public bool IsProgressChangedEnabled
        {
            // Reads false without a target, so progress reporting counts as off.
            get => _callbacks?.IsProgressChangedEnabled ?? false;
            // Setting without a target is ignored, and a later read still returns false.
            set { if (_callbacks != null) _callbacks.IsProgressChangedEnabled = value; }
        }

        public virtual void OnProgressChanged(Guid connectionId, uint count, uint actual, bool isHistoryLoading = false)
            => _callbacks?.OnProgressChanged(connectionId, count, actual, isHistoryLoading);

        public void SetProgressCount(uint count, bool isHistoryLoading = false) => _callbacks?.SetProgressCount(count, isHistoryLoading);

        public void OnHistoryLoadingCompleted(Guid connectionId, Exception exception) => _callbacks?.OnHistoryLoadingCompleted(connectionId, exception);

        public virtual void OnConnectionStateChanged(Guid connectionId, ConnectionState state, string methodName = null, CommunicationObject communicationObject = null, ConnectionException exception = null)
            => _callbacks?.OnConnectionStateChanged(connectionId, state, methodName, communicationObject, exception);

        public void OnInitializationFailed(Guid connectionId, ConnectionException connectionException) => _callbacks?.OnInitializationFailed(connectionId, connectionException);

        /// <summary>
        /// Returns null without a target.
        /// </summary>
        public string OnCanStopConnection(Guid connectionId) => _callbacks?.OnCanStopConnection(connectionId);

        public void OnValuesOrParametersChanged(Guid connectionId, CommunicationObject[] communicationObjects)
            => _callbacks?.OnValuesOrParametersChanged(connectionId, communicationObjects);

        public void OnValuesOrParametersOrTheirDependenciesChanged(Guid connectionId, CommunicationObject[] communicationObjects)
            => _callbacks?.OnValuesOrParametersOrTheirDependenciesChanged(connectionId, communicationObjects);

        public void OnCallback(Guid connectionId, CallbackType callbackType, Guid clientId = new Guid()) => _callbacks?.OnCallback(connectionId, callbackType, clientId);

        /// <summary>
        /// Without a target, the caller's defaultResult is the answer, so a question asked with the
        /// default true is answered yes.
        /// </summary>
        public bool OnYesNoCallback(Guid connectionId, CallbackType callbackType, bool defaultResult = true)
            => _callbacks?.OnYesNoCallback(connectionId, callbackType, defaultResult) ?? defaultResult;
    }
}
