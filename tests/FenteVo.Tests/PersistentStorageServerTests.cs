/*
 * Runs an integration test suite against the persistent storage (PS) WCF service, both in this
 * process and as a separate mono-service process. PsTestServer starts one in-process server lazily
 * the first time any test touches it. It gives that server a unique temp folder for logs and data,
 * and provides the BinaryFormatter used to turn DTOs into the byte arrays the service contract
 * carries. Each test instance opens its own channel through Connect and aborts it on disposal. The
 * mono-service tests start, ping and kill a fresh process per WithService call, so state seen
 * across two calls lives in that program's data.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using System.Threading;
using FenteVo.Cooperation;
using FenteVo.Cooperation.Logging;
using FenteVo.PersistentStorage.Server.PasswordManager;
using FenteVo.PersistentStorage.Service;
using FenteVo.PersistentStorage.Server.ServerWcfLib;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.PsParametrization;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Xunit;

namespace FenteVo.Tests
{
    /// <summary>
    /// The PS server of the tests: started once in this process on a free loopback port, over a
    /// data folder of its own.
    /// </summary>
    internal static class PsTestServer
    {
        /// <summary>
        /// Lazy&lt;T&gt; built from a delegate uses ExecutionAndPublication, so Start runs only
        /// once even when tests run in parallel. If Start throws (a failed Assert), the exception
        /// is cached and every later access rethrows it.
        /// </summary>
        private static readonly Lazy<string> Started = new Lazy<string>(Start);

        /// <summary>
        /// Holds the temp folder that Start created, not a network address; tests combine it with
        /// file names. Reading it is what triggers the one-time start.
        /// </summary>
        public static string Address => Started.Value;

        /// <summary>
        /// The streaming context carries a ContextInfo flagged for WCF serialization with DTO
        /// version 1.0, so DTOs serialize here as they would for the service.
        /// </summary>
        public static readonly BinaryFormatter Formatter = new BinaryFormatter(null,
            new StreamingContext(StreamingContextStates.All, new ContextInfo { WcfSerialization = true, DtoVersion = new Version(1, 0) }));

        /// <summary>
        /// Binding to port 0 makes the OS choose an unused loopback port; the listener is stopped
        /// again so the port is free for the server or service that is given it next.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The order matters: logging is configured first, then the address variable is set before
        /// PsInitialization reads the parametrization, and RunServer is called only after
        /// initialization succeeded.
        /// </summary>
        private static string Start()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test run gets a fresh,
            // empty folder.
            var dir = Path.Combine(Path.GetTempPath(), "ps-tests-" + Guid.NewGuid().ToString("N"));
            // ActivateOptions must be called after setting File and Layout or the log4net appender
            // does not open its file; the logging-directory test expects this dir/logs folder.
            var appender = new FileAppender { File = Path.Combine(dir, "logs", "ps.log"), Layout = new SimpleLayout() };
            appender.ActivateOptions();
            BasicConfigurator.Configure(appender);
            Environment.SetEnvironmentVariable(PsParametrizationFactory.AddressVariable, "net.tcp://localhost:" + FreePort() + "/FenteVoTests/");
            // Data goes to a data subfolder beside the logs, and UnitTests mode is passed so
            // initialization uses the test customization.
            Assert.True(PsInitialization.Initialization(Path.Combine(dir, "data"), CustomizationMode.UnitTests));
            Assert.True(ServerWorker.RunServer());
            return dir;
        }

        /// <summary>
        /// Opens a new, already-opened request channel to the in-process server; callers own it and
        /// must abort or close it.
        /// </summary>
        public static IWcfService Connect()
        {
            // Reading Address first forces Start, so PsParametrization below is read only after
            // initialization.
            var address = Address;
            var parametrization = PsInitialization.PsParametrization;
            // Security is off to match the server, and the receive limit is raised from WCF's 64
            // KB default so large serialized item lists still arrive.
            var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue };
            // The channel's endpoint comes from the parametrization, which was built from the
            // address variable set in Start.
            var channel = new ChannelFactory<IWcfService>(binding, parametrization.WcfPipeAddress).CreateChannel();
            // Mono's TCP channel connects when it is created but sends its preamble only when it
            // opens, and the server's listener reads the preambles of its connections one at a time:
            // a channel left unopened would hold back every later connection, and a test that
            // waits on one of those would hang.
            ((ICommunicationObject)channel).Open();
            return channel;
        }

        /// <summary>
        /// Produces the byte array form that the service methods take as item, setting or note
        /// payloads.
        /// </summary>
        public static byte[] Serialize(object item)
        {
            using (var stream = new MemoryStream())
            {
                Formatter.Serialize(stream, item);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reverses Serialize with the same formatter and context; the cast throws if the payload
        /// holds another type.
        /// </summary>
        public static T Deserialize<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data)) return (T)Formatter.Deserialize(stream);
        }
    }

    public class PersistentStorageServerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own channel; the
        /// initializer also guarantees the server is started before any test body uses
        /// PsInitialization directly.
        /// </summary>
        private readonly IWcfService _service = PsTestServer.Connect();

        /// <summary>
        /// Abort rather than Close tears the channel down immediately, even when a test left it
        /// faulted.
        /// </summary>
        public void Dispose()
        {
            ((ICommunicationObject)_service).Abort();
        }

        /// <summary>
        /// Builds the link map the service takes for parents or children: one object type mapped to
        /// a single id.
        /// </summary>
        private static SerializableDictionary<CoreObjectType, List<Guid>> Links(CoreObjectType type, Guid id)
        {
            return new SerializableDictionary<CoreObjectType, List<Guid>> { { type, new List<Guid> { id } } };
        }

        [Fact]
        public void ServerAnswersPingVersionAndStartState()
        {
            int state;
            // Ping and GetPsVersion must succeed first; the version must equal the
            // PsInitialization assembly's version, and the start state must report AllIsOk.
            Assert.True(_service.Ping());
            Assert.Equal(typeof(PsInitialization).Assembly.GetName().Version, _service.GetPsVersion());
            Assert.True(_service.StartingStateOfPs(out state));
            Assert.Equal((int)WcfConst.StartStateOfPs.AllIsOk, state);
        }

        [Fact]
        public void ItemsAreAddedUpdatedCopiedLinkedAndDeleted()
        {
            // A controller's parents are controllers (ControllerDto.GetMaxParentType).
            var group = new ControllerDto(Guid.NewGuid()) { Name = "plant" };
            var other = new ControllerDto(Guid.NewGuid()) { Name = "other" };
            var controller = new ControllerDto(Guid.NewGuid()) { Name = "gen 1" };
            // The two roots are stored first so that the third Add can name the group as its
            // parent.
            Assert.True(_service.Add(CoreObjectType.Controller, PsTestServer.Serialize(group)));
            Assert.True(_service.Add(CoreObjectType.Controller, PsTestServer.Serialize(other)));
            Assert.True(_service.Add(CoreObjectType.Controller, PsTestServer.Serialize(controller), Links(CoreObjectType.Controller, group.Id)));
            // Adding the same id a second time is refused and returns false instead of replacing
            // the item.
            Assert.False(_service.Add(CoreObjectType.Controller, PsTestServer.Serialize(controller)));

            controller.Name = "gen 2";
            Assert.True(_service.Update(CoreObjectType.Controller, PsTestServer.Serialize(controller)));
            var single = PsTestServer.Deserialize<ControllerDto>(_service.GetSingle(CoreObjectType.Controller, controller.Id));
            Assert.Equal("gen 2", single.Name);
            Assert.Contains(group.Id, single.Parents[CoreObjectType.Controller]);
            Assert.Contains(PsTestServer.Deserialize<List<object>>(_service.SelectAll(CoreObjectType.Controller)).Cast<ControllerDto>(), c => c.Id == controller.Id);

            // Moves the controller's parent link from group to other; afterwards other lists it
            // among its children.
            Assert.True(_service.MoveLink(CoreObjectType.Controller, controller.Id, CoreObjectType.Controller, group.Id, CoreObjectType.Controller, other.Id));
            Assert.Contains(controller.Id, PsTestServer.Deserialize<ControllerDto>(_service.GetSingle(CoreObjectType.Controller, other.Id)).Childs[CoreObjectType.Controller]);
            // Link edits traced: after the move parents are {other}; AddChilds adds group,
            // DelParents drops other, AddParents adds it back, DelChilds drops group, leaving
            // exactly {other}.
            Assert.True(_service.AddChilds(CoreObjectType.Controller, group.Id, Links(CoreObjectType.Controller, controller.Id)));
            Assert.True(_service.DelParents(CoreObjectType.Controller, controller.Id, Links(CoreObjectType.Controller, other.Id)));
            Assert.True(_service.AddParents(CoreObjectType.Controller, controller.Id, Links(CoreObjectType.Controller, other.Id)));
            Assert.True(_service.DelChilds(CoreObjectType.Controller, group.Id, Links(CoreObjectType.Controller, controller.Id)));
            Assert.Equal(new[] { other.Id }, PsTestServer.Deserialize<ControllerDto>(_service.GetSingle(CoreObjectType.Controller, controller.Id)).Parents[CoreObjectType.Controller]);

            Guid copyId;
            // The copy is linked under group and gets a new id, but keeps the stored name "gen 2".
            Assert.True(_service.Copy(CoreObjectType.Controller, controller.Id, out copyId, Links(CoreObjectType.Controller, group.Id)));
            Assert.NotEqual(controller.Id, copyId);
            Assert.Equal("gen 2", PsTestServer.Deserialize<ControllerDto>(_service.GetSingle(CoreObjectType.Controller, copyId)).Name);

            bool exists;
            // Exists returns true when the query succeeds and reports presence through its out
            // value; deleting the original leaves its copy in place.
            Assert.True(_service.Del(CoreObjectType.Controller, controller.Id));
            Assert.True(_service.Exists(CoreObjectType.Controller, controller.Id, out exists));
            Assert.False(exists);
            Assert.True(_service.Exists(CoreObjectType.Controller, copyId, out exists));
            Assert.True(exists);
        }

        [Fact]
        public void FieldDataIsKeptAsBytesAndAsFiles()
        {
            var archive = new ArchiveDto(Guid.NewGuid()) { Name = "archive" };
            // The fourth argument is the item's field data, stored next to the serialized archive
            // and read back by id.
            Assert.True(_service.Add(CoreObjectType.Archive, PsTestServer.Serialize(archive), null, new byte[] { 1, 2, 3 }));
            byte[] data;
            Assert.True(_service.GetFieldDataByGuid(CoreObjectType.Archive, out data, archive.Id));
            Assert.Equal(new byte[] { 1, 2, 3 }, data);

            string path;
            // The returned path is readable from this process because client and server share the
            // machine.
            Assert.True(_service.GetFieldDataAsFile(CoreObjectType.Archive, archive.Id, out path));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));

            var fromFile = new ArchiveDto(Guid.NewGuid()) { Name = "from file" };
            // The path handed out is reused as input: its bytes are replaced, then
            // SaveFieldDataAsFile reads the file into the field data of a new archive.
            File.WriteAllBytes(path, new byte[] { 9, 8 });
            Assert.True(_service.SaveFieldDataAsFile(CoreObjectType.Archive, PsTestServer.Serialize(fromFile), null, path));
            Assert.True(_service.GetFieldDataByGuid(CoreObjectType.Archive, out data, fromFile.Id));
            Assert.Equal(new byte[] { 9, 8 }, data);
        }

        [Fact]
        public void LargeFieldDataIsSavedFromAFileAndHandedOutAsAFile()
        {
            // The source file sits in the test temp folder; saving the same document twice
            // replaces its field data, so {8,9} wins over {5,6,7}.
            var path = Path.Combine(PsTestServer.Address, Guid.NewGuid().ToString("N"));
            File.WriteAllBytes(path, new byte[] { 5, 6, 7 });
            var document = new GeneralFileDto(Guid.NewGuid()) { Name = "manual", FdFileName = "manual.pdf" };
            Assert.True(_service.SaveFieldDataAsFile(CoreObjectType.GeneralFile, PsTestServer.Serialize(document), null, path));
            File.WriteAllBytes(path, new byte[] { 8, 9 });
            Assert.True(_service.SaveFieldDataAsFile(CoreObjectType.GeneralFile, PsTestServer.Serialize(document), null, path));

            string copy;
            byte[] data;
            // The file handed out is named after FdFileName and sits in a folder of its own, which
            // is deleted after the check.
            Assert.True(_service.GetFieldDataAsFile(CoreObjectType.GeneralFile, document.Id, out copy));
            Assert.Equal("manual.pdf", Path.GetFileName(copy));
            Assert.Equal(new byte[] { 8, 9 }, File.ReadAllBytes(copy));
            Directory.Delete(Path.GetDirectoryName(copy), true);
            // For GeneralFile items field data is given only as a file: reading it as bytes fails,
            // and so does adding one with inline bytes.
            Assert.False(_service.GetFieldDataByGuid(CoreObjectType.GeneralFile, out data, document.Id));
            Assert.False(_service.Add(CoreObjectType.GeneralFile, PsTestServer.Serialize(new GeneralFileDto(Guid.NewGuid())), null, new byte[] { 1 }));

            Assert.True(_service.Del(CoreObjectType.GeneralFile, document.Id));
            // Once the item is deleted, no file is handed out for it any more.
            Assert.False(_service.GetFieldDataAsFile(CoreObjectType.GeneralFile, document.Id, out copy));
        }

        [Fact]
        public void NotesAreAddedSearchedUpdatedAndDeleted()
        {
            var group = new GroupDto(Guid.NewGuid()) { Name = "noted" };
            Assert.True(_service.Add(CoreObjectType.Group, PsTestServer.Serialize(group)));
            var note = new Note { Id = Guid.NewGuid(), Name = "service visit", Description = "oil changed", User = "tech" };
            // The note is attached to the group by type and id; it is sent serialized here, while
            // UpdateNote below takes the Note object itself.
            Assert.True(_service.AddNote(PsTestServer.Serialize(note), CoreObjectType.Group, group.Id));

            var data = new AdditionalData { Data = Guid.NewGuid(), Name = "photo", DefaultExtension = "jpg" };
            // Attachment bytes are stored under the AdditionalData's Data guid, which is also the
            // key for GetNotesRawData and DeleteDataFromNote.
            Assert.True(_service.AddDataToNote(note.Id, PsTestServer.Serialize(data), new byte[] { 7 }));
            byte[] raw;
            Assert.True(_service.GetNotesRawData(data.Data, out raw));
            Assert.Equal(new byte[] { 7 }, raw);
            Assert.True(_service.DeleteDataFromNote(note.Id, data.Data));

            note.Description = "filter changed";
            Assert.True(_service.UpdateNote(note));
            List<NotesSearchResult> found;
            // The search covers only Group items and only note descriptions, so it matches the
            // updated text "filter changed".
            Assert.True(_service.NotesSearchText("filter", new List<CoreObjectType> { CoreObjectType.Group }, NotesSearchedGoals.Description, null, out found));
            Assert.NotEmpty(found);

            byte[] notes;
            Assert.True(_service.GetNotes(out notes, CoreObjectType.Group, group.Id));
            Assert.Equal("filter changed", PsTestServer.Deserialize<List<Note>>(notes).Single().Description);
            Assert.True(_service.DeleteNote(note.Id));
            // Passes either when GetNotes fails or when it returns an empty list for the group.
            Assert.False(_service.GetNotes(out notes, CoreObjectType.Group, group.Id) && PsTestServer.Deserialize<List<Note>>(notes).Count > 0);
        }

        [Fact]
        public void DeletingNotesRemovesTheirAttachments()
        {
            var group = new GroupDto(Guid.NewGuid()) { Name = "noted twice" };
            Assert.True(_service.Add(CoreObjectType.Group, PsTestServer.Serialize(group)));
            var note = new Note { Id = Guid.NewGuid(), Name = "one photo" };
            var other = new Note { Id = Guid.NewGuid(), Name = "two photos" };
            Assert.True(_service.AddNote(PsTestServer.Serialize(note), CoreObjectType.Group, group.Id));
            Assert.True(_service.AddNote(PsTestServer.Serialize(other), CoreObjectType.Group, group.Id));
            var photo = new AdditionalData { Data = Guid.NewGuid(), Name = "photo", DefaultExtension = "jpg" };
            var front = new AdditionalData { Data = Guid.NewGuid(), Name = "front", DefaultExtension = "jpg" };
            var back = new AdditionalData { Data = Guid.NewGuid(), Name = "back", DefaultExtension = "jpg" };
            Assert.True(_service.AddDataToNote(note.Id, PsTestServer.Serialize(photo), new byte[] { 1 }));
            Assert.True(_service.AddDataToNote(other.Id, PsTestServer.Serialize(front), new byte[] { 2 }));
            Assert.True(_service.AddDataToNote(other.Id, PsTestServer.Serialize(back), new byte[] { 3 }));

            byte[] raw;
            // Deleting one note must also drop its single attachment, so its raw data can no
            // longer be read.
            Assert.True(_service.DeleteNote(note.Id));
            Assert.False(_service.GetNotesRawData(photo.Data, out raw));
            // DeleteNotes removes every note of the group, including both attachments of the
            // remaining note.
            Assert.True(_service.DeleteNotes(CoreObjectType.Group, group.Id));
            Assert.False(_service.GetNotesRawData(front.Data, out raw));
            Assert.False(_service.GetNotesRawData(back.Data, out raw));
        }

        [Fact]
        public void ItemsAndSettingsOfOtherTypesThanTheStoragesAreRefused()
        {
            // A Hashtable payload is not of a type the storage accepts, so both the item Add and
            // the setting save return false.
            var table = PsTestServer.Serialize(new Hashtable { { "plant", 1 } });
            Assert.False(_service.Add(CoreObjectType.Group, table));
            Assert.False(_service.SaveSettings(table, "Table", false));
        }

        [Fact]
        public void StoredSettingsOfOtherTypesThanTheStoragesAreNotRead()
        {
            // Goes through the in-process SettingManager instead of the service; the server
            // already runs because the test instance connected on construction.
            var settings = PsInitialization.GlobalManager.SettingManager;
            Hashtable table;
            Assert.True(settings.SaveSettings(new Hashtable { { "plant", 1 } }, "StoredTable"));
            // Saving the Hashtable succeeds at this level, but reading it back as object settings
            // fails.
            Assert.False(settings.GetObjectSettings(out table, "StoredTable"));
        }

        [Fact]
        public void PasswordsOfConnectionsAndProfilesAreKeptInTheVault()
        {
            // Both password fields go through Add and GetSingle and must come back with the same
            // text.
            var connection = new ConnectionDto(Guid.NewGuid()) { AccessCode = new Password("0000"), UserPassword = new Password("secret") };
            Assert.True(_service.Add(CoreObjectType.Connection, PsTestServer.Serialize(connection)));
            var stored = PsTestServer.Deserialize<ConnectionDto>(_service.GetSingle(CoreObjectType.Connection, connection.Id));
            Assert.Equal("secret", stored.UserPassword.ToString());
            Assert.Equal("0000", stored.AccessCode.ToString());

            stored.UserPassword = new Password("changed");
            Assert.True(_service.Update(CoreObjectType.Connection, PsTestServer.Serialize(stored)));
            Assert.Equal("changed", PsTestServer.Deserialize<ConnectionDto>(_service.GetSingle(CoreObjectType.Connection, connection.Id)).UserPassword.ToString());

            var profile = new PasswordDto(Guid.NewGuid()) { Pass = new Password("profile"), PasswordIdent = "admin" };
            Assert.True(_service.Add(CoreObjectType.Password, PsTestServer.Serialize(profile)));
            Assert.Equal("profile", PsTestServer.Deserialize<PasswordDto>(_service.GetSingle(CoreObjectType.Password, profile.Id)).Pass.ToString());

            var manager = PsInitialization.GlobalManager.PasswordManager;
            var unknown = Guid.NewGuid();
            // For an id the manager does not know, ChangePsw fails, GetPassword gives null and
            // LastOperationStatus becomes ItemNotFound.
            Assert.False(manager.ChangePsw(unknown, new Password("x")));
            Assert.Null(manager.GetPassword(unknown));
            Assert.Equal(PmConstants.PmOperationStatus.ItemNotFound, manager.LastOperationStatus);
        }

        /// <summary>
        /// Records the server's callbacks as text.
        /// </summary>
        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
        public sealed class CallbackRecorder : IPsWcfCallback
        {
            /// <summary>
            /// BlockingCollection is thread-safe and lets the test wait with a timeout;
            /// ConcurrencyMode.Multiple lets callbacks run concurrently instead of one at a time.
            /// </summary>
            public readonly BlockingCollection<string> Received = new BlockingCollection<string>();

            /// <summary>
            /// Each entry is the callback type followed by the item id (or the setting id), which
            /// is the text the subscription test matches.
            /// </summary>
            public void OnGeneralCallback(WcfConst.CallbackTypes callbackType, CoreObjectType type, Guid itemId, SerializableDictionary<CoreObjectType, List<Guid>> links = null) => Received.Add(callbackType + " " + itemId);
            public void OnGeneralBulkCallback(WcfConst.CallbackTypes callbackType, SerializableDictionary<CoreObjectType, List<Guid>> items) => Received.Add(callbackType.ToString());
            public void OnLinkMoved(CoreObjectType type, Guid itemId, CoreObjectType fromType, Guid fromItemId, CoreObjectType toType, Guid toItemId) => Received.Add("LinkMoved " + itemId);
            public void OnAddSetting(string itemId, Guid productGuid) => Received.Add("Setting " + itemId);
            public void OnGeneralNoteCallback(WcfConst.CallbackNoteTypes callbackNoteType, Guid noteId = default(Guid), Guid dataId = default(Guid)) => Received.Add(callbackNoteType + " " + noteId);
            public void OnGeneralNoteItemCallback(WcfConst.CallbackNoteTypes callbackNoteType, CoreObjectType type, Guid itemId) => Received.Add(callbackNoteType + " " + itemId);
        }

        [Fact]
        public void SubscribedClientHearsAnotherClientsChanges()
        {
            // The recorder receives the server's callbacks; the changes that trigger them are made
            // through _service, a separate client.
            var recorder = new CallbackRecorder();
            var id = Guid.NewGuid();
            // The duplex factory targets the callback address, which differs from the request
            // address used by Connect.
            var callbacks = new DuplexChannelFactory<IWcfServiceCallback>(new InstanceContext(recorder), new NetTcpBinding(SecurityMode.None), PsInitialization.PsParametrization.WcfPipeCallbackAddress);
            var listener = PsTestServer.Connect();
            try
            {
                // The duplex subscription is sent first; the listener's SubscribeClient with the
                // same id is then retried every 10 ms for up to 5 s, until it returns true.
                callbacks.CreateChannel().SubscribeClient(id);
                // The subscription is one-way; the listener's own channel is registered once it has arrived.
                var watch = Stopwatch.StartNew();
                while (!listener.SubscribeClient(id) && watch.ElapsedMilliseconds < 5000) Thread.Sleep(10);
                // Between them these calls produce item, link, setting and note callbacks.
                var plant = new ControllerDto(Guid.NewGuid()) { Name = "announced plant" };
                var controller = new ControllerDto(Guid.NewGuid()) { Name = "announced" };
                var note = new Note { Id = Guid.NewGuid(), Name = "announced" };
                Assert.True(_service.Add(CoreObjectType.Controller, PsTestServer.Serialize(plant)));
                Assert.True(_service.Add(CoreObjectType.Controller, PsTestServer.Serialize(controller)));
                Assert.True(_service.AddChilds(CoreObjectType.Controller, plant.Id, Links(CoreObjectType.Controller, controller.Id)));
                Assert.True(_service.SaveSettings(PsTestServer.Serialize("on"), "Announced", false, Guid.NewGuid()));
                Assert.True(_service.AddNote(PsTestServer.Serialize(note), CoreObjectType.Controller, plant.Id));

                // Link and note events are reported under plant's id; the setting callback carries
                // its name, Announced.
                var expected = new[] { "DataAdd " + plant.Id, "LinksAdd " + plant.Id, "Setting Announced", "NoteAdd " + plant.Id };
                // Messages are taken until all four expected strings have been heard or none
                // arrives within 5 s; extra callbacks such as the controller's own add may appear
                // as well.
                var heard = new List<string>();
                string received;
                while (!expected.All(heard.Contains) && recorder.Received.TryTake(out received, 5000)) heard.Add(received);
                Assert.Subset(new HashSet<string>(heard), new HashSet<string>(expected));
            }
            finally
            {
                ((ICommunicationObject)listener).Abort();
                // Aborting the factory also drops the duplex channel created from it.
                callbacks.Abort();
            }
        }

        /// <summary>
        /// Starts the service from its program under mono-service (the README's start, on a free
        /// port; its data beside the program), runs the calls on a client of it and stops it with
        /// kill. Returns its address.
        /// </summary>
        private static string WithService(Action<IWcfService> calls)
        {
            // The service program is the assembly that holds PersistentStorageService, started
            // from its own folder.
            var exe = typeof(PersistentStorageService).Assembly.Location;
            // A new port for every call, so a service left from an earlier call cannot answer
            // instead.
            var address = "net.tcp://localhost:" + PsTestServer.FreePort() + "/FenteVoServiceTest/PersistentStorage";
            // The lock file goes into the test temp folder under a unique name, so mono-service
            // never finds an old lock.
            var lockFile = Path.Combine(PsTestServer.Address, Guid.NewGuid().ToString("N") + ".lock");
            // --no-daemon keeps mono-service in the foreground, so the Process object tracks the
            // service itself and can wait for its exit.
            var start = new ProcessStartInfo("mono-service", "--no-daemon -l:" + lockFile + " -d:" + Path.GetDirectoryName(exe) + " " + Path.GetFileName(exe)) { UseShellExecute = false };
            start.EnvironmentVariables[PsParametrizationFactory.AddressVariable] = address.Substring(0, address.Length - "PersistentStorage".Length);
            var stopped = false;
            using (var process = Process.Start(start))
            {
                var factory = new ChannelFactory<IWcfService>(new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue }, address);
                try
                {
                    var answered = false;
                    // Polls every 100 ms for up to 20 s and stops early if the process exits.
                    for (var until = DateTime.Now.AddSeconds(20); !answered && !process.HasExited && DateTime.Now < until; Thread.Sleep(100))
                    {
                        answered = Pings(address);
                    }
                    Assert.True(answered);
                    // All calls of one run share a single channel created from the factory.
                    calls(factory.CreateChannel());
                }
                finally
                {
                    // The factory is aborted before the kill so no channel keeps the service's
                    // connection open.
                    factory.Abort();
                    // kill sends the default signal, which lets mono-service stop the service
                    // normally; Process.Kill is used only if it has not exited within 10 s.
                    if (!process.HasExited)
                        using (var kill = Process.Start("kill", process.Id.ToString())) kill.WaitForExit();
                    stopped = process.WaitForExit(10000);
                    if (!stopped) process.Kill();
                }
            }
            // Checked after disposal: a service that needed forcing fails the test, but only when
            // the calls themselves did not throw.
            Assert.True(stopped);
            return address;
        }

        [Fact]
        public void ServiceStartsUnderMonoServiceAndStopsOnKill()
        {
            // After WithService returns, the stopped service must no longer answer at its address.
            Assert.False(Pings(WithService(service => Assert.True(service.Ping()))));
        }

        [Fact]
        public void PasswordsOfAConnectionSurviveARestartOfTheService()
        {
            var connection = new ConnectionDto(Guid.NewGuid()) { AccessCode = new Password("4321"), UserPassword = new Password("Tr1cky-Pw") };
            // The first run stores the connection and then changes its user password, so the
            // second run must see "changed" and not the original.
            WithService(service =>
            {
                Assert.True(service.Add(CoreObjectType.Connection, PsTestServer.Serialize(connection)));
                connection.UserPassword = new Password("changed");
                Assert.True(service.Update(CoreObjectType.Connection, PsTestServer.Serialize(connection)));
            });
            // This run reads data written by the previous one, then deletes the item so later runs
            // start without it.
            WithService(service =>
            {
                var stored = PsTestServer.Deserialize<ConnectionDto>(service.GetSingle(CoreObjectType.Connection, connection.Id));
                Assert.Equal("4321", stored.AccessCode.ToString());
                Assert.Equal("changed", stored.UserPassword.ToString());
                Assert.True(service.Del(CoreObjectType.Connection, connection.Id));
            });
        }

        [Fact]
        public void ChildLinksOfACopySurviveARestartOfTheService()
        {
            var plant = new AstArchiveDto(Guid.NewGuid()) { Name = "plant" };
            var archive = new ArchiveDto(Guid.NewGuid()) { Name = "archive" };
            // Assigned inside the first run's closure and read by the second.
            var copyId = Guid.Empty;
            WithService(service =>
            {
                Assert.True(service.Add(CoreObjectType.AstArchive, PsTestServer.Serialize(plant)));
                Assert.True(service.Add(CoreObjectType.Archive, PsTestServer.Serialize(archive), Links(CoreObjectType.AstArchive, plant.Id), new byte[] { 1 }));
                // Copying the plant also copies its archive child as a new item, which the second
                // run checks by id.
                Assert.True(service.Copy(CoreObjectType.AstArchive, plant.Id, out copyId));
            });
            WithService(service =>
            {
                // The copy must have exactly one archive child, and it must not be the original
                // archive.
                var copy = PsTestServer.Deserialize<AstArchiveDto>(service.GetSingle(CoreObjectType.AstArchive, copyId));
                Assert.Single(copy.Childs[CoreObjectType.Archive]);
                Assert.NotEqual(archive.Id, copy.Childs[CoreObjectType.Archive].Single());
                Assert.True(service.Del(CoreObjectType.AstArchive, copyId));
                Assert.True(service.Del(CoreObjectType.AstArchive, plant.Id));
            });
        }

        [Fact]
        public void FieldDataOfTheServiceOpensAsAFileInTheClient()
        {
            var archive = new ArchiveDto(Guid.NewGuid()) { Name = "as file" };
            WithService(service =>
            {
                string path;
                Assert.True(service.Add(CoreObjectType.Archive, PsTestServer.Serialize(archive), null, new byte[] { 1, 2, 3 }));
                // Path.Combine returns the second part unchanged when it is absolute, so the check
                // works whether the service hands out a relative or an absolute path.
                Assert.True(service.GetFieldDataAsFile(CoreObjectType.Archive, archive.Id, out path));
                // As a client whose working folder is another than the service's opens it.
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(Path.GetTempPath(), path)));
                Assert.True(service.Del(CoreObjectType.Archive, archive.Id));
            });
        }

        /// <summary>
        /// Whether a server answers Ping at the address (Mono's channel connects when it is created).
        /// </summary>
        private static bool Pings(string address)
        {
            // A new factory per call; Mono's channel connects on creation, so an unreachable
            // address fails inside the try.
            var factory = new ChannelFactory<IWcfService>(new NetTcpBinding(SecurityMode.None), address);
            try
            {
                return factory.CreateChannel().Ping();
            }
            catch (Exception ex) when (ex is CommunicationException || ex is SocketException)
            {
                // Only communication and socket errors count as no answer; any other exception
                // propagates to the test.
                return false;
            }
            finally
            {
                factory.Abort();
            }
        }

        [Fact]
        public void ClearSwitchDeletesTheDataFolderAndStopsTheService()
        {
            // Paths.FenteVoPcSuite is static, so it is saved here and restored in finally.
            var suite = Paths.FenteVoPcSuite;
            var service = new ClearingService();
            var root = Path.Combine(Path.GetTempPath(), "ps-clear-" + Guid.NewGuid().ToString("N"));
            try
            {
                // An absolute suite name puts the product's data folder under the temp folder.
                Paths.FenteVoPcSuite = root;
                // The data folder is resolved for the service's own program code, the same folder
                // the clear switch targets.
                var data = Paths.GetProductDataDir(service.Parametrization.ProgramCode, false);
                Directory.CreateDirectory(data);
                File.WriteAllText(Path.Combine(data, "item"), "x");
                // Passing "clear" to OnStart must delete the data folder and then stop the
                // service, which sets Stopped through OnStop.
                service.Start(new[] { "clear" });
                Assert.True(service.Stopped.Wait(5000));
                Assert.False(Directory.Exists(data));
            }
            finally
            {
                // The whole temp root is removed even when the service already deleted the data
                // folder.
                Paths.FenteVoPcSuite = suite;
                if (Directory.Exists(root)) Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// The PS service as its start makes it, with OnStart callable and the stop recorded (the server
        /// never starts with clear, so there is nothing to close).
        /// </summary>
        private sealed class ClearingService : PersistentStorageService
        {
            /// <summary>
            /// Set from OnStop so the test can wait for the stop with a timeout.
            /// </summary>
            public readonly ManualResetEventSlim Stopped = new ManualResetEventSlim();

            /// <summary>
            /// Builds the parametrization for the service's CustomizationMode to obtain its
            /// ProgramCode.
            /// </summary>
            public IPsParametrization Parametrization => PsParametrizationFactory.GetInstance().Create(CustomizationMode);

            /// <summary>
            /// Exposes the protected OnStart so the test can pass its own arguments.
            /// </summary>
            public void Start(string[] args) => OnStart(args);

            /// <summary>
            /// Replaces the base stop with a flag, so nothing else runs at stop.
            /// </summary>
            protected override void OnStop() => Stopped.Set();
        }

        [Fact]
        public void LoggingLevelIsReadAndSetAndTheLogFolderReported()
        {
            // Each level set must be the one read back, so the check runs for two different
            // levels.
            _service.SetLoggingLevel(LoggingLevel.Debug);
            Assert.Equal(LoggingLevel.Debug, _service.GetLoggingLevel());
            _service.SetLoggingLevel(LoggingLevel.Info);
            Assert.Equal(LoggingLevel.Info, _service.GetLoggingLevel());
            // Must match the logs folder that Start gave the log4net appender.
            Assert.Equal(Path.Combine(PsTestServer.Address, "logs"), _service.GetLoggingDirectory());
        }
    }
}
