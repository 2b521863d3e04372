/*
 * Talks to the PS server over net.tcp WCF without security and turns the caller's DTOs, settings
 * and notes into bytes and back. Item calls use the serializer of their type from a table that is
 * filled once in the constructor, while settings and notes share one formatter. Every server call
 * goes through Call, which reconnects when the channel is missing or no longer usable and, on a
 * lost server, drops the channels and returns the type's default. Connect opens the channels,
 * subscribes the event client if one was given, and accepts a server only when its major.minor is
 * not older than this assembly's.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using FenteVo.PersistentStorage.PSClient.Exceptions.IndividualTypes;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.PsParametrization;

namespace FenteVo.PersistentStorage.PSClient
{
    /// <summary>
    /// Client of the PS server's WCF service (IWcfService) at the address the parametrization gives.
    /// Items travel as bytes, serialized by the SelectFactory of their type. With an event client,
    /// the server's callbacks (changes made by other clients) reach its events.
    /// A call that finds no server returns false (or null) and raises ServerNotRespondes.
    /// </summary>
    public class PsClient : IDisposable
    {
        /// <summary>
        /// Holds one SelectFactory per CoreObjectType, filled by InitFactories. GetFactory throws
        /// EnumException for a type that has none, before any server call.
        /// </summary>
        private readonly Dictionary<CoreObjectType, ISelectFactory> _factories = new Dictionary<CoreObjectType, ISelectFactory>();
        /// <summary>
        /// Settings and notes are serialized with this formatter, while items use their type's
        /// MaxVersionSerializator.
        /// </summary>
        private readonly BinaryFormatter _serializator = new BinaryFormatter();
        private readonly WcfEventClient _eventClient;
        /// <summary>
        /// This id is random for each instance and goes to both subscriptions, so each PsClient
        /// registers under its own id.
        /// </summary>
        private readonly Guid _clientId = Guid.NewGuid();
        private ChannelFactory<IWcfService> _channelFactory;
        private DuplexChannelFactory<IWcfServiceCallback> _callbackFactory;
        private IWcfService _service;
        /// <summary>
        /// Dispose sets this once and nothing clears it. Call checks it before anything else.
        /// </summary>
        private bool _disposed;

        public event WcfEvents.ServerNotResponding ServerNotRespondes;

        public PsClient() : this(null)
        {
        }

        public PsClient(WcfEventClient eventClient) : this(eventClient, CustomizationMode.FenteVo)
        {
        }

        /// <exception cref="ServerIsOlderThanClientException">The server answers with an older version.</exception>
        public PsClient(WcfEventClient eventClient, CustomizationMode mode)
        {
            // The event client has to be stored before Connect, because Connect reads it to decide
            // whether to subscribe.
            _eventClient = eventClient;
            PsParametrization = PsParametrizationFactory.GetInstance().Create(mode);
            // The factories are filled before Connect, so they are there even when the connection
            // below fails.
            InitFactories();
            try
            {
                Connect();
            }
            catch (Exception ex) when (IsServerLost(ex))
            {
                Abort();
            }
        }

        public IPsParametrization PsParametrization { get; }

        public bool ServerActive { get; private set; }

        #region Connection

        private void InitFactories()
        {
            // Dictionary.Add throws on a repeated key, so each CoreObjectType can be registered
            // only once. A type missing from this list cannot be added, read or serialized.
            AddFactory<GroupDto>(CoreObjectType.Group);
            AddFactory<ControllerDto>(CoreObjectType.Controller);
            AddFactory<ArchiveDto>(CoreObjectType.Archive);
            AddFactory<StyleDto>(CoreObjectType.Style);
            AddFactory<AstArchiveDto>(CoreObjectType.AstArchive);
            AddFactory<TemplateDto>(CoreObjectType.Template);
            AddFactory<HmiProjectDto>(CoreObjectType.HmiProject);
            AddFactory<ManualDto>(CoreObjectType.Manual);
            AddFactory<FirmwareDto>(CoreObjectType.Firmware);
            AddFactory<GraphicFontDto>(CoreObjectType.GraphicFont);
            AddFactory<ControlWindowDto>(CoreObjectType.ControlWindow);
            AddFactory<DictionaryDto>(CoreObjectType.Dictionary);
            AddFactory<EcuFileDto>(CoreObjectType.EcuFile);
            AddFactory<ImageDto>(CoreObjectType.Image);
            AddFactory<GeneralFileDto>(CoreObjectType.GeneralFile);
            AddFactory<CloneDto>(CoreObjectType.Clone);
            AddFactory<CurvesDto>(CoreObjectType.Curve);
            AddFactory<ConnectionDto>(CoreObjectType.Connection);
            AddFactory<ConfFileDto>(CoreObjectType.ConfFile);
            AddFactory<HelpDto>(CoreObjectType.Help);
            AddFactory<QuickConnectionDto>(CoreObjectType.QuickConnection);
            AddFactory<PasswordDto>(CoreObjectType.Password);
            AddFactory<TranslationUiDto>(CoreObjectType.TranslationUi);
            AddFactory<FontDto>(CoreObjectType.Font);
            AddFactory<EcuListDto>(CoreObjectType.EcuList);
            AddFactory<FwModuleDto>(CoreObjectType.FwModule);
            AddFactory<FwExtrasDto>(CoreObjectType.FwExtras);
            AddFactory<BufferedArchiveDto>(CoreObjectType.BufferedArchive);
        }

        private void AddFactory<T>(CoreObjectType type) where T : ItemDto
        {
            _factories.Add(type, new SelectFactory<T>());
        }

        private ISelectFactory GetFactory(CoreObjectType type)
        {
            ISelectFactory factory;
            if (!_factories.TryGetValue(type, out factory)) throw new EnumException(type);
            return factory;
        }

        /// <summary>
        /// Opens the service channel and, with an event client, subscribes it to the callbacks on
        /// the callback endpoint; then checks the server's version.
        /// </summary>
        private void Connect()
        {
            // Earlier channels are dropped first, so a reconnect from Call starts from nothing and
            // ServerActive stays false until the version check passes.
            Abort();
            // The service binding takes its message size and reader quotas from the
            // parametrization, while the callback binding uses the defaults.
            var binding = new NetTcpBinding(SecurityMode.None)
            {
                MaxReceivedMessageSize = PsParametrization.ClientMaxReceivedMessageSize,
                ReaderQuotas = { MaxArrayLength = PsParametrization.ClientMaxArrayLength, MaxBytesPerRead = PsParametrization.ClientMaxBytesPerRead }
            };
            _channelFactory = new ChannelFactory<IWcfService>(binding, PsParametrization.WcfPipeAddress);
            _service = _channelFactory.CreateChannel();
            if (_eventClient != null)
            {
                _callbackFactory = new DuplexChannelFactory<IWcfServiceCallback>(new InstanceContext(_eventClient),
                    new NetTcpBinding(SecurityMode.None), PsParametrization.WcfPipeCallbackAddress);
                // The same _clientId is subscribed on the callback channel first and then on the
                // service.
                _callbackFactory.CreateChannel().SubscribeClient(_clientId);
                _service.SubscribeClient(_clientId);
            }

            // If the version check throws, ServerActive stays false even though the service
            // channel was created.
            CheckVersion(_service.GetPsVersion());
            ServerActive = true;
        }

        private static void CheckVersion(Version server)
        {
            var client = typeof(PsClient).Assembly.GetName().Version;
            // Only major and minor count. Server 3.1.7 against client 3.2.0 throws, while server
            // 3.2.0 against client 3.2.5, or server 4.0 against client 3.9, passes.
            if (new Version(server.Major, server.Minor) < new Version(client.Major, client.Minor))
            {
                throw new ServerIsOlderThanClientException(server, client);
            }
        }

        private static bool IsServerLost(Exception ex)
        {
            // FaultException derives from CommunicationException but carries an error the server
            // itself returned, so it does not count as a lost server and reaches the caller.
            return (ex is CommunicationException && !(ex is FaultException)) || ex is TimeoutException || ex is SocketException;
        }

        private void Abort()
        {
            // Abort, unlike Close, does not wait on the server. Clearing the fields makes the next
            // Call connect anew.
            ServerActive = false;
            if (_channelFactory != null) _channelFactory.Abort();
            if (_callbackFactory != null) _callbackFactory.Abort();
            _channelFactory = null;
            _callbackFactory = null;
            _service = null;
        }

        private T Call<T>(Func<IWcfService, T> call)
        {
            // A disposed client throws before any connection attempt.
            if (_disposed) throw new PSClientDisposedException();
            try
            {
                // The && binds tighter than the ||, so the client reconnects when there is no
                // channel or when its state is neither Opened nor Created, for example Faulted
                // after an earlier error.
                if (_service == null || ((ICommunicationObject)_service).State != CommunicationState.Opened && ((ICommunicationObject)_service).State != CommunicationState.Created)
                {
                    Connect();
                }

                return call(_service);
            }
            catch (Exception ex) when (IsServerLost(ex))
            {
                // A lost server is reported only through the event and the return value:
                // default(T) is false for the bool calls and null for data, and the next call
                // reconnects.
                Abort();
                ServerNotRespondes?.Invoke();
                return default(T);
            }
        }

        public void Dispose()
        {
            if (_disposed) return;
            // The flag is set first, so calls made during or after disposal throw.
            _disposed = true;
            try
            {
                // Close, unlike Abort, ends the channels in order. When the server is already
                // gone, that failure is ignored and Abort below clears the fields.
                if (_callbackFactory != null) _callbackFactory.Close();
                if (_channelFactory != null) _channelFactory.Close();
            }
            catch (Exception ex) when (IsServerLost(ex))
            {
            }

            Abort();
        }

        #endregion

        #region Serialization

        private byte[] Serialize(object item, BinaryFormatter formatter)
        {
            using (var ms = new MemoryStream())
            {
                formatter.Serialize(ms, item);
                return ms.ToArray();
            }
        }

        private byte[] SerializeItem(CoreObjectType type, object item)
        {
            // Items are always written with the newest DTO version the client knows for their
            // type.
            return Serialize(item, GetFactory(type).MaxVersionSerializator);
        }

        private static T Deserialize<T>(byte[] data, BinaryFormatter formatter) where T : class
        {
            // Null or empty data, which is what Call returns for a lost server, gives null without
            // touching the formatter. The as T gives null instead of throwing when the object is
            // of another type.
            if (data == null || data.Length == 0) return null;
            using (var ms = new MemoryStream(data))
            {
                return formatter.Deserialize(ms) as T;
            }
        }

        #endregion

        #region Items

        public Version GetPsVersion()
        {
            return Call(s => s.GetPsVersion());
        }

        public bool Add(CoreObjectType type, object item, SerializableDictionary<CoreObjectType, List<Guid>> parents = null, byte[] fieldData = null)
        {
            // Serialization happens before Call, so an unknown type or a serialization error
            // throws to the caller even when the client is disposed or offline.
            var data = SerializeItem(type, item);
            return Call(s => s.Add(type, data, parents, fieldData));
        }

        public bool Update(CoreObjectType type, object item, byte[] fieldData = null, bool ignoreLinks = false)
        {
            var data = SerializeItem(type, item);
            return Call(s => s.Update(type, data, fieldData, ignoreLinks));
        }

        public bool Del(CoreObjectType type, Guid itemId)
        {
            return Call(s => s.Del(type, itemId));
        }

        public bool Exists(CoreObjectType type, Guid itemId, out bool exists)
        {
            // A lambda cannot capture an out parameter, so the value goes through a local. On a
            // lost server, both the result and exists are false.
            bool found = false;
            var result = Call(s => s.Exists(type, itemId, out found));
            exists = found;
            return result;
        }

        /// <summary>
        /// All items of a type (or the one with the given id), in the client's DTO version.
        /// </summary>
        public List<object> SelectAll(CoreObjectType type, Guid id = default(Guid))
        {
            var factory = GetFactory(type);
            // The client's ActualVersion is sent so the server answers in the version this client
            // reads. A lost server gives null here.
            return Deserialize<List<object>>(Call(s => s.SelectAll(type, id, factory.ActualVersion)), factory.MaxVersionSerializator);
        }

        /// <summary>
        /// The items of a type that the predicate (a Func of the DTO type or of ItemDto) accepts.
        /// </summary>
        public List<object> Select(CoreObjectType type, object predicate)
        {
            // All items of the type are fetched and the predicate is applied on the client.
            return GetFactory(type).ApplyPredicate(SelectAll(type), predicate);
        }

        public object GetSingle(CoreObjectType type, Guid id)
        {
            var factory = GetFactory(type);
            return Deserialize<object>(Call(s => s.GetSingle(type, id, factory.ActualVersion)), factory.MaxVersionSerializator);
        }

        public bool GetFieldDataByGuid(CoreObjectType type, out byte[] fieldData, Guid itemId)
        {
            byte[] data = null;
            var result = Call(s => s.GetFieldDataByGuid(type, out data, itemId));
            fieldData = data;
            return result;
        }

        public bool GetFieldDataAsFile(CoreObjectType type, Guid itemId, out string filePath)
        {
            string path = null;
            var result = Call(s => s.GetFieldDataAsFile(type, itemId, out path));
            filePath = path;
            return result;
        }

        public bool SaveFieldDataAsFile(CoreObjectType type, object item, Dictionary<CoreObjectType, List<Guid>> parents = null, string filePath = null, bool ignoreLinks = false)
        {
            var data = SerializeItem(type, item);
            return Call(s => s.SaveFieldDataAsFile(type, data, parents, filePath, ignoreLinks));
        }

        public bool AddParents(CoreObjectType type, Guid itemId, SerializableDictionary<CoreObjectType, List<Guid>> parents)
        {
            return Call(s => s.AddParents(type, itemId, parents));
        }

        public bool AddChilds(CoreObjectType type, Guid itemId, SerializableDictionary<CoreObjectType, List<Guid>> childs)
        {
            return Call(s => s.AddChilds(type, itemId, childs));
        }

        public bool DelChilds(CoreObjectType type, Guid itemId, SerializableDictionary<CoreObjectType, List<Guid>> childs)
        {
            return Call(s => s.DelChilds(type, itemId, childs));
        }

        #endregion

        #region Settings

        /// <summary>
        /// Strings, byte arrays and ISerializable objects are kept by the server as such (objects only of
        /// the types it reads: its DTOs and plain system values and collections; others are refused);
        /// any other value is kept as the client's serialized object (read back by GetObjectSettings).
        /// </summary>
        public bool SaveSettings(object item, string itemId, Guid productGuid = default(Guid))
        {
            // The value is always serialized with the shared formatter, and only the flag tells
            // the server how to keep it. A string or a byte array gives false.
            var data = Serialize(item, _serializator);
            var isClientObject = !(item is string || item is byte[] || item is ISerializable);
            return Call(s => s.SaveSettings(data, itemId, isClientObject, productGuid));
        }

        public bool GetObjectSettings(out object item, string itemId, Guid productGuid = default(Guid))
        {
            item = null;
            byte[] data;
            // The bytes are read as a byte-array setting and deserialized with the same formatter
            // that SaveSettings used.
            if (!GetByteArraySettings(out data, itemId, productGuid)) return false;
            try
            {
                item = Deserialize<object>(data, _serializator);
                return true;
            }
            catch (SerializationException)
            {
                // Bytes that do not deserialize give false with item left null. Other exceptions
                // pass to the caller.
                return false;
            }
        }

        public bool GetStringSettings(out string item, string itemId, Guid productGuid = default(Guid))
        {
            string value = null;
            var result = Call(s => s.GetStringSettings(out value, itemId, productGuid));
            item = value;
            return result;
        }

        public bool GetByteArraySettings(out byte[] item, string itemId, Guid productGuid = default(Guid))
        {
            byte[] value = null;
            var result = Call(s => s.GetByteArraySettings(out value, itemId, productGuid));
            item = value;
            return result;
        }

        public bool ExistsSettings(out bool exists, string itemId, Guid productGuid = default(Guid))
        {
            bool value = false;
            var result = Call(s => s.ExistsSettings(out value, itemId, productGuid));
            exists = value;
            return result;
        }

        public bool GetSettingsItemIds(out List<string> itemIdList, Guid productGuid = default(Guid))
        {
            List<string> value = null;
            var result = Call(s => s.GetSettingsItemIds(out value, productGuid));
            itemIdList = value;
            return result;
        }

        #endregion

        #region Notes

        public bool GetNotes(out List<Note> notes, CoreObjectType type, Guid notedItemId)
        {
            byte[] data = null;
            var result = Call(s => s.GetNotes(out data, type, notedItemId));
            // Notes are deserialized only when the call succeeded, otherwise notes is null.
            notes = result ? Deserialize<List<Note>>(data, _serializator) : null;
            return result;
        }

        public bool AddNote(Note note, CoreObjectType type, Guid notedItemId)
        {
            // Notes and their AdditionalData travel serialized by the shared formatter, while the
            // raw data is sent as given.
            var data = Serialize(note, _serializator);
            return Call(s => s.AddNote(data, type, notedItemId));
        }

        public bool AddDataToNote(Guid noteId, AdditionalData additionalData, byte[] data)
        {
            var serialized = Serialize(additionalData, _serializator);
            return Call(s => s.AddDataToNote(noteId, serialized, data));
        }

        public bool GetNotesRawData(Guid dataId, out byte[] data)
        {
            byte[] value = null;
            var result = Call(s => s.GetNotesRawData(dataId, out value));
            data = value;
            return result;
        }

        #endregion
    }
}
