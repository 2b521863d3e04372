/*
 * Runs the storage client against the test server in two ways: through PsClient's own add, read,
 * settings and note calls, and through the helper singletons from GetInstance, which the tests use
 * once _liteEdit has been built over _client. xUnit creates a fresh instance for each test, so
 * each test opens its own client in the field initializer and closes it in Dispose. Stored items
 * are read back by Id to check names, field data and that copies get new Ids. Two tests build
 * extra clients: one aimed at a free port with nothing listening, and one carrying a
 * WcfEventClient that hears changes made through _client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorage.PSClient.LiteEdit3;
using FenteVo.PersistentStorage.Server.ServerWcfLib;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.PsParametrization;
using Xunit;

namespace FenteVo.Tests
{
    /// <summary>
    /// The PS client (025) and the configuration tool's helpers as LiteEditClient registers them,
    /// against the tests' PS server (PsTestServer).
    /// </summary>
    public class PersistentStorageClientTests : IDisposable
    {
        /// <summary>
        /// Fails at the first assert when PsTestServer has no address, so a test run without the
        /// test server stops here; events, when given, lets the client receive the server's change
        /// notifications.
        /// </summary>
        private static PsClient NewClient(WcfEventClient events = null)
        {
            Assert.NotNull(PsTestServer.Address);
            return new PsClient(events, CustomizationMode.UnitTests);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so _client already exists when the
        /// constructor wraps it in _liteEdit.
        /// </summary>
        private readonly PsClient _client = NewClient();
        private readonly LiteEditClient _liteEdit;

        public PersistentStorageClientTests()
        {
            _liteEdit = new LiteEditClient(_client);
        }

        /// <summary>
        /// Mono's WCF serves at most 10 sessions at a time (ServiceThrottlingBehavior's default): a
        /// client left open holds one, and once ten are held the server accepts no more connections.
        /// </summary>
        public void Dispose()
        {
            _client.Dispose();
        }

        private static ArchiveDto NewArchive(string name)
        {
            // Every test archive shares the controller type, the numbers 1 and 0 and version 1.2;
            // only the name differs, and the tests tell archives apart by their Id.
            return ArchiveHelper.GetInstance().CreateBaseArchiveDto(name, (byte)ControllerTypeDto.InteliLite, 1, 0, new Version(1, 2));
        }

        [Fact]
        public void ClientChecksTheServerVersionOnConnecting()
        {
            Assert.True(_client.ServerActive);
            Assert.Equal(typeof(PsInitialization).Assembly.GetName().Version, _liteEdit.GetVersion());
        }

        [Fact]
        public void ItemsWithFieldDataAreAddedSelectedUpdatedAndDeleted()
        {
            var helper = ArchiveHelper.GetInstance();
            var archive = NewArchive("user archive");
            Assert.True(helper.AddArchive(archive, new byte[] { 1, 2, 3 }));
            Assert.Contains(helper.GetArchives(), a => a.Id == archive.Id && a.Name == "user archive");
            Assert.Equal(new byte[] { 1, 2, 3 }, helper.GetArchiveData(archive.Id));

            // Without new data the update keeps the stored field data.
            archive.Name = "renamed";
            Assert.True(helper.UpdateArchive(archive));
            // Read back with the client's GetSingle instead of the helper, so the rename is
            // checked on the stored item itself.
            Assert.Equal("renamed", ((ArchiveDto)_client.GetSingle(CoreObjectType.Archive, archive.Id)).Name);
            Assert.Equal(new byte[] { 1, 2, 3 }, helper.GetArchiveData(archive.Id));

            Assert.True(helper.DeleteArchive(archive.Id));
            Assert.DoesNotContain(helper.GetArchives(), a => a.Id == archive.Id);
        }

        [Fact]
        public void DefaultItemsAreNeverOverwrittenAndSaveAsMakesACopy()
        {
            var helper = ArchiveHelper.GetInstance();
            var original = NewArchive("default archive");
            original.IsDefault = true;
            // Added through the client with IsDefault set, so the stored item is a default one
            // holding data { 5 }.
            Assert.True(_client.Add(CoreObjectType.Archive, original, null, new byte[] { 5 }));
            Assert.Contains(helper.GetDefaultArchives(), a => a.Id == original.Id);

            var changed = (ArchiveDto)_client.GetSingle(CoreObjectType.Archive, original.Id);
            // Updating a default item throws UnauthorizedAccessException instead of returning
            // false, so callers of UpdateArchive must catch it.
            Assert.Throws<UnauthorizedAccessException>(() => helper.UpdateArchive(changed, new byte[] { 6 }));

            changed.Name = "my copy";
            // SaveArchive on a default item stores a copy with a new Id; the asserts below show
            // the default keeps its name and data { 5 } while the copy holds { 6 }.
            var savedId = helper.SaveArchive(changed, new byte[] { 6 });
            Assert.NotEqual(Guid.Empty, savedId);
            Assert.NotEqual(original.Id, savedId);
            Assert.Equal("default archive", ((ArchiveDto)_client.GetSingle(CoreObjectType.Archive, original.Id)).Name);
            Assert.Equal(new byte[] { 5 }, helper.GetArchiveData(original.Id));
            Assert.Equal(new byte[] { 6 }, helper.GetArchiveData(savedId));

            var user = (ArchiveDto)_client.GetSingle(CoreObjectType.Archive, savedId);
            // SaveArchiveAs makes a further copy under the given name, also from a user item, and
            // the source keeps the name "my copy".
            var copyId = helper.SaveArchiveAs("second copy", user, new byte[] { 7 });
            Assert.NotEqual(savedId, copyId);
            Assert.Equal("my copy", ((ArchiveDto)_client.GetSingle(CoreObjectType.Archive, savedId)).Name);
            Assert.Equal("second copy", ((ArchiveDto)_client.GetSingle(CoreObjectType.Archive, copyId)).Name);
        }

        [Fact]
        public void SettingsAreKeptPerProduct()
        {
            // Two fresh product Guids keep this test's keys apart from anything stored under
            // "Theme" or "Count" for another product.
            var product = Guid.NewGuid();
            var other = Guid.NewGuid();
            Assert.True(_client.SaveSettings("dark", "Theme", product));
            // An int is stored as an object; GetObjectSettings hands it back boxed, so
            // Assert.Equal compares it with 42 as an int.
            Assert.True(_client.SaveSettings(42, "Count", product));
            Assert.True(_client.SaveSettings("light", "Theme", other));

            string text;
            object value;
            bool exists;
            Assert.True(_client.GetStringSettings(out text, "Theme", product));
            Assert.Equal("dark", text);
            Assert.True(_client.GetObjectSettings(out value, "Count", product));
            Assert.Equal(42, value);
            Assert.True(_client.GetStringSettings(out text, "Theme", other));
            Assert.Equal("light", text);
            // The return value reports that the call worked and exists carries the answer: "Count"
            // was saved for product only, so for other the call succeeds and exists is false.
            Assert.True(_client.ExistsSettings(out exists, "Count", other));
            Assert.False(exists);
        }

        [Fact]
        public void TranslationFollowsTheSelectedLanguage()
        {
            var helper = TranslationHelper.GetInstance();
            // The two translations differ only in FdLanguageLcid, and SetLanguage decides which of
            // them GetTranslation returns.
            var english = new TranslationUiDto { FdLanguageLcid = 1033 };
            var czech = new TranslationUiDto { FdLanguageLcid = 1029 };
            Assert.True(helper.AddTranslation(english, new byte[] { 1 }));
            Assert.True(helper.AddTranslation(czech, new byte[] { 2 }));

            Assert.True(helper.SetLanguage(1029));
            Assert.Equal(1029, helper.GetLanguage());
            var selected = helper.GetTranslation();
            Assert.Equal(czech.Id, selected.Id);
            Assert.Equal(new byte[] { 2 }, helper.GetTranslationData(selected));

            Assert.True(helper.SetLanguage(1033));
            Assert.Equal(english.Id, helper.GetTranslation().Id);
            Assert.True(helper.DeleteTranslation(english.Id));
            Assert.True(helper.DeleteTranslation(czech.Id));
        }

        [Fact]
        public void NotesWithDataAreAddedAndRead()
        {
            var archive = NewArchive("noted");
            Assert.True(_client.Add(CoreObjectType.Archive, archive, null, new byte[] { 1 }));
            var note = new Note { Id = Guid.NewGuid(), Name = "service", Description = "oil changed", User = "tech" };
            Assert.True(_client.AddNote(note, CoreObjectType.Archive, archive.Id));
            // The Data Guid is the key of the attached bytes: GetNotesRawData later fetches { 9, 9
            // } by data.Data, not by the note's Id.
            var data = new AdditionalData { Data = Guid.NewGuid(), Name = "photo", DefaultExtension = "jpg" };
            Assert.True(_client.AddDataToNote(note.Id, data, new byte[] { 9, 9 }));

            List<Note> notes;
            byte[] raw;
            Assert.True(_client.GetNotes(out notes, CoreObjectType.Archive, archive.Id));
            Assert.Equal("oil changed", notes.Single().Description);
            Assert.True(_client.GetNotesRawData(data.Data, out raw));
            Assert.Equal(new byte[] { 9, 9 }, raw);
        }

        [Fact]
        public void ConnectionsOfEachKindAreAddedAndListed()
        {
            var helper = ConnectionsHelper.GetInstance();
            // Each Add call returns the new connection's Id and takes the name, then the address
            // (1 to 4 here), then the settings of its kind.
            var direct = helper.AddDirectConnection("direct", 1, 3, "secret");
            var hid = helper.AddHidConnection("usb", 2, "SN-0042");
            var ib = helper.AddIBConnection("ethernet", 3, "0000", "127.0.0.1", 23);
            var airgate = helper.AddAirGateConnection("airgate", 4, "1234", "localhost", "GW-7");

            // ToDictionary throws on a repeated key, so this also requires the four Ids to differ.
            var listed = helper.GetConnections().ToDictionary(c => c.Id);
            Assert.Equal(3u, listed[direct].Direct.ComPort);
            Assert.Equal("secret", listed[direct].UserPassword.ToString());
            Assert.Equal("SN-0042", listed[hid].Hid.SerialNumber);
            Assert.Equal(23, listed[ib].Internet.Port);
            Assert.Equal("0000", listed[ib].AccessCode.ToString());
            Assert.Equal("GW-7", listed[airgate].Airgate.AirgateId);
            Assert.Equal("localhost", listed[airgate].Airgate.AirgateServerAddress);
        }

        [Fact]
        public void ConnectionsWithAnAddressOrComPortOutOfRangeAreRefusedAndNotSaved()
        {
            var helper = ConnectionsHelper.GetInstance();
            // Addresses 0 and 33 are refused while 1 to 4 were taken in the test above, and a COM
            // port of -1 is refused too; the last assert shows a refusal stores nothing.
            Assert.Throws<ArgumentOutOfRangeException>(() => helper.AddDirectConnection("address 33", 33, 3));
            Assert.Throws<ArgumentOutOfRangeException>(() => helper.AddHidConnection("address 0", 0, "SN-0043"));
            Assert.Throws<ArgumentOutOfRangeException>(() => helper.AddDirectConnection("port -1", 1, -1));
            Assert.DoesNotContain(helper.GetConnections(), c => c.Name == "address 33" || c.Name == "address 0" || c.Name == "port -1");
        }

        [Fact]
        public void ClientWithoutServerReportsServerNotResponding()
        {
            // The address variable is saved, pointed at a free port where nothing listens, and
            // restored in finally so clients made later in the process reach the test server
            // again; the test relies on the client reading the address when it is built.
            var address = Environment.GetEnvironmentVariable(PsParametrizationFactory.AddressVariable);
            PsClient client;
            try
            {
                Environment.SetEnvironmentVariable(PsParametrizationFactory.AddressVariable, "net.tcp://localhost:" + PsTestServer.FreePort() + "/FenteVoTests/");
                client = NewClient();
            }
            finally
            {
                Environment.SetEnvironmentVariable(PsParametrizationFactory.AddressVariable, address);
            }

            // Counts ServerNotRespondes raised after construction; the three calls below must
            // raise it exactly twice between them.
            var reported = 0;
            client.ServerNotRespondes += () => reported++;
            Assert.False(client.ServerActive);
            Assert.False(client.Add(CoreObjectType.Archive, NewArchive("lost"), null, new byte[] { 1 }));
            Assert.Null(client.GetPsVersion());
            Assert.Equal(2, reported);
            client.Dispose();
        }

        [Fact]
        public void EventClientHearsAnotherClientsChanges()
        {
            var events = new WcfEventClient();
            var added = new ManualResetEventSlim();
            var archive = NewArchive("announced");
            // The handler reacts only to this archive's Id, since notifications about other items
            // can arrive on the same event client.
            events.DataAdded += (type, id) => { if (type == CoreObjectType.Archive && id == archive.Id) added.Set(); };
            using (var listener = NewClient(events))
            {
                // The listener is connected before the archive is added through _client, and the
                // notification then has up to ten seconds to arrive.
                Assert.True(listener.ServerActive);
                Assert.True(_client.Add(CoreObjectType.Archive, archive, null, new byte[] { 1 }));
                Assert.True(added.Wait(TimeSpan.FromSeconds(10)));
            }
        }
    }
}
