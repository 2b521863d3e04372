/*
 * Works as a single ICallbacks that fans each notification out to the Callbacks of every client's
 * Context; ClientsContext uses one of these lists as its own Callbacks. Most notifications reach
 * all clients. The context-taking variants skip clients whose Callbacks equal those of the given
 * context, so the calling client is not notified of its own action. OnCanStopConnection with a
 * context asks the other clients concurrently and joins their objections. The context-free
 * OnCanStopConnection and OnYesNoCallback throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Controller.Common;

namespace FenteVo.Communication.ConnectionManager
{
    public class ClientList : List<Client>, ICallbacks
    {
        public bool IsProgressChangedEnabled
        {
            // True when at least one client has progress enabled, so an empty list reads false;
            // the setter writes the same value to every client.
            get { return this.Any(c => c.Context.Callbacks.IsProgressChangedEnabled); }
            set { ForEach(c => c.Context.Callbacks.IsProgressChangedEnabled = value); }
        }

        public void OnProgressChanged(Guid connectionId, uint count, uint actual, bool isHistoryLoading = false)
        {
            ForEachCallbacks(c => c.OnProgressChanged(connectionId, count, actual, isHistoryLoading));
        }

        public void SetProgressCount(uint count, bool isHistoryLoading = false)
        {
            ForEachCallbacks(c => c.SetProgressCount(count, isHistoryLoading));
        }

        public void OnConnectionStateChanged(Guid connectionId, ConnectionState state, string methodName = null, CommunicationObject communicationObject = null, ConnectionException exception = null)
        {
            ForEachCallbacks(c => c.OnConnectionStateChanged(connectionId, state, methodName, communicationObject, exception));
        }

        public void OnInitializationFailed(Guid connectionId, ConnectionException connectionException)
        {
            ForEachCallbacks(c => c.OnInitializationFailed(connectionId, connectionException));
        }

        public string OnCanStopConnection(Guid connectionId)
        {
            throw new NotSupportedException();
        }

        public void OnValuesOrParametersChanged(Guid connectionId, CommunicationObject[] communicationObjects)
        {
            ForEachCallbacks(c => c.OnValuesOrParametersChanged(connectionId, communicationObjects));
        }

        public void OnValuesOrParametersOrTheirDependenciesChanged(Guid connectionId, CommunicationObject[] communicationObjects)
        {
            ForEachCallbacks(c => c.OnValuesOrParametersOrTheirDependenciesChanged(connectionId, communicationObjects));
        }

        public string OnCanStopConnection(Guid connectionId, IContext context)
        {
            var timeout = TimeSpan.FromMinutes(1);

            // The query is lazy, so BeginInvoke runs for each other client only when ToArray
            // enumerates it below, and all the calls are started before any wait.
            var result =
                from c in this
                where !Equals(c.Context.Callbacks, context.Callbacks)
                let action = new Func<Guid, string>(c.Context.Callbacks
                    .OnCanStopConnection)
                let asyncResult = action.BeginInvoke(connectionId, null, null)
                select new { Client = c, Callback = action, Result = asyncResult };
            var array = result.ToArray();
            // With no other clients there is nobody to object, so null means the connection may be
            // stopped.
            if (!array.Any()) return null;

            var waitHandles = array.Select(r => r.Result.AsyncWaitHandle).ToArray();
            // WaitAll gives up after at most one minute and its result is ignored; callbacks still
            // running are then dropped by the IsCompleted filter instead of being waited for.
            WaitHandle.WaitAll(waitHandles, timeout);
            var errors =
                from r in array
                where r.Result.IsCompleted
                let error = r.Callback.EndInvoke(r.Result)
                where !string.IsNullOrWhiteSpace(error)
                select r.Client.ApplicationName + ": " + error;
            var errorsArray = errors.ToArray();
            if (!errorsArray.Any()) return null;
            return string.Join(", ", errorsArray);
        }

        public void OnCallback(Guid connectionId, CallbackType callbackType, Guid clientId = default(Guid))
        {
            ForEachCallbacks(c => c.OnCallback(connectionId, callbackType, clientId));
        }

        public void OnCallback(Guid connectionId, CallbackType callbackType, IContext context)
        {
            // The client id passed on is always the default Guid, because the sender is identified
            // by context instead.
            ForEachCallbacks(c => c.OnCallback(connectionId, callbackType, default (Guid)), context);
        }

        public bool OnYesNoCallback(Guid connectionId, CallbackType callbackType, bool defaultResult = true)
        {
            throw new NotSupportedException();
        }

        private void ForEachCallbacks(Action<ICallbacks> action)
        {
            // ToList takes a snapshot, so a callback that adds or removes a client does not break
            // this loop.
            foreach (var client in this.ToList())
            {
                action(client.Context.Callbacks);
            }
        }

        private void ForEachCallbacks(Action<ICallbacks> action, IContext context)
        {
            // Callbacks are compared with Equals rather than by client, so any client that shares
            // the sender's Callbacks object is skipped as well.
            foreach (var client in this.Where(c => !Equals(c.Context.Callbacks, context.Callbacks)))
            {
                action(client.Context.Callbacks);
            }
        }

        public void OnHistoryLoadingCompleted(Guid connectionId, Exception exception)
        {
            ForEachCallbacks(c => c.OnHistoryLoadingCompleted(connectionId, exception));
        }
    }
}
