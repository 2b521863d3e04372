/*
 * Keeps a process-wide registry of subscribed clients and pushes change notifications to them over
 * their WCF duplex callbacks. A client first calls SubscribeClient, which stores its callback
 * proxy under its id. RegisterClientChannel can then attach a context channel to that entry. The
 * static Send methods report a successful change to every subscriber except the one whose channel
 * matches the author. All access to the shared dictionary goes through ThisLock, and any
 * subscriber whose callback throws is dropped from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorage.Logging;

namespace FenteVo.PersistentStorage.Server.ServerWcfLib
{
    /// <summary>
    /// Multiple concurrency lets several calls run at once on one instance, which is why every
    /// dictionary access is wrapped in the static lock.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class WcfServiceCallback : IWcfServiceCallback
    {

        /// <summary>
        /// Static, so it is shared by every service instance and lives for the whole process; it
        /// maps a client id to its callback proxy and, once registered, its context channel.
        /// </summary>
        private static readonly Dictionary<Guid, WcfChannels> CallbackChannels = new Dictionary<Guid, WcfChannels>();
        private static readonly object ThisLock = new object();

        /// <summary>
        /// A repeated subscription with the same id is ignored, so the first callback proxy
        /// captured for that id stays in use until it fails and is removed.
        /// </summary>
        public void SubscribeClient(Guid id)
        {
            lock (ThisLock)
            {
                if (CallbackChannels.ContainsKey(id) == false)
                {
                    CallbackChannels.Add(id, new WcfChannels(OperationContext.Current.GetCallbackChannel<IPsWcfCallback>()));
                }
            }
        }

        /// <summary>
        /// Succeeds only for an id already subscribed whose entry has a callback but no channel
        /// yet, so SubscribeClient must come first and a channel can be attached only once;
        /// otherwise false.
        /// </summary>
        internal static bool RegisterClientChannel(Guid id, IContextChannel channel)
        {
            lock (ThisLock)
            {
                if (CallbackChannels.ContainsKey(id))
                {
                    if (CallbackChannels[id].Callback != null && CallbackChannels[id].Channel == null)
                    {
                        CallbackChannels[id].Channel = channel;

                        return true;
                    }
                }

                return false;
            }
        }

        internal static void SendCallback(WcfConst.CallbackTypes callbackType, IContextChannel author, bool result,
            CoreObjectType type, Guid itemId, SerializableDictionary<CoreObjectType, List<Guid>> links = null)
        {
            SendCallbackHelper(callbackType, author, result, (callback) => callback.OnGeneralCallback(callbackType, type, itemId, links));
        }

        internal static void SendBulkCallback(WcfConst.CallbackTypes callbackType, IContextChannel author, bool result,
            SerializableDictionary<CoreObjectType, List<Guid>> items)
        {
            SendCallbackHelper(callbackType, author, result, (callback) => callback.OnGeneralBulkCallback(callbackType, items));
        }

        /// <summary>
        /// Shared body for the general and bulk notifications; the delegate carries the actual
        /// callback so the loop, author skip and failure cleanup live in one place.
        /// </summary>
        private static void SendCallbackHelper(WcfConst.CallbackTypes callbackType, IContextChannel author, bool result, Action<IPsWcfCallback> sendCallbackFunc)
        {
            // A failed operation is never broadcast.
            if (result == false) return;

            // Callbacks run while the lock is held, so subscriptions, registrations and other
            // broadcasts wait until every client in this pass has been called.
            lock (ThisLock)
            {
                if (CallbackChannels != null && CallbackChannels.Count > 0)
                {
                    for (int n = 0; n < CallbackChannels.Count; n++)
                    {
                        var p = CallbackChannels.ElementAt(n);

                        try
                        {
                            // Reference comparison, so an entry whose channel was never registered
                            // is still notified unless author is also null, in which case it is
                            // skipped.
                            if (p.Value.Channel != author)
                            {
                                sendCallbackFunc(p.Value.Callback);
                            }
                        }
                        catch
                        {
                            // Any exception from a callback drops that subscriber; it must
                            // subscribe again to receive further notifications.
                            CallbackChannels.Remove(p.Key);
                            // Steps back because the count has just shrunk. Example with three
                            // clients where index 1 throws: n goes back to 0, the loop advances to
                            // 1, Count is now 2, so index 1 is read once more and the loop ends
                            // after it.
                            n--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same author skip and failure cleanup as SendCallbackHelper, but sends the move of an
        /// item's link from one owner to another.
        /// </summary>
        internal static void SendCallbackMoveLink(IContextChannel author, bool result, CoreObjectType itemType, Guid itemId, CoreObjectType fromType, Guid fromItemId,CoreObjectType toType, Guid toItemId)
        {
            if (result == false) return;

            lock (ThisLock)
            {
                if (CallbackChannels.Count > 0)
                {
                    for (int n = 0; n < CallbackChannels.Count; n++)
                    {
                        var p = CallbackChannels.ElementAt(n);

                        try
                        {
                            if (p.Value.Channel != author)
                            {
                                p.Value.Callback.OnLinkMoved(itemType, itemId, fromType, fromItemId, toType, toItemId);
                            }
                        }
                        catch
                        {
                            CallbackChannels.Remove(p.Key);
                            n--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same broadcast pattern, carrying a setting key and the product guid it belongs to.
        /// </summary>
        internal static void SendCallbackSettings(IContextChannel author, bool result, string itemId, Guid productGuid)
        {
            if (result == false) return;

            lock (ThisLock)
            {
                if (CallbackChannels.Count > 0)
                {
                    for (int n = 0; n < CallbackChannels.Count; n++)
                    {
                        var p = CallbackChannels.ElementAt(n);

                        try
                        {
                            if (p.Value.Channel != author)
                            {
                                p.Value.Callback.OnAddSetting(itemId, productGuid);
                            }
                        }
                        catch
                        {
                            CallbackChannels.Remove(p.Key);
                            n--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Omitted parameters default to the zero value of CoreObjectType and Guid.Empty, so
        /// callers pass only the ids their note type uses.
        /// </summary>
        internal static void SendNoteCallback(WcfConst.CallbackNoteTypes callbackType, IContextChannel author, bool result,
            CoreObjectType type = new CoreObjectType(), Guid itemId = new Guid(), Guid noteId = new Guid(), Guid dataId = new Guid())
        {
            if (result == false) return;

            lock (ThisLock)
            {
                if (CallbackChannels != null && CallbackChannels.Count > 0)
                {
                    for (int n = 0; n < CallbackChannels.Count; n++)
                    {
                        var p = CallbackChannels.ElementAt(n);

                        try
                        {
                            if (p.Value.Channel != author)
                            {
                                switch (callbackType)
                                {
                                    // Item-level changes send the owning item's type and id.
                                    case WcfConst.CallbackNoteTypes.NoteAdd:
                                    case WcfConst.CallbackNoteTypes.NotesAllDel:
                                        p.Value.Callback.OnGeneralNoteItemCallback(callbackType, type, itemId);
                                        break;
                                    // Single note and note data changes send the note id and data
                                    // id instead; a type outside these cases sends nothing.
                                    case WcfConst.CallbackNoteTypes.NoteDel:
                                    case WcfConst.CallbackNoteTypes.NoteUpdate:
                                    case WcfConst.CallbackNoteTypes.NoteDataAdd:
                                    case WcfConst.CallbackNoteTypes.NoteDataDel:
                                    case WcfConst.CallbackNoteTypes.NoteDataUpdate:
                                        p.Value.Callback.OnGeneralNoteCallback(callbackType, noteId, dataId);
                                        break;
                                }
                            }
                        }
                        catch
                        {
                            CallbackChannels.Remove(p.Key);
                            n--;
                        }
                    }
                }
            }
        }
    }
}
